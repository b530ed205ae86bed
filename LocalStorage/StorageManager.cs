/*
 * Keeps one Storage instance in memory and persists it as an XML file in a hidden, system folder
 * under the system drive root. Initialize must run first: it creates the folder, loads the file
 * through Load, raises an older Version to Storage.CurrentVersion through MigrateVersionSettings,
 * and falls back to a fresh default Storage if any of this throws. Save writes the Storage
 * property back with XmlSerializer. Load creates and saves a default file when none exists.
 * Listeners learn that the Storage instance was replaced through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;
using log4net;
using System.Text;
using System.ComponentModel;

namespace LocalStorage
{
	/// <summary>
	/// Клас для роботи зі сховищем
	/// </summary>
	public class StorageManager : IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Root of the system drive plus a fixed folder, e.g. "C:\Windows\system32" gives
		/// "C:\Dispatcher\LocalStorage\". Where there is no system directory, the root is the
		/// file-system root.
		/// </summary>
		public static readonly string StoragePath = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar), @"Dispatcher\LocalStorage\");
		const string StorageName = "garvifen_storage.xml";

		private static readonly ILog Logger = LogManager.GetLogger(typeof(StorageManager));
		private Storage _storage;

		/// <summary>
		/// Повний шлях до файлу зі сховищем
		/// </summary>
		public string FullStoragePath
		{
			get { return Path.Combine(StoragePath, StorageName); }
		}

		/// <summary>
		/// Ствоорює папку куди буде зберігатися сховище
		/// </summary>
		public bool Initialize()
		{
            // Set when the in-memory storage differs from the file, either migrated or reset, so
            // the finally block writes it back once.
            bool saveAfter = false;
			if (!Directory.Exists(StoragePath))
			{
				var di = Directory.CreateDirectory(StoragePath);
				// Налаштовуємо атрибути папки як приховану і системну. 
				di.Attributes |= FileAttributes.Hidden | FileAttributes.System;
			}

			// Завантажуємо сховище
            try
            {
                Storage = Load();
                // A file without a Version element, and the instance Load returns after an error,
                // both have Version 0 and so go through migration.
                if (Storage.Version < Storage.CurrentVersion)
                {
                    saveAfter = true;
                    MigrateVersionSettings(Storage);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Міграція сховища неуспішна. " + ex.Message, ex);
                // Discards whatever was loaded and puts a new instance, stamped with the current
                // version, into the Storage property.
                SetDefaultStorage(Storage);
                saveAfter = true;
            }
            finally
            {
                if (saveAfter)
                    Save();
            }

			return true;
		}

		/// <summary>
		/// Зберегти налаштування в сховище
		/// </summary>
		public void Save()
		{
			try
			{
                if (!Directory.Exists(StoragePath))
                {
                    var di = Directory.CreateDirectory(StoragePath);
                    // Налаштовуємо атрибути папки як приховану і системну. 
                    di.Attributes |= FileAttributes.Hidden | FileAttributes.System;
                }
                XmlSerializer xml = new XmlSerializer(typeof(Storage));
				
				// Append is false, so each save truncates and rewrites the whole file; the XML
				// goes to the underlying stream rather than through the writer.
				using (var file = new StreamWriter(FullStoragePath, false, new UTF8Encoding(false)))
				{
					xml.Serialize(file.BaseStream, Storage);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Повертає або задає сховище(глобальний клас зі всіма сховищами)
		/// </summary>
		public Storage Storage
		{
			get { return _storage; }
			set
			{
				// Only a different instance raises PropertyChanged; assigning the same object
				// again is silent.
				if (_storage != value)
				{
					_storage = value;
					NotifyPropertyChanged("Storage");
				}
			}
		}


		/// <summary>
		/// Завантаження сховища
		/// </summary>
		public Storage Load()
		{
			XmlSerializer classSerializer = new XmlSerializer(typeof(Storage));

			try
			{
				// A missing file and a file that is empty or whitespace after trimming both fall
				// through to creating and saving a default storage.
				if (File.Exists(FullStoragePath))
				{
					string xml = LoadXml(FullStoragePath);

					// We've got the XML file
					if (!string.IsNullOrEmpty(xml))
					{
						using (var reader = new StringReader(xml))
						{
							// The deserialized object is returned without being assigned to the
							// Storage property; the caller decides where it goes.
							return classSerializer.Deserialize(reader) as Storage;
						}
					}
				}
                Logger.Warn("Сховища не знайдено, створюємо нове..");
				Storage = new Storage();
				SetDefaultStorage(Storage);
				Save();
                Logger.Warn("Створено нове сховище.");
				return Storage;
			}
			catch (Exception ex)
			{
				Logger.Error("Помилка під час завантаження сховища " + ex.Message, ex);
				// After a load error the returned instance is neither saved nor assigned here, and
				// its Version is 0.
				return new Storage();
			}
		}

        /// <summary>
        /// Завантажити сховище у вигляді стрічки
        /// </summary>
        /// <returns></returns>
        string LoadXml(string path)
        {
            // FileShare.ReadWrite lets the file be read while another handle has it open for
            // writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    return sr.ReadToEnd().Trim();
                }
            }
        }

	    private void MigrateVersionSettings(Storage newSetting)
	    {
            Logger.InfoFormat("Міграція версії сховища: {0}ver. => {1}ver.", newSetting.Version, Storage.CurrentVersion);
            try
            {
                // Re-reads the file instead of using the loaded object; an empty or unreadable
                // file makes Parse throw and lands in the catch block.
                var xElement = XElement.Parse(LoadXml(FullStoragePath));
                // Only the root name is checked; a different root ends migration early, yet the
                // finally block still stamps the current version.
                if (xElement.Name != "Storage")
                {
                    Logger.Info("Поточне сховище має некоретний формат. Міграція зупинена.");
                    return;
                }
                this.Storage.Version = Storage.CurrentVersion;
                Logger.Info("Міграція сховища виконана успішно.");
            }
            catch (Exception ex)
            {
                Logger.Info("Міграція невдала.", ex);
                // This only replaces the Storage property; newSetting still refers to the old
                // object, which the finally block then stamps too.
                SetDefaultStorage(newSetting);
            }
            finally
            {
                if (newSetting != null)
                {
                    newSetting.Version = Storage.CurrentVersion;
                }
            }
        }


        /// <summary>
        /// Рекурсивний пошук вкладених елементів в xml файлі
        /// </summary>
        List<StorageMigrateDataItem> GetElements(XElement element)
        {
            // Adds the direct children, each tagged with the parent's local name, then recurses
            // into each child. For <Storage><Settings><Properties/></Settings></Storage> it yields
            // Settings (Storage), then Properties (Settings). The root itself is not included.
            List<StorageMigrateDataItem> result = new List<StorageMigrateDataItem>();
            if (element.HasElements)
            {
                result.AddRange(element.Elements().Select(o => new StorageMigrateDataItem(o, element.Name.LocalName)));
                foreach (var e in element.Elements())
                {
                    result.AddRange(GetElements(e));
                }
            }
            return result;
        }


        private void SetDefaultStorage(Storage storage)
        {
            // Assigning the parameter changes only the local copy; the new instance reaches
            // callers through the Storage property, which also raises PropertyChanged.
            storage = new Storage();
            Storage = storage;
            storage.Version = Storage.CurrentVersion;
        }
        public void Dispose()
        {
        }

        ~StorageManager()
        {
            Dispose();
        }

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
    internal class StorageMigrateDataItem
    {
        /// <summary>
        /// The name comes from a "name" attribute, or is empty when there is none, and the
        /// element's own tag becomes the section.
        /// </summary>
        public StorageMigrateDataItem(XElement el)
        {
            var attrName = el.Attribute("name");
            Name = attrName != null ? attrName.Value : string.Empty;
            Section = el.Name.LocalName;
            Value = el.Value;
        }

        public StorageMigrateDataItem(XElement el, string section)
        {
            Name = el.Name.LocalName;
            Section = section;
            // el.Value joins the text of all descendant nodes, so a nested element yields its
            // children's text run together.
            Value = el.Value;
        }
        public string Name { get; set; }
        public string Section { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return String.Format("{0} ({1}) => {2}", Name, Section, Value);
        }
    }
}
