using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The blacklist: Accepts is true for a key that is one of the entries. Null entries give an
/// empty list.
/// </summary>
internal sealed class StringKeyValidator : KeyValidator
{
    private readonly HashSet<string> entries;

    public StringKeyValidator(IEnumerable<string> entries)
    {
        this.entries = new HashSet<string>(entries ?? Enumerable.Empty<string>());
    }

    public bool Accepts(string key)
    {
        return this.entries.Contains(key);
    }
}
