/*
 * Contract for loading the last TO date through two callbacks and for forcing the next load to
 * refresh.
 */
using System;

namespace Garvifen.Dispatcher.Infrastructure.Providers
{
    public interface ITODataProvider : Interfaces.IInitializable
    {
        void LoadLastToDate(Action<DateTime?> preloadAction, Action<DateTime?> loadedAction);
        void ForceUpdate();
    }
}
