/*
 * Flattens fw trees depth-first, in parent-before-child order. An item is kept when its bps shares
 * a bit with devType, and includeReferences decides whether the search goes on beneath items that
 * don't match.
 */
using System.Collections.Generic;

internal static class EnumerableExtensions
{
    internal static IEnumerable<fw> FlattenItems(this fw dev, int devType, bool includeReferences)
    {
        foreach (var child in dev.awg())
        {
            // This is a bitwise test: with devType 3, a bps of 2 matches and a bps of 4 does not.
            if ((child.bps & devType) > 0)
            {
                yield return child;
                foreach (var device in EnumerableExtensions.FlattenItems(child, devType, includeReferences))
                    yield return device;
            }
            else if (includeReferences)
            {
                // When includeReferences is false, a non-matching child drops its whole subtree.
                foreach (var device in EnumerableExtensions.FlattenItems(child, devType, includeReferences))
                    yield return device;
            }
        }
    }

    internal static IEnumerable<fw> FlattenList(this IReadOnlyList<fw> list, int devType, bool includeReferences)
    {
        foreach (var device in list)
        {
            if ((device.bps & devType) > 0)
                yield return device;
            // Each top-level item's children are always searched, whether or not the item itself
            // matched.
            foreach (var dev in EnumerableExtensions.FlattenItems(device, devType, includeReferences))
                yield return dev;
        }
    }
}
