/*
 * Carries a key-changed notification to a COM sink. The event context's summary is wrapped once,
 * at construction, and the sink reads it through LicenseInformation.
 */
using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComLicenseKeyChangedEvent))]
	public class ComLicenseKeyChangedEvent : IComLicenseKeyChangedEvent
	{
		private readonly IComLicenseInformation licenseInformation;


		public IComLicenseInformation LicenseInformation
		{
			get { return licenseInformation; }
		}


		public ComLicenseKeyChangedEvent(ContextEventArgs pKeyChangedEventArgs)
		{
			licenseInformation = new ComLicenseInformation(pKeyChangedEventArgs.GetContext());
		}
	}
}
