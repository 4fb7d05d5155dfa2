using System.Collections.Generic;

internal static class EntryWalkExtensions
{

	internal static IEnumerable<ISignerInfo> WalkEntries(this ISignerInfo source,
	int depth, bool recursive)
	{
		foreach (var entry in source.GetCounterSignatures())
		{
			// depth is a bit mask. A countersignature matches when its Version shares a bit with
			// it, so 0 matches nothing.
			if ((entry.Version & depth) > 0)
			{
				yield return entry;
				foreach (var nested in entry.WalkEntries(depth, recursive))
				{
					yield return nested;
				}
				continue;
			}
			// A non-matching entry is descended into only when recursive is set.
			if (recursive)
			{
				foreach (var nested in entry.WalkEntries(depth, recursive))
				{
					yield return nested;
				}
			}
		}
	}

	internal static IEnumerable<ISignerInfo> WalkList(this IReadOnlyList<ISignerInfo> source,
	int depth, bool recursive)
	{
		foreach (var entry in source)
		{
			if ((entry.Version & depth) > 0)
			{
				yield return entry;
			}

			// Top-level signers are always searched for countersignatures, whether or not they
			// matched.
			foreach (var nested in entry.WalkEntries(depth, recursive))
			{
				yield return nested;
			}
		}
	}

}
