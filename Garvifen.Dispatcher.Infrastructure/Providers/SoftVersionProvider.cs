/*
 * Reports the installed Watchdog version and whether it is current, asking the pipe server first
 * and falling back to the ClickOnce registry entry. The plain version and the display string are
 * each cached for CacheTimeoutInMin minutes in static fields, so all instances share them.
 * Currency is judged against a list of actual versions. Initialize and later stale checks reload
 * that list on a background thread from the updates service, under a lock, and keep it for
 * CacheActualVersionTimeoutInHours hours. The display method recomputes the actual flag on each
 * refresh and replays it for cached calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;
using Garvifen.BusinessObjects.Enums;
using PipesServerManager;
using Utilities;

namespace Garvifen.Dispatcher.Infrastructure.Providers
{
    /// <summary>
    /// Провайдер информации о версиях софта
    /// </summary>
    public class SoftVersionProvider : ISoftVersionProvider
    {
        private static readonly ILog Logger = LogManager.GetLogger("SoftVersionProvider");
        private static bool _isInitialized;

        private const int CacheTimeoutInMin = 30;
        private const int CacheActualVersionTimeoutInHours = 24;

        private static string _watchdogVersion;
        private static string _watchdogVersionToShow;
        private static DateTime _watchdogVersionExpiredAt;
        private static DateTime _watchdogVersionToShowExpiredAt;

        private static DateTime _actualVersionsExpiredAt;

        private static object _watchdogActualVersionsLocker = new object();
        private static bool _isActual = true;

        /// <summary>
        /// Kept in ascending order by LoadActualVersions; readers and writers both take
        /// _watchdogActualVersionsLocker.
        /// </summary>
        protected static readonly List<Version> WatchdogActualVersions = new List<Version>();

        private static IPipeServerManager _pipeServerManager;
        protected IPipeServerManager PipeServerManager
        {
            get { return _pipeServerManager ?? (_pipeServerManager = DependencyManager.Resolve<IPipeServerManager>()); }
        }

        private Interfaces.Modules.IConnectionManager _connectionManager;
        private Interfaces.Modules.IConnectionManager ConnectionManager
        {
            get { return _connectionManager ?? (_connectionManager = DependencyManager.Resolve<Interfaces.Modules.IConnectionManager>()); }
        }

        public InitializePriority InitPriority
        {
            get { return InitializePriority.ThirdParty; }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Метод возвращает последнюю версию Watchdog
        /// </summary>
        /// <returns></returns>
        public string GetWatchdogVersion()
        {
            // The expiry starts at DateTime's default minimum value, so the first call always
            // queries the sources.
            if (_watchdogVersionExpiredAt <= DateTime.Now)
            {
                var version = PipeServerManager.SoftVersionPipe.GetWatchdogVersion();

                if (string.IsNullOrEmpty(version))
                    version = SoftwareVersionHelper.GetClickOnceVersionFromRegistry("WatchDog");

                // When nothing is found the expiry is not moved, so every later call queries both
                // sources again until a version appears.
                if (string.IsNullOrEmpty(version))
                    return null;

                _watchdogVersion = version;
                // Example: resolved at 12:00, so calls until 12:30 return the stored string
                // without touching the pipe or registry.
                _watchdogVersionExpiredAt = DateTime.Now.AddMinutes(CacheTimeoutInMin);
                return version;
            }
            return _watchdogVersion;
        }

        /// <summary>
        /// Получить строку для страницы SoftInfoPage
        /// </summary>
        public string GetWatchdogVersionToShow(out bool isActual)
        {
            // Has its own expiry, so a refresh by GetWatchdogVersion doesn't leave this string unfilled.
            if (_watchdogVersionToShowExpiredAt <= DateTime.Now)
            {
                var postfix = string.Empty;

                var version = PipeServerManager.SoftVersionPipe.GetWatchdogVersion();
                if (string.IsNullOrEmpty(version))
                {
                    version = SoftwareVersionHelper.GetClickOnceVersionFromRegistry("WatchDog");

                    if (!string.IsNullOrEmpty(version))
                        postfix = " (from registry)";
                }
                else
                {
                    postfix = " (online)";
                }

                // When neither source has a version, nothing is cached and isActual is false, so
                // the next call tries again.
                if (string.IsNullOrEmpty(version))
                {
                    isActual = false;
                    return "Не інстальовано";
                }

                // Set before the check because CheckWatchdogVersionIsActual may reset it to now
                // when the actual list is stale, making the next call recompute.
                _watchdogVersionToShowExpiredAt = DateTime.Now.AddMinutes(CacheTimeoutInMin);
                // Stored in the static flag so that calls served from cache can report the same
                // answer through the out parameter.
                isActual = _isActual = CheckWatchdogVersionIsActual(version);

                _watchdogVersionToShow = version + postfix;
                if (!isActual)
                    _watchdogVersionToShow += " НЕ АКТУАЛЬНА ВЕРСІЯ!";

                return _watchdogVersionToShow;
            }

            isActual = _isActual;
            return _watchdogVersionToShow;
        }

        public bool Initialize()
        {
            LoadActualVersions();
            return (_isInitialized = true);
        }

        public void Uninitialize()
        {
            _isInitialized = false;
        }

        private bool CheckWatchdogVersionIsActual(string version)
        {
            try
            {
                // When ParseVersion yields null, no comparison is made and the version counts as
                // actual.
                var usedVersion = SoftwareVersionHelper.ParseVersion(version);
                if (usedVersion != null)
                {
                    Version actualVersion = null;
                    lock (_watchdogActualVersionsLocker)
                    {
                        // The list is ascending, so this is the lowest listed version, and a
                        // version counts as not actual only when it is below it. Example: with
                        // list 2.1 and 2.4, a used 2.2 gives true and a used 2.0 gives false. An
                        // empty list makes every version actual.
                        actualVersion = WatchdogActualVersions.FirstOrDefault();
                    }
                    if (actualVersion != null)
                    {
                        if (actualVersion > usedVersion)
                            return false;
                    }
                }
            }
            finally
            {
                // Runs even when parsing throws. When the list is stale, a background reload
                // starts and the shown version's cache is expired, so the next call checks again.
                if (_actualVersionsExpiredAt <= DateTime.Now)
                {
                    LoadActualVersions();
                    _watchdogVersionToShowExpiredAt = DateTime.Now;
                }
            }

            return true;
        }

        private void LoadActualVersions()
        {
            // Skips starting a second download while one is running; the flag is reset after the
            // background work, including after a caught error.
            if(_inLoadProcess) return;
            _inLoadProcess = true;
            Run.OnBackgroundThread(() =>
            {
                try
                {
                    using (var service = ConnectionManager.UpdatesService)
                    {
                        Logger.Info("Завантаження списку актуальних версій Watchdog...");
                        var response = service.GetActualSoftVersionsListResponseZip(3);

                        // An empty or missing reply leaves both the list and its expiry unchanged,
                        // so the next actuality check starts another download.
                        if (response?.SoftVersions?.Any() == true)
                        {
                            Logger.Info($"Завантажено {response.SoftVersions.Count} актуальних версій Watchdog.");

                            // Unparsable entries are dropped; if none remain, the old list is kept
                            // but its expiry is still renewed below.
                            var parsedVersions = response.SoftVersions.Select(v => SoftwareVersionHelper.ParseVersion(v))
                                .Where(v => v != null)
                                .OrderBy(v => v)
                                .ToList();

                            if (parsedVersions?.Count > 0)
                            {
                                lock (_watchdogActualVersionsLocker)
                                {
                                    // Clear and AddRange happen under one lock so a reader never
                                    // sees a half-filled list.
                                    WatchdogActualVersions.Clear();
                                    WatchdogActualVersions.AddRange(parsedVersions);
                                }
                            }
                            _actualVersionsExpiredAt = DateTime.Now.AddHours(CacheActualVersionTimeoutInHours);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The expiry is left as it was, so the load is retried on a later check.
                    Logger.Error(exc.Message);
                }
                _inLoadProcess = false;
            }, 2, ThreadPriority.Normal);
        }

        /// <summary>
        /// Volatile so the reset made on the background thread is seen by the thread that next
        /// calls LoadActualVersions.
        /// </summary>
        private volatile bool _inLoadProcess = false;
    }
}
