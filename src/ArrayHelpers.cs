/*
 * Return the first element of an array or list, or the element type's default when it is empty; a
 * null collection throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

internal static class ArrayHelpers
{
    internal static T FirstOrDefaultArray<T>(T[] items)
    {
        if (items == null)
            throw new ArgumentNullException();

        if (items.Length != 0)
            return items[0];

        // For reference types this is null, so an empty collection looks the same as a null first
        // element.
        return default(T);
    }

    internal static T FirstOrDefaultList<T>(List<T> items)
    {
        if (items == null)
            throw new ArgumentNullException();

        if (items.Count > 0)
            return items[0];

        return default(T);
    }
}
