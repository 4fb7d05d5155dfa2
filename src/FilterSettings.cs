using System.Collections.Generic;

public sealed class FilterSettings
{
    private readonly IEnumerable<string> names;

    private readonly bool isExclude;

    public IEnumerable<string> GetNames()
    {
        return this.names;
    }

    public bool IsExclude()
    {
        return this.isExclude;
    }

    public FilterSettings(bool isExclude, IEnumerable<string> names)
    {
        this.isExclude = isExclude;
        this.names = names;
    }
}
