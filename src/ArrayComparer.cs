
internal static class ArrayComparer
{
    /// <summary>
    ///   Checks the state of two one-dimensional arrays of type <i>int</i> 
    ///   and returns true if the two array have the same content; Otherwise, false.
    /// </summary>
    /// <param name="firstArray">the first one-dimensional array to check.</param>
    /// <param name="secondArray">the second one-dimensional array to check.</param>
    public static bool ArraysEqual(int[] firstArray, int[] secondArray)
    {
        // Also covers both arrays being null, which count as equal.
        if (firstArray == secondArray)
        {
            return true;
        }
        if (firstArray == null || secondArray == null)
        {
            return false;
        }
        // Different lengths are never equal, so the loop below never reads past the shorter array.
        if (firstArray.Length != secondArray.Length)
        {
            return false;
        }
        // Order matters: {1,2} and {2,1} compare as not equal.
        for (var index = 0; index < firstArray.Length; index++)
        {
            if (firstArray[index] != secondArray[index])
            {
                return false;
            }
        }
        return true;
    }
}
