namespace PipeServers.Pipes
{
    /// <summary>
    /// Server and client must use the same constant. The client connects to ".", so names are local
    /// to this machine.
    /// </summary>
    public static class PipeNames
    {
        /// <summary>
        /// The name of a server pipe that will service "get version" requests from a client
        /// </summary>
        public const string SoftVersionDispatcher = "SoftVersionDispatcher";

        /// <summary>
        /// The name of a server pipe that will respond to "get version" requests from a client
        /// </summary>
        public const string SoftVersionWatchdog = "SoftVersionWatchdog";
    }
}
