using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Cysaren.Licensing.NetworkCheck
{
  /// <summary>
  /// Encrypts an identity's "machine|user" text with AES under the identity's 32 key bytes, the
  /// random IV in front, so only instances of the same key can read it.
  /// </summary>
  internal sealed class AesHeaderCodec : IHeaderCodec
  {
    const int IvLength = 16;
    static readonly Encoding PayloadEncoding = new UTF8Encoding(false, true);
    readonly byte[] key;

    public AesHeaderCodec(IEnumerable<byte> pKey)
    {
      this.key = pKey.ToArray();
    }

    public byte[] Encode(MachineIdentity pIdentity)
    {
      using (Aes aes = Aes.Create())
      {
        aes.Key = this.key;
        aes.GenerateIV();
        byte[] payload = PayloadEncoding.GetBytes(pIdentity.ToString());
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
          return aes.IV.Concat(encryptor.TransformFinalBlock(payload, 0, payload.Length)).ToArray();
      }
    }

    /// <summary>
    /// False for anything that does not decrypt under this key and parse as "machine|user".
    /// </summary>
    public bool TryDecode(byte[] pData, out MachineIdentity pIdentity)
    {
      pIdentity = null;
      try
      {
        using (Aes aes = Aes.Create())
        {
          aes.Key = this.key;
          aes.IV = pData.Take(IvLength).ToArray();
          using (ICryptoTransform decryptor = aes.CreateDecryptor())
          {
            byte[] payload = decryptor.TransformFinalBlock(pData, IvLength, pData.Length - IvLength);
            pIdentity = new MachineIdentity(this.key, PayloadEncoding.GetString(payload));
          }
        }
        return true;
      }
      catch (CryptographicException)
      {
        return false;
      }
      catch (System.ArgumentException)
      {
        // Also the text that is no UTF-8 and the payload without exactly one pipe.
        return false;
      }
    }
  }
}
