/*
 * Wraps one path for two uses: a native query that returns an integer, and a lazy scan that turns
 * matching signature entries into fm objects.
 */
using System.Collections.Generic;

internal sealed class DirectoryScanner
{
    private readonly string path;

    public DirectoryScanner(string path)
    {
        this.path = path;
    }

    public int Query(int devFlag = 1)
    {
        return NativeQuery.ExecuteNativeQuery(path, devFlag);
    }

    public IEnumerable<fm> Scan()
    {
        // Only entries whose bps shares a bit with 3 are yielded, and the flag lets non-matching
        // entries still have their children searched.
        foreach (var dev in SignatureReader.GetFileSignatures(path).FlattenList(3, true))
        {
            yield return new fm(dev);
        }
    }
}
