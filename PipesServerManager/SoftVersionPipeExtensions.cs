using PipeServers.Objects.Requests;
using PipeServers.Pipes;

namespace PipesServerManager
{
    public static class SoftVersionPipeExtensions
    {
        /// <summary>
        /// The version that the Watchdog answers on the pipe's request pipe, or null when none came.
        /// </summary>
        public static string GetWatchdogVersion(this SoftVersionPipe pipe)
        {
            return pipe.GetSoftVersion(new GetSoftVersion())?.Version;
        }
    }
}
