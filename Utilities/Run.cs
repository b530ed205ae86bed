using System;
using System.Threading;

namespace Utilities
{
    public static class Run
    {
        /// <summary>
        /// Starts the action on a new background thread of the given priority, after a delay of
        /// delayInSeconds, so that start-up work is not slowed by it.
        /// </summary>
        public static void OnBackgroundThread(Action action, int delayInSeconds, ThreadPriority priority)
        {
            var thread = new Thread(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(delayInSeconds));
                action();
            });
            thread.IsBackground = true;
            thread.Priority = priority;
            thread.Start();
        }
    }
}
