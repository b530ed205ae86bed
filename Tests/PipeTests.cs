using PipeServers.Objects.Requests;
using PipeServers.Pipes;
using PipesServerManager;
using Utilities;
using Xunit;

namespace Tests
{
    public class PipeTests
    {
        [Fact]
        public void SoftVersionPipes_AnswerEachOthersVersionRequests()
        {
            TestHost.WatchdogVersion = "3.1.4.0";
            var dispatcher = DependencyManager.Resolve<IPipeServerManager>().SoftVersionPipe;

            Assert.Equal("3.1.4.0", dispatcher.GetSoftVersion(new GetSoftVersion()).Version);
            var ownVersion = TestHost.Watchdog.GetSoftVersion(new GetSoftVersion()).Version;
            Assert.NotNull(SoftwareVersionHelper.ParseVersion(ownVersion));
        }
    }
}
