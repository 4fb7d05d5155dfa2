/*
 * Shuffles a list in place by a forward Fisher-Yates pass, so one seed and count repeat one order.
 */
using System;
using System.Collections.Generic;

internal sealed class SeededShuffler : ICharacterMapper
{
    private readonly int seed;

    public SeededShuffler(int seed)
    {
        this.seed = seed;
    }

    private static void Swap<T0>(IList<T0> list, int first, int second)
    {
        T0 temp = list[first];
        list[first] = list[second];
        list[second] = temp;
    }

    private int[] CreateSwapIndices(int count)
    {
        // One target per position after the first; needs count of at least 1.
        int[] indices = new int[count - 1];
        int remaining = indices.Length;
        Random random = new Random(seed);
        while (remaining > 0)
        {
            indices[indices.Length - remaining] = random.Next(remaining + 1);
            remaining--;
        }
        return indices;
    }

    public System.Collections.Generic.IList<T0> ShuffleList<T0>(System.Collections.Generic.IList<T0> list)
    {
        int count = list.Count;
        int[] indices = CreateSwapIndices(count);
        for (int index = 1; index < count; index++)
        {
            // Targets were drawn largest range first, so they are read backwards: position index
            // swaps with a value in 0..index.
            Swap<T0>(list, index, indices[count - index - 1]);
        }
        return list;
    }
}
