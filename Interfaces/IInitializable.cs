using Garvifen.BusinessObjects.Enums;

namespace Interfaces
{
    /// <summary>
    /// A module that the program initializes at its start and uninitializes at its end.
    /// </summary>
    public interface IInitializable
    {
        InitializePriority InitPriority { get; }
        bool IsInitialized { get; }
        bool Initialize();
        void Uninitialize();
    }
}
