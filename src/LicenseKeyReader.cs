/*
 * Reorders the key's characters with a seeded permuter, Base32-decodes them, and decrypts
 * everything after a 5-byte header with a key derived from that header.
 */
using System.Linq;

internal sealed class LicenseKeyReader : ILicenseReader
{
	readonly IArrayPermuter permuter;
	readonly Base32Decoder decoder = new Base32Decoder();
	readonly Decryptor decryptor = new Decryptor();
	readonly KeyDerivationBase keyDeriver = new KeyDeriver();

	public LicenseKeyReader(int permutationSeed) : base()
	{
		permuter = new ArrayPermuter(permutationSeed);
	}

	public byte[] ReadKey(string licenseKey)
	{
		string reordered = new string(permuter.Convert<char>(licenseKey.ToCharArray()).ToArray());
		byte[] decoded = decoder.Decode(reordered);
		// Five bytes are 40 bits, exactly the first eight Base32 characters.
		byte[] header = decoded.Take(5).ToArray();
		byte[] payload = decoded.Skip(5).ToArray();
		byte[] derivedKey = keyDeriver.Derive(header);
		byte[] decrypted = decryptor.Decrypt(payload, derivedKey);
		// The header stays unencrypted and comes first in the result.
		return header.Concat(decrypted).ToArray();
	}
}
