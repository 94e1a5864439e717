// Stand-in for the Unity fork of Json.NET's public helpers (Newtonsoft.Json.Utilities): AOT hints are no-ops on this runtime.
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void EnsureList<T>() { }
        public static void EnsureDictionary<TKey, TValue>() { }
    }

    public static class CollectionUtils
    {
        // Index of the first item matching the predicate, or -1.
        public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in collection)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
