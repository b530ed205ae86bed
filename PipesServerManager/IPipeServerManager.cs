using PipeServers.Pipes;

namespace PipesServerManager
{
    /// <summary>
    /// This program's side of the named pipes.
    /// </summary>
    public interface IPipeServerManager
    {
        SoftVersionPipe SoftVersionPipe { get; }
    }
}
