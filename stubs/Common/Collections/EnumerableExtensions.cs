// Stand-in for the collection extensions of the maker's Enterprise.Common library.
using System.Collections.Generic;

namespace Enterprise.Common.Collections
{
    public static class EnumerableExtensions
    {
        public static string JoinToString<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items);
        }

        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : defaultValue;
        }
    }
}
