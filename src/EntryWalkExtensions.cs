/*
 * Flattens a signer list and its countersignature trees into one lazy sequence, yielding entries
 * whose Version shares a bit with the mask.
 */
using System.Collections.Generic;

internal static class EntryWalkExtensions
{

	internal static IEnumerable<ISignerInfo> WalkEntries(this ISignerInfo source,
	int versionMask, bool recursive)
	{
		foreach (var entry in source.GetCounterSignatures())
		{
			// A countersignature matches when its Version shares a bit with versionMask, so 0
			// matches nothing.
			if ((entry.Version & versionMask) > 0)
			{
				yield return entry;
				foreach (var nested in entry.WalkEntries(versionMask, recursive))
				{
					yield return nested;
				}
				continue;
			}
			// Without recursive, a non-matching countersignature hides its whole subtree, while a
			// matching one's children are always walked.
			if (recursive)
			{
				foreach (var nested in entry.WalkEntries(versionMask, recursive))
				{
					yield return nested;
				}
			}
		}
	}

	internal static IEnumerable<ISignerInfo> WalkList(this IReadOnlyList<ISignerInfo> source,
	int versionMask, bool recursive)
	{
		foreach (var entry in source)
		{
			if ((entry.Version & versionMask) > 0)
			{
				yield return entry;
			}

			// Top-level entries are always descended into, whether or not they match.
			foreach (var nested in entry.WalkEntries(versionMask, recursive))
			{
				yield return nested;
			}
		}
	}

}
