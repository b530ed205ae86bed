using System;
using System.Collections.Concurrent;

namespace Utilities
{
    /// <summary>
    /// One instance per type: the program registers what it created, and its parts resolve it.
    /// </summary>
    public static class DependencyManager
    {
        private static readonly ConcurrentDictionary<Type, object> Instances = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// A later registration of the same type replaces the earlier one.
        /// </summary>
        public static void Register<T>(T instance)
        {
            Instances[typeof(T)] = instance;
        }

        public static T Resolve<T>()
        {
            if (Instances.TryGetValue(typeof(T), out var instance))
                return (T)instance;

            throw new InvalidOperationException(typeof(T).FullName + " is not registered");
        }
    }
}
