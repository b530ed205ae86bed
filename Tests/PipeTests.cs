/*
 * Tests of the version pipes. The first checks that the program's pipe and the Watchdog pipe in
 * TestHost each answer the other's request. The second checks that a disposed pipe leaves no
 * server instance that a client could connect to.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using PipeServers.Objects.Requests;
using PipeServers.Objects.Responses;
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
            // Setting this field also runs TestHost's static constructor, which registers the
            // PipeServerManager that the next line resolves.
            TestHost.WatchdogVersion = "3.1.4.0";
            var dispatcher = DependencyManager.Resolve<IPipeServerManager>().SoftVersionPipe;

            Assert.Equal("3.1.4.0", dispatcher.GetSoftVersion(new GetSoftVersion()).Version);
            var ownVersion = TestHost.Watchdog.GetSoftVersion(new GetSoftVersion()).Version;
            // In the other direction the answer is the program's own assembly version, so it must
            // parse as a Version.
            Assert.NotNull(SoftwareVersionHelper.ParseVersion(ownVersion));
        }

        [Fact]
        public void DisposedPipe_LeavesNoServerWaitingForAClient()
        {
            // The pipe uses one name for both directions, so no other test's pipe is involved.
            var pipe = new SoftVersionPipe("DisposedPipeTest", request => new SoftVersion(), "DisposedPipeTest");
            // Lets the server's loop open its pipe instance and wait for a client.
            Thread.Sleep(500);
            pipe.Dispose();

            using (var client = new NamedPipeClientStream("DisposedPipeTest"))
                Assert.Throws<TimeoutException>(() => client.Connect(500));
        }
    }
}
