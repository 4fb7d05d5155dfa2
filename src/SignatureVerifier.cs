/*
 * Checks an RSA PKCS#1 signature over the SHA-256 hash of data, importing the CSP-blob public key
 * from construction into a new provider on each call.
 */
using System.Linq;
using System.Security.Cryptography;

internal sealed class SignatureVerifier : IHashComparer
{
    private readonly byte[] publicKeyBlob;

    public SignatureVerifier(System.Collections.Generic.IEnumerable<byte> keyBlob)
    {
        // Copies the key bytes, so later changes to the source sequence have no effect.
        publicKeyBlob = keyBlob.ToArray();
    }

    public bool Verify(byte[] data, byte[] signature)
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                rsa.ImportCspBlob(publicKeyBlob);
                var deformatter = new RSAPKCS1SignatureDeformatter(rsa);
                byte[] hash = sha256.ComputeHash(data);
                deformatter.SetHashAlgorithm("SHA256");
                // The signature is checked against the computed hash, not the raw data.
                return deformatter.VerifySignature(hash, signature);
            }
        }
    }
}
