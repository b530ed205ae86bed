using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Utilities.DataStructures;
using Utilities.ExtensionHelpers;

namespace LocalStorage.StorageMembers.BaseMember
{
    /// <summary>
    /// Base for every storage section. Values are stored in one key-to-object dictionary that is
    /// written to the file with the section.
    /// </summary>
    public class BaseStorageMember:INotifyPropertyChanged
    {
        #region local fields
        private SerializableDictionary<string, object> _properties = new SerializableDictionary<string, object>();
        /// <summary>
        /// Static, so reads and writes on all sections and all instances share this one lock. The
        /// Properties setter does not take it.
        /// </summary>
        private static object _locker = new object();
        #endregion

        #region Properties
        public SerializableDictionary<string, object> Properties
        {
            get { return this._properties; }
            set
            {
                _properties = value;
                NotifyPropertyChanged("Properties");
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Повертає значення за ключем
        /// </summary>
        /// <typeparam name="T">Тип значення</typeparam>
        /// <param name="key">Ключ</param>
        public T GetValue<T>(string key) where T : class
        {
            // Only for reference types; Value<T> covers value types as Nullable.
            lock (_locker) return Properties.ValueFor<T>(key);
        }

        /// <summary>
        /// Внутрішній метод: пошук та повернення значення
        /// </summary>
        public bool ValueFor<T>(string key, out T value) where T : class
        {
            lock (_locker) return Properties.ValueFor(key, out value);
        }

        /// <summary>
        /// Тримає та повертає нульовий обєкт(недостурмих Nullable types, мабуть якщо він не є Nullable)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        public Nullable<T> Value<T>(string key) where T : struct 
        {
            lock (_locker) return Properties.Value<T>(key);
        }

        /// <summary>
        /// Встановити значення параметра в пам'яті, для того щоб записати їх у глобальний клас і потім зареєструвати у сховище
        /// </summary>
        /// <param name="key">Ключ параметра</param>
        /// <param name="value">Власне, значення</param>
        public void SetValue(string key, object value)
        {
            // PropertyChanged is raised while the lock is held. A handler on another thread that
            // writes to any section waits until this one returns.
            lock (_locker)
            {
                Properties.SetValue(key, value);
                NotifyPropertyChanged("Properties");
            }
        }

        public void RemoveValue(string key)
        {
            lock (_locker)
            {
                // Notifies only when Properties.RemoveValue returns true.
                if (Properties.RemoveValue(key))
                {
                    NotifyPropertyChanged("Properties");
                }
            }
        }
        #endregion //methods

        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
