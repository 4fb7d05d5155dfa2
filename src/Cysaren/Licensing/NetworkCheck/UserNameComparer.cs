/*
 * Orders identities by user name alone, using an ordinal, case-sensitive comparison. "Bob" sorts
 * before "alice", and the same user on two machines compares as 0.
 */
using System.Collections.Generic;

namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed class UserNameComparer : System.Collections.Generic.IComparer<MachineIdentity>
  {
    public int Compare(MachineIdentity x, MachineIdentity y)
    {
      return string.Compare(x.GetUserName(), y.GetUserName(), System.StringComparison.Ordinal);
    }
  }
}
