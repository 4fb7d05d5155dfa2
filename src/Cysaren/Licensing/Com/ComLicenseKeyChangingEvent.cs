/*
 * Carries a key-changing notification to a COM sink. License details are wrapped once, at
 * construction. IsCanceled reads and writes the wrapped event arguments directly, so a cancel set
 * by the sink reaches whoever raised the event.
 */
using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComLicenseKeyChangingEvent))]
	public class ComLicenseKeyChangingEvent : IComLicenseKeyChangingEvent
	{
		private readonly CancellableContextEventArgs eventArgs;
		private readonly IComLicenseInformation licenseInformation;


		public IComLicenseInformation LicenseInformation
		{
			get { return licenseInformation; }
		}

		public bool IsCanceled
		{
			get { return eventArgs.IsCancelled(); }
			set { eventArgs.SetCancelled(value); }
		}


		public ComLicenseKeyChangingEvent(CancellableContextEventArgs pKeyChangingEventArgs)
		{
			eventArgs = pKeyChangingEventArgs;
			licenseInformation = new ComLicenseInformation(pKeyChangingEventArgs.GetContext());
		}
	}
}
