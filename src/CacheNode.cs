/// <summary>
/// Holds a dirty flag, a version number and links to neighbouring nodes.
/// </summary>
internal sealed class CacheNode
{
    internal bool IsDirty;
    internal ushort Version;
    internal CacheNode Next;
    internal CacheNode Previous;
    public CacheNode()
    {
    }
}
