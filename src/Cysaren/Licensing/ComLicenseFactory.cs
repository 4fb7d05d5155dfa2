/*
 * Exposes license creation to COM callers by wrapping LicenseFactory.CreateLicense in a
 * ComLicense.
 */
using System.Runtime.InteropServices;
using Cysaren.Licensing.Com;

namespace Cysaren.Licensing
{
  [ComDefaultInterface(typeof(IComLicenseFactory))]
  public class ComLicenseFactory : IComLicenseFactory
  {
    public IComLicense CreateLicense()
    {
      return new ComLicense(LicenseFactory.CreateLicense());
    }
  }
}
