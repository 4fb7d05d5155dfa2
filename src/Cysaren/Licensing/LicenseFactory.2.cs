/*
 * Builds a license from the embedded resource license data.
 */
using Cysaren.Licensing.Resources;

namespace Cysaren.Licensing
{
	public static class LicenseFactory
	{
		public static ILicense CreateLicense()
		{
			return CysarenLicense.Create( Resources.Resources.GetLicense() );
		}
	}
}
