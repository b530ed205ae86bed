using System;
using System.Reflection;
using PipeServers.Objects.Responses;
using PipeServers.Pipes;

namespace PipesServerManager
{
    /// <summary>
    /// Asks the Watchdog for its version, and answers its requests for this program's version: the
    /// entry assembly's, or this one's in a host that has none.
    /// </summary>
    public class PipeServerManager : IPipeServerManager, IDisposable
    {
        public PipeServerManager()
        {
            SoftVersionPipe = new SoftVersionPipe(PipeNames.SoftVersionWatchdog,
                request => new SoftVersion { Version = ProgramVersion },
                PipeNames.SoftVersionDispatcher);
        }

        public SoftVersionPipe SoftVersionPipe { get; }

        private static string ProgramVersion
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(); }
        }

        public void Dispose()
        {
            SoftVersionPipe.Dispose();
        }
    }
}
