/*
 * A test of SoftVersionProvider's Watchdog version lookup. The lookup tries the pipe answer from
 * TestHost first, then the registry install entry. Each answer is checked against the actual list
 * loaded from the KioskApiServer. The steps run in one test and in a fixed order, because the
 * provider keeps its caches in static fields.
 */
using System.Diagnostics;
using System.Threading;
using Garvifen.Dispatcher.Infrastructure.Providers;
using Interfaces.Modules;
using Microsoft.Win32;
using Stubs;
using Utilities;
using Xunit;

namespace Tests
{
    public class SoftVersionProviderTests
    {
        private const string InstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\WatchDogTestInstall";

        /// <summary>
        /// Subclassing exposes the provider's static WatchdogActualVersions list, so the test can
        /// wait until the background load has filled it.
        /// </summary>
        private class LoadedVersions : SoftVersionProvider
        {
            public static int Count
            {
                get { return WatchdogActualVersions.Count; }
            }
        }

        /// <summary>
        /// The provider's caches are static, so the cases run in this order: until an actual list is
        /// loaded each call asks again, and after that the first answer is kept for 30 minutes.
        /// </summary>
        [Fact]
        public void WatchdogVersion_ComesFromThePipeThenTheRegistry_AndIsCheckedAgainstTheActualList()
        {
            var server = new KioskApiServer();
            DependencyManager.Register<IConnectionManager>(server);
            // false keeps DeleteSubKeyTree from throwing when the key is absent from an earlier
            // run.
            Registry.CurrentUser.DeleteSubKeyTree(InstallKey, false);
            TestHost.WatchdogVersion = null;
            var provider = new SoftVersionProvider();

            Assert.Null(provider.GetWatchdogVersion());
            // With neither a pipe answer nor a registry entry, the fixed text for an absent
            // install is shown and isActual is false.
            Assert.Equal("Не інстальовано", provider.GetWatchdogVersionToShow(out var isActual));
            Assert.False(isActual);

            using (var install = Registry.CurrentUser.CreateSubKey(InstallKey))
            {
                install.SetValue("DisplayName", "WatchDog");
                install.SetValue("DisplayVersion", "1.2.0.0");
            }
            // While no actual list is loaded, a version from the registry counts as actual.
            Assert.Equal("1.2.0.0 (from registry)", provider.GetWatchdogVersionToShow(out isActual));
            Assert.True(isActual);

            TestHost.WatchdogVersion = "2.5.0.0";
            // Under Mono a request that comes while the stand-in replaces its one pipe instance is reset.
            Thread.Sleep(100);
            // A pipe answer is preferred over the registry entry and is marked online.
            Assert.Equal("2.5.0.0 (online)", provider.GetWatchdogVersionToShow(out isActual));
            Assert.True(isActual);

            server.WatchdogVersions.AddRange(new[] { "1.0.0.0", "2.0.0.0", "3.0.0.0", "4.0.0.0", "5.0.0.0" });
            // A fresh provider's Initialize loads the actual list on a background thread, so the
            // loop below polls up to 10 s for it.
            new SoftVersionProvider().Initialize();
            var waited = Stopwatch.StartNew();
            while (LoadedVersions.Count == 0 && waited.ElapsedMilliseconds < 10000)
                Thread.Sleep(100);

            Assert.Equal("2.5.0.0 (online) НЕ АКТУАЛЬНА ВЕРСІЯ!", provider.GetWatchdogVersionToShow(out isActual));
            Assert.False(isActual);
            TestHost.WatchdogVersion = null;
            // With the pipe answering null, GetWatchdogVersion falls back to the registry entry.
            Assert.Equal("1.2.0.0", provider.GetWatchdogVersion());
            Registry.CurrentUser.DeleteSubKeyTree(InstallKey);
        }
    }
}
