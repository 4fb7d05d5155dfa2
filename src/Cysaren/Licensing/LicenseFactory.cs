/*
 * Creates a license for the default product named in the resources.
 */
using System.IO;

namespace Cysaren.Licensing
{
    public static class LicenseFactory
    {
        public static LicenseInfo CreateLicense()
        {
            return CysarenLicense.Create(Resources.Resources.DefaultProduct);
        }
    }
}
