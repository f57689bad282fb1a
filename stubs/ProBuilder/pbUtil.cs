// Stand-in for the ProBuilder add-on's pbUtil: its array helpers.
using System;

public static class pbUtil
{
    public static bool Contains<T>(T[] array, T item)
    {
        return Array.IndexOf(array, item) >= 0;
    }

    /// <summary>
    /// A new array without the element at index.
    /// </summary>
    public static T[] Remove<T>(T[] array, int index)
    {
        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        return result;
    }
}
