namespace Garvifen.BusinessObjects.Enums
{
    /// <summary>
    /// When a module is initialized at the program's start.
    /// </summary>
    public enum InitializePriority
    {
        ThirdParty
    }
}
