/// <summary>
/// Groups two CacheNode references, First and Second, with no behaviour attached.
/// </summary>
internal sealed class NodePair
{
    internal CacheNode First;
    internal CacheNode Second;
    public NodePair()
    {
    }
}
