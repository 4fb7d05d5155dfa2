/// <summary>
/// Decrypts the whole data with StreamCipher keyed by the key, writing a new array of equal length.
/// </summary>
internal sealed class LicenseCipher
{
    public byte[] Decrypt(byte[] data, byte[] key)
    {
        var engine = new StreamCipher();

        var parameters = new CipherConfig(new KeyMaterial(key, 0, 32), key, 32, 8);

        engine.ye(false, parameters);
        var result = new byte[data.Length];
        engine.yh(data, 0, data.Length, result, 0);

        return result;
    }
}
