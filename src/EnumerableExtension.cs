/*
 * Small LINQ-style helpers over any sequence. There are emptiness checks built on Any, a ForEach
 * that runs an action on each element in order, and an IndexOf that finds the first element
 * matching a predicate.
 */
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtension
{
    public static bool IsEmpty<T>(this IEnumerable<T> source)
    {
        return !source.Any();
    }

    public static bool IsNotEmpty<T>(this IEnumerable<T> source)
    {
        return source.Any();
    }

    public static void ForEach<T>(this IEnumerable<T> source, System.Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// Index of the first element matching the predicate, or -1.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> source, System.Func<T, bool> predicate)
    {
        // The count of elements already passed gives the position of the first match. An empty
        // sequence, or one with no match, returns -1.
        int index = 0;
        foreach (T item in source)
        {
            if (predicate(item))
            {
                return index;
            }
            index++;
        }
        return -1;
    }
}
