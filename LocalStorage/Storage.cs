/*
 * Root object that XmlSerializer writes to and reads from the storage file, holding five sections,
 * each created as a separate object along with the instance. Every section setter raises
 * PropertyChanged with that property's name, so listeners hear when a whole section is replaced,
 * while changes inside a section are raised by the section object itself.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using LocalStorage.StorageMembers;

namespace LocalStorage
{
	public class Storage : INotifyPropertyChanged
	{
		private AfterStart _afterStart = new AfterStart();
		private Settings _settings = new Settings();
		private ProzoraImages _prozoraImages = new ProzoraImages();
		private ValidatorData _validatorData = new ValidatorData();
		private AdditionalInfo _additionalInfo = new AdditionalInfo();

		/// <summary>
		/// Static, so XmlSerializer leaves it out; only the instance Version is stored, and a new
		/// Storage starts at Version 0, which is below this value.
		/// </summary>
		public static int CurrentVersion { get { return _currentVersion; } set { _currentVersion = value; } }

		[XmlIgnore]
		private static int _currentVersion = 5;

		/// <summary>
		/// Версія сховища
		/// </summary>
		public int Version { get; set; }

		public AfterStart AfterStart
		{
			get { return _afterStart; }
			set
			{
				_afterStart = value;
				NotifyPropertyChanged("AfterStart");
			}
		}
		public Settings Settings
		{
			get { return _settings; }
			set
			{
				_settings = value;
				NotifyPropertyChanged("Settings");
			}
		}
		public ProzoraImages ProzoraImages
		{
			get { return _prozoraImages; }
			set
			{
				_prozoraImages = value;
				NotifyPropertyChanged("ProzoraImages");
			}
		}
		/// <summary>
		/// Повертає останні даті завантаження валідатора
		/// </summary>
		public ValidatorData ValidatorData
		{
			get { return _validatorData; }
			set
			{
				_validatorData = value;
				NotifyPropertyChanged("ValidatorData");
			}
		}
		public AdditionalInfo AdditionalInfo
		{
			get { return _additionalInfo; }
			set
			{
				_additionalInfo = value;
				NotifyPropertyChanged("AdditionalInfo");
			}
		}
		#region NotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string name)
		{
			// Without subscribers the event is null, so nothing is raised.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
		#endregion
	}
}
