using Interfaces.ClientService;

namespace Interfaces.Modules
{
    /// <summary>
    /// The connection to the kiosk API server.
    /// </summary>
    public interface IConnectionManager
    {
        IUpdatesService UpdatesService { get; }
    }
}
