/// <summary>
/// Pairs the tree used to decode literal/length symbols with the tree used to decode distances.
/// </summary>
internal sealed class HuffmanCodes
{
    internal HuffmanNode lengthCodes;

    internal HuffmanNode distanceCodes;
}
