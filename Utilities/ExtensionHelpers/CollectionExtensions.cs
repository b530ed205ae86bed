using System.Collections.Generic;
using System.Linq;

namespace Utilities.ExtensionHelpers
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The value under key when it is a T, else null.
        /// </summary>
        public static T ValueFor<T>(this IDictionary<string, object> dictionary, string key) where T : class
        {
            dictionary.ValueFor(key, out T value);
            return value;
        }

        /// <summary>
        /// Whether a T stands under key; value is that T, else null.
        /// </summary>
        public static bool ValueFor<T>(this IDictionary<string, object> dictionary, string key, out T value) where T : class
        {
            value = dictionary.TryGetValue(key, out var found) ? found as T : null;
            return value != null;
        }

        /// <summary>
        /// The value under key when it is a T, else null.
        /// </summary>
        public static T? Value<T>(this IDictionary<string, object> dictionary, string key) where T : struct
        {
            return dictionary.TryGetValue(key, out var found) && found is T value ? value : (T?)null;
        }

        public static void SetValue(this IDictionary<string, object> dictionary, string key, object value)
        {
            dictionary[key] = value;
        }

        public static bool RemoveValue(this IDictionary<string, object> dictionary, string key)
        {
            return dictionary.Remove(key);
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }
    }
}
