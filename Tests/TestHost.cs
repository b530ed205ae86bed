using LocalStorage;
using PipeServers.Objects.Responses;
using PipeServers.Pipes;
using PipesServerManager;
using Utilities;
using Xunit;

// The storage file's path and the pipe names are fixed by the code, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// What the program sets up once: its storage and pipe manager, and a stand-in Watchdog that
    /// answers WatchdogVersion, since a stopped pipe server still keeps one instance waiting.
    /// </summary>
    public static class TestHost
    {
        public static volatile string WatchdogVersion;
        public static readonly StorageManager Storage = new StorageManager();
        public static readonly SoftVersionPipe Watchdog = new SoftVersionPipe(PipeNames.SoftVersionDispatcher,
            request => new SoftVersion { Version = WatchdogVersion }, PipeNames.SoftVersionWatchdog);

        static TestHost()
        {
            Storage.Initialize();
            DependencyManager.Register(Storage);
            DependencyManager.Register<IPipeServerManager>(new PipeServerManager());
        }
    }
}
