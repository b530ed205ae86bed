/*
 * Keeps the date of the last TO for the kiosk, fetched from the updates service and cached both in
 * memory and in the local storage's AdditionalInfo section. LoadLastToDate checks the stored
 * refresh stamp. If the cached date is less than RefreshInterval hours old, it goes straight to
 * the caller. Otherwise the cached value is reported first, then the server is asked and the
 * result is reported again. Each property setter writes through to storage and saves it, and
 * ForceUpdate clears the stamp. Initialization only flips a flag shared by all instances.
 */
using System;
using log4net;
using Garvifen.BusinessObjects.Enums;
using Utilities;
using LocalStorage;
using LocalStorage.StorageMembers;

namespace Garvifen.Dispatcher.Infrastructure.Providers.Implementations
{
    /// <summary>
    /// Данные о последнем проведенном ТО
    /// </summary>
    public class TODataProvider : ITODataProvider
    {
        private Interfaces.Modules.IConnectionManager _connectionManager;

        private static readonly ILog Logger = LogManager.GetLogger("TODataProvider");
        private static bool _isInitialized;
        /// <summary>
        /// Static, so every instance shares one resolved storage manager, unlike the per-instance
        /// connection manager.
        /// </summary>
        private static StorageManager _storageManager;

        /// <summary>
        /// In hours; LoadLastToDate adds it to the last refresh time.
        /// </summary>
        protected const int RefreshInterval = 1;
        private DateTime? _lastToDate;
        private DateTime? _lastToDateUpdated;

        public InitializePriority InitPriority
        {
            get { return InitializePriority.ThirdParty; }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        private Interfaces.Modules.IConnectionManager ConnectionManager
        {
            get { return _connectionManager ?? (_connectionManager = DependencyManager.Resolve<Interfaces.Modules.IConnectionManager>()); }
        }

        protected static StorageManager StorageManager
        {
            get { return _storageManager ?? (_storageManager = DependencyManager.Resolve<StorageManager>()); }
        }

        protected AdditionalInfo StorageData
        {
            get { return StorageManager.Storage.AdditionalInfo; }
        }

        /// <summary>
        /// Дата последней информации о ТО
        /// </summary>
        public DateTime? LastToDate
        {
            // Read from storage only while the in-memory field is null, so a date that stays null
            // is looked up again on each access.
            get { return _lastToDate ?? (_lastToDate = StorageData.Value<DateTime>("LastToDate")); }
            private set
            {
                try
                {
                    // Comparing through the getter loads the stored value first, so setting the
                    // same date again skips the storage write.
                    if (LastToDate == value) return;

                    _lastToDate = value;
                    SaveValue("LastToDate", _lastToDate);
                }
                catch (Exception exc)
                {
                    // A failed save is logged and swallowed; the in-memory field has already taken
                    // the new value.
                    Logger.Error(exc);
                }
            }
        }

        public DateTime? LastToDateUpdated
        {
            get { return _lastToDateUpdated ?? (_lastToDateUpdated = StorageData.Value<DateTime>("LastToDateUpdated")); }
            private set
            {
                try
                {
                    if (LastToDateUpdated == value) return;

                    _lastToDateUpdated = value;
                    SaveValue("LastToDateUpdated", _lastToDateUpdated);
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
            }
        }

        private void SaveValue(string key, DateTime? value)
        {
            // A null value removes the key instead of storing an empty date, and each single
            // change saves the whole storage.
            if (value != null)
                StorageData.SetValue(key, value.Value);
            else
                StorageData.RemoveValue(key);
                        
            StorageManager.Save();
        }

        public bool Initialize()
        {
            _isInitialized = true;
            return _isInitialized;
        }

        public void Uninitialize()
        {
            _isInitialized = false;
        }

        public void LoadLastToDate(Action<DateTime?> preloadAction, Action<DateTime?> loadedAction)
        {
            try
            {
                // Example: refreshed at 10:00 and called at 10:40; 11:00 is later than 10:40, so
                // the cached date goes to loadedAction and the server is not asked.
                if (LastToDateUpdated is DateTime && ((DateTime)LastToDateUpdated).AddHours(RefreshInterval) > DateTime.Now)
                {
                    loadedAction?.Invoke(LastToDate);
                    return;
                }

                // Lets the caller show the cached date while the synchronous server request below
                // runs.
                preloadAction?.Invoke(LastToDate);

                var info = GetKioskToInfoFromServer();
                // A null reply means the request failed; the stamp is then not renewed, so the
                // next call asks the server again.
                if (info != null)
                {
                    // The server's DateTime.MinValue stands for no TO on record and is stored as
                    // null, which removes the key from storage.
                    LastToDate = info.LastTODate == DateTime.MinValue ? (DateTime?)null : info.LastTODate;
                    LastToDateUpdated = DateTime.Now;
                }

                loadedAction?.Invoke(LastToDate);
            }
            catch (Exception exc)
            {
                // An exception is only logged here, so loadedAction may not be called at all.
                Logger.Error(exc);
            }
        }

        public void ForceUpdate()
        {
            // Clears the in-memory stamp and removes its stored key, leaving LoadLastToDate with
            // no recent refresh time to compare.
            LastToDateUpdated = null;
        }

        /// <summary>
        /// Получить данные о последнем проведенном ТО
        /// </summary>
        /// <returns></returns>
        protected Garvifen.BusinessObjects.KioskApi.Contracts.Responses.Update.KioskToInfo GetKioskToInfoFromServer()
        {
            try
            {
                // The service object is disposed right after the single call; errors are logged
                // and become a null result.
                using (var service = ConnectionManager.UpdatesService)
                {
                    Logger.Info("Завантаження інформації про останнє ТО...");
                    return service.GetKioskToInfoZip();
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            return null;
        }
    }
}
