/*
 * Exposes license creation to COM callers by wrapping each license from LicenseFactory in a
 * Com.ComLicense object.
 */
using System.Runtime.InteropServices;

namespace Cysaren.Licensing
{
    [ComDefaultInterface(typeof(IComLicenseFactory))]
    public class ComLicenseFactory : IComLicenseFactory
    {
        #region Methods

        public Com.IComLicense CreateLicense()
        {
            return new Com.ComLicense(LicenseFactory.CreateLicense());
        }

        #endregion // Methods
    }
}
