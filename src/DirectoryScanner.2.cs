/*
 * Holds one path and either runs a native trust query on it or wraps each signer entry read from
 * it.
 */
using System.Collections.Generic;

internal sealed class DirectoryScanner
{
	private readonly string _filePath;
	public DirectoryScanner(string filePath)
	{
		_filePath = filePath;
	}
	public int Query(int mode = 1)
	{
		return NativeInterop.RunNativeQuery(_filePath, mode);
	}
	public IEnumerable<SearchResult> EnumerateEntries()
	{
		// Mask 3 keeps entries whose Version has bit 0 or 1 set, and recursion also passes through
		// non-matching countersignatures.
		foreach (var entry in SignatureLoader.ReadFileSignatures(_filePath).WalkList(3, true))
		{
			yield return new SearchResult(entry);
		}
	}
}
