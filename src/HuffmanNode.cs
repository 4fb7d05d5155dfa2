/// <summary>
/// Binary decoding-tree node: a 0 bit moves left, a 1 bit moves right, and leaves carry the decoded
/// symbol.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool isLeaf;

    internal ushort symbol;

    internal HuffmanNode left;

    internal HuffmanNode right;
}
