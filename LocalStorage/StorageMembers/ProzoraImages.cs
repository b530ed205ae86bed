/*
 * Storage section holding a list of image descriptions and the time of the next update, each
 * raising PropertyChanged when replaced.
 */
using System;
using System.Collections.Generic;
using LocalStorage.StorageMembers.BaseMember;

namespace LocalStorage.StorageMembers
{

    public class ProzoraImages: BaseStorageMember
    {
        private List<ImageInfo> _images = new List<ImageInfo>();
        public List<ImageInfo> Images
        {
            get { return _images; }
            set
            {
                _images = value;
                NotifyPropertyChanged("Images");
            }
        }

        /// <summary>
        /// Until set, this is DateTime.MinValue, which is earlier than any real time.
        /// </summary>
        private DateTime _nextUpdateTime;
        public DateTime NextUpdateTime
        {
            get { return _nextUpdateTime; }
            set
            {
                _nextUpdateTime = value;
                NotifyPropertyChanged("NextUpdateTime");
            }
        }
    }
}
