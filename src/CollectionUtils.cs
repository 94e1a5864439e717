using System;

/// <summary>
/// Small array helpers.
/// </summary>
public static class CollectionUtils
{
    /// <summary>
    /// Index of the first element that matches, or -1.
    /// </summary>
    public static int IndexOf<T>(T[] array, Func<T, bool> predicate)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (predicate(array[i]))
            {
                return i;
            }
        }
        return -1;
    }
}
