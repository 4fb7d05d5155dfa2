/*
 * Decrypts with Salsa20, taking the key from bytes 0–31 and the nonce from bytes 32–39 of one
 * array, so the key array needs at least 40 bytes.
 */
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

internal sealed class Decryptor
{
	public byte[] Decrypt(byte[] data, byte[] key)
	{
		Salsa20Engine engine = new Salsa20Engine();
		byte[] keyMaterial = key;
		int keyLength = 32;
		int ivLength = 8;
		int keyOffset = 0;
		KeyParameter keyParameters = new KeyParameter(keyMaterial, keyOffset, keyLength);
		ParametersWithIV parameters = new ParametersWithIV(keyParameters, keyMaterial, keyLength, ivLength);
		engine.Init(false, parameters);
		byte[] output = new byte[data.Length];
		engine.ProcessBytes(data, 0, data.Length, output, 0);
		return output;
	}
}
