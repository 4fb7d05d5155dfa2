/*
 * Reorders the characters with a seeded mapper and Base32-decodes them. The first five bytes stay
 * in the clear, and the rest is decrypted with a key derived from those five bytes.
 */
using System.Linq;

internal sealed class LicenseKeyParser : ILicenseKeyParser
{
    private readonly ICharacterMapper _mapper;
    private readonly Base32Decoder _decoder = new Base32Decoder();
    private readonly LicenseCipher _cipher = new LicenseCipher();
    private readonly KeyHasherBase _hasher = new KeyHasher();

    public LicenseKeyParser(int seed)
    {
        _mapper = new SeededShuffler(seed);
    }

    public byte[] ParseKey(string cipherTextBase32)
    {
        var unshuffled = new string(
            _mapper.ShuffleList<char>(cipherTextBase32.ToCharArray())
                .ToArray());

        var decoded = _decoder.DecodeKey(unshuffled);

        var keyPart = decoded.Take(5).ToArray(); // 40 bits
        var key = _hasher.Derive(keyPart);
        var cipherTextPart = decoded.Skip(5).ToArray();

        var plainText =
            _cipher.Decrypt(cipherTextPart, key);

        // The result keeps those five clear bytes in front of the plaintext.
        return keyPart.Concat(plainText).ToArray();
    }
}
