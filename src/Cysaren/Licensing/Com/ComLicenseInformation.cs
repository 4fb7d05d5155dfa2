/*
 * Exposes a license summary to COM as read-only properties. Each getter forwards to the wrapped
 * ILicenseSummary at the moment it is read, so nothing is copied or cached here. The key-changed
 * and key-changing event classes build one of these from their event context, which lets COM sinks
 * inspect the affected license.
 */
using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComLicenseInformation))]
	public class ComLicenseInformation : IComLicenseInformation
	{
		private readonly ILicenseSummary wrappedLicenseInformation;


		public int CustomerID
		{
			get { return wrappedLicenseInformation.CustomerID; }
		}

		public int InstanceCount
		{
			get { return wrappedLicenseInformation.InstanceCount; }
		}

		public int FeatureFlags
		{
			get { return wrappedLicenseInformation.FeatureFlags; }
		}

		public string LicenseKey
		{
			get { return wrappedLicenseInformation.LicenseKey; }
		}

		public int NumericalValue
		{
			get { return wrappedLicenseInformation.NumericalValue; }
		}

		public string ShortLicenseKey
		{
			get { return wrappedLicenseInformation.ShortLicenseKey; }
		}

		public bool IsPortable
		{
			get { return wrappedLicenseInformation.IsPortable; }
		}


		public ComLicenseInformation(ILicenseSummary pWrappedLicenseInformation)
		{
			wrappedLicenseInformation = pWrappedLicenseInformation;
		}
	}
}
