/*
 * Runs scrypt with the seed as both password and salt (N=1024, r=1, p=1), producing the 40 bytes
 * Decryptor splits into key and nonce.
 */
using Org.BouncyCastle.Crypto.Generators;

internal sealed class KeyDeriver : KeyDerivationBase
{
	public byte[] Derive(byte[] seed)
	{
		byte[] material = seed;
		int cost = 1024;
		byte blockSize = 1;
		byte parallelization = 1;
		byte keyLength = 40;
		return SCrypt.Generate(material, material, cost, blockSize, parallelization, keyLength);
	}
}
