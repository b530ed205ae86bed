/*
 * Tests of TODataProvider. LoadLastToDate first reports the stored date and then the loaded one.
 * The server is asked at most once per interval unless ForceUpdate was called. A DateTime.MinValue
 * from the server is stored as null. When the server is unreachable, the stored date is reported
 * again. Each test clears the two stored keys and registers its own KioskApiServer.
 */
using System;
using System.Net;
using Garvifen.Dispatcher.Infrastructure.Providers.Implementations;
using Interfaces.ClientService;
using Interfaces.Modules;
using LocalStorage;
using Stubs;
using Utilities;
using Xunit;

namespace Tests
{
    public class TODataProviderTests
    {
        /// <summary>
        /// Any access to UpdatesService throws, as a server that can't be reached would.
        /// </summary>
        private class UnreachableServer : IConnectionManager
        {
            public IUpdatesService UpdatesService
            {
                get { throw new WebException("The kiosk API server is unreachable"); }
            }
        }

        private readonly KioskApiServer _server = new KioskApiServer();
        /// <summary>
        /// MaxValue marks a callback that was not called, since both callbacks report null as a
        /// real value.
        /// </summary>
        private DateTime? _preloaded = DateTime.MaxValue;
        private DateTime? _loaded = DateTime.MaxValue;

        public TODataProviderTests()
        {
            // TestHost.Storage is the registered StorageManager, and removing both keys makes each
            // test start with no stored date or update time.
            TestHost.Storage.Storage.AdditionalInfo.RemoveValue("LastToDate");
            TestHost.Storage.Storage.AdditionalInfo.RemoveValue("LastToDateUpdated");
            DependencyManager.Register<IConnectionManager>(_server);
        }

        private void Load(TODataProvider provider)
        {
            _preloaded = _loaded = DateTime.MaxValue;
            provider.LoadLastToDate(date => _preloaded = date, date => _loaded = date);
        }

        /// <summary>
        /// A new manager reads the file, so this checks what was saved and not the cached storage.
        /// </summary>
        private static DateTime? StoredDate()
        {
            var manager = new StorageManager();
            manager.Initialize();
            return manager.Storage.AdditionalInfo.Value<DateTime>("LastToDate");
        }

        [Fact]
        public void LastToDate_ComesFromTheServerOncePerInterval_UnlessForced()
        {
            var first = new DateTime(2026, 10, 1, 9, 0, 0);
            var second = new DateTime(2026, 12, 1, 9, 0, 0);
            var provider = new TODataProvider();
            _server.LastTODate = first;

            Load(provider);
            // Nothing is stored yet, so the first callback gets null before the server's date
            // arrives.
            Assert.Null(_preloaded);
            Assert.Equal(first, _loaded);
            Assert.Equal(first, StoredDate());

            _server.LastTODate = second;
            Load(provider);
            // Within the interval the server is not asked: the first callback is not called, and
            // the second gets the stored first date, not second.
            Assert.Equal(DateTime.MaxValue, _preloaded);
            Assert.Equal(first, _loaded);

            provider.ForceUpdate();
            Load(provider);
            // After ForceUpdate the server is asked again; the first callback gets the stored
            // first date and the second gets the new date.
            Assert.Equal(first, _preloaded);
            Assert.Equal(second, _loaded);
            Assert.Equal(second, StoredDate());
        }

        [Fact]
        public void NoRecordedDate_IsStoredAsNull_AndAForcedCallToAFailingServerKeepsTheStoredDate()
        {
            var date = new DateTime(2026, 11, 5);
            var provider = new TODataProvider();
            _server.LastTODate = date;
            Load(provider);
            _server.LastTODate = DateTime.MinValue;
            provider.ForceUpdate();
            Load(provider);
            Assert.Null(_loaded);
            // The server's MinValue means no maintenance recorded, so both the reported and the
            // stored date are null.
            Assert.Null(StoredDate());

            _server.LastTODate = date;
            provider.ForceUpdate();
            Load(provider);
            DependencyManager.Register<IConnectionManager>(new UnreachableServer());
            var restarted = new TODataProvider();
            restarted.ForceUpdate();
            // The forced ask fails with WebException, so both callbacks get the date stored
            // earlier and the file keeps it.
            Load(restarted);
            Assert.Equal(date, _preloaded);
            Assert.Equal(date, _loaded);
            Assert.Equal(date, StoredDate());

            DependencyManager.Register<IConnectionManager>(_server);
            _server.LastTODate = DateTime.MinValue;
            var withoutPreload = new TODataProvider();
            withoutPreload.ForceUpdate();
            // The first callback may be null, and the loaded date is still reported.
            withoutPreload.LoadLastToDate(null, loaded => _loaded = loaded);
            Assert.Null(_loaded);
            Assert.Null(StoredDate());
        }
    }
}
