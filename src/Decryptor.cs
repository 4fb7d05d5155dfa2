internal sealed class Decryptor
{
	public byte[] Decrypt(byte[] data, byte[] key)
	{
		BlockCipherEngine engine = new BlockCipherEngine();
		byte[] keyMaterial = key;
		int keyLength = 32;
		int ivLength = 8;
		int keyOffset = 0;
		KeyParameters keyParameters = new KeyParameters(keyMaterial, keyOffset, keyLength);
		// Bytes 0..31 of the derived key are the cipher key and bytes 32..39 the IV, so the key
		// needs at least 40 bytes.
		KeyWithIvParameters parameters = new KeyWithIvParameters(keyParameters, keyMaterial, keyLength, ivLength);
		// false selects decryption.
		engine.yd(false, parameters);
		byte[] output = new byte[data.Length];
		engine.yg(data, 0, data.Length, output, 0);
		return output;
	}
}
