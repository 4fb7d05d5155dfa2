/// <summary>
/// Returns KeyDerivation.xc applied to the input, passed twice, with fixed numeric settings.
/// </summary>
internal sealed class KeyHasher : KeyHasherBase
{
    public byte[] Derive(byte[] input)
    {
        return KeyDerivation.xc(input, input, 1024, 1, 1, 40);
    }
}
