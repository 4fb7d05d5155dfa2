/*
 * Identifies one running instance by key bytes plus machine and user name. ToString produces
 * "machine|user", which the two-argument constructor parses back, so a received payload can be
 * rebuilt with a known key. Equality and hashing cover all three parts.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed class MachineIdentity : System.IEquatable<MachineIdentity>
  {
    readonly IEnumerable<byte> keyBytes;
    readonly string machineName;
    readonly string userName;

    public IEnumerable<byte> GetKeyBytes()
    {
      return keyBytes;
    }

    public string GetMachineName()
    {
      return machineName;
    }

    public string GetUserName()
    {
      return userName;
    }

    public MachineIdentity()
    {
      // 32 bytes is the length of the SHA-256 digest the factory supplies.
      keyBytes = new byte[32];
      machineName = System.Environment.MachineName;
      userName = System.Environment.UserName;
    }

    public MachineIdentity(byte[] pKeyBytes)
    {
      // The array is stored, not copied, so later changes to the caller's array show through.
      keyBytes = pKeyBytes;
      machineName = System.Environment.MachineName;
      userName = System.Environment.UserName;
    }

    public MachineIdentity(byte[] pKeyBytes, string pPayLoad)
    {
      keyBytes = pKeyBytes;

      // "PC1|alice" yields machine PC1 and user alice; "a|b|c" or a payload without a pipe throws.
      // A name containing a pipe cannot round-trip through ToString.
      var parts = pPayLoad.Split('|');

      if (parts.Length == 2)
      {
        machineName = parts[0];
        userName = parts[1];
        return;
      }

      throw new System.ArgumentException("Payload does not contain machine and user name divided by a pipe symbol.", nameof(pPayLoad));
    }

    public override string ToString()
    {
      return this.GetMachineName() + "|" + this.GetUserName();
    }

    public override bool Equals(object pObj)
    {
      return this.Equals(pObj as MachineIdentity);
    }

    public bool Equals(MachineIdentity pOther)
    {
      if (pOther == null)
        return false;
      return this.GetKeyBytes().SequenceEqual(pOther.GetKeyBytes()) && this.GetMachineName() == pOther.GetMachineName() && this.GetUserName() == pOther.GetUserName();
    }

    public override int GetHashCode()
    {
      var keyHash = 17;
      foreach (var keyByte in this.GetKeyBytes())
        keyHash = keyHash * 31 + keyByte;
      // String hash codes may differ between processes on .NET Core, so this value is only
      // meaningful within one process.
      return ((keyHash * 397) ^ this.GetMachineName().GetHashCode()) * 397 ^ this.GetUserName().GetHashCode();
    }
  }
}
