/*
 * Copies byte arrays: whole clones that pass null through, and range copies that zero-pad past the
 * source end.
 */
using System;
internal abstract class ArrayUtilities
{
    public static byte[] CloneBytes(byte[] data)
    {
        if (data == null)
        {
            return null;
        }
        return (byte[])data.Clone();
    }

    public static byte[] CopyRange(byte[] data, int from, int to)
    {
        // A range running past the source end is zero-padded: length 4, from 2, to 6 gives 4
        // bytes, the last 2 zero.
        int length = GetLength(from, to);
        byte[] result = new byte[length];
        System.Array.Copy(data, from, result, 0, System.Math.Min(length, data.Length - from));
        return result;
    }

    private static int GetLength(int from, int to)
    {
        int length = to - from;
        if (length < 0)
        {
            throw new System.ArgumentException(from + " > " + to);
        }
        return length;
    }

    public static readonly byte[] EmptyBytes = new byte[0];

    public static readonly int[] EmptyInts = new int[0];
}
