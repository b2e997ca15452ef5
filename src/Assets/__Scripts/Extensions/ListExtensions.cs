/*
 * HasIndex is false for a null list or an out-of-range index. Move removes an item and then
 * inserts it at newIndex.
 */
using System.Collections.Generic;

public static class ListExtensions
{
    public static bool HasIndex<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    public static void Move<T>(this List<T> list, int originalIndex, int newIndex)
    {
        T item = list[originalIndex];
        list.RemoveAt(originalIndex);
        list.Insert(newIndex, item);
    }
}
