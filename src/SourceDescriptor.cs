/// <summary>
/// Holds name, publisher and location strings, but exposes only name, through GetName.
/// </summary>
internal sealed class SourceDescriptor
{
    private readonly string name;

    private readonly string publisher;

    private readonly string location;

    public string GetName()
    {
        return name;
    }
}
