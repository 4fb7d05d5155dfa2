using System;
using System.Runtime.InteropServices;
using System.Threading;
using Application = System.Windows.Forms.Application;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComLicense))]
	public class ComLicense : IComLicense, IComLicenseInformation, IComLicenseManagement
	{
		private readonly ILicense wrappedLicense;
		private readonly SynchronizationContext context;
		private IComLicenseEvents events;


		public string ShortLicenseKey
		{
			get { return wrappedLicense.ShortLicenseKey; }
		}

		public int CustomerID
		{
			get { return wrappedLicense.CustomerID; }
		}

		public int InstanceCount
		{
			get { return wrappedLicense.InstanceCount; }
		}

		public int FeatureFlags
		{
			get { return wrappedLicense.FeatureFlags; }
		}

		public string LicenseKey
		{
			get { return wrappedLicense.LicenseKey; }
		}

		public int NumericalValue
		{
			get { return wrappedLicense.NumericalValue; }
		}

		public IComLicenseEvents Events
		{
			get { return events; }
			set { events = value; }
		}

		public void CreatePortableLicense(string pLicensePath)
		{
			wrappedLicense.CreatePortableLicense(pLicensePath);
		}

		public void InstallLicenseKey(string pLicenseKey)
		{
			wrappedLicense.InstallLicenseKey(pLicenseKey);
		}

		public bool OpenLicenseKeyDialog()
		{
			// Visual styles must be enabled before the dialog creates its first window.
			Application.EnableVisualStyles();

			// A null dialog result reaches COM clients as false.
			return wrappedLicense.OpenLicenseKeyDialog().GetValueOrDefault();
		}

		public void UninstallLicenseKey()
		{
			wrappedLicense.UninstallLicenseKey();
		}

		public bool IsPortable
		{
			get { return wrappedLicense.IsPortable; }
		}

		public int Validate()
		{
			return wrappedLicense.Validate();
		}


		private void OnKeyChanged(object sender, ContextEventArgs eventArgs)
		{
			// Send runs the COM sink on the thread that created this object and blocks until the
			// sink returns.
			context.Send(_ => RaiseKeyChanged(), null);

			void RaiseKeyChanged()
			{
				// Read once so both the null check and the call use the same sink; with no sink
				// attached, nothing is reported.
				IComLicenseEvents events = Events;

				if (events == null)
				{
					return;
				}

				events.KeyChanged(new ComLicenseKeyChangedEvent(eventArgs));
			}
		}

		private void OnKeyChanging(object sender, CancellableContextEventArgs eventArgs)
		{
			// Send is synchronous, so any cancel the COM sink sets is already on eventArgs when
			// this handler returns.
			context.Send(_ => RaiseKeyChanging(), null);

			void RaiseKeyChanging()
			{
				IComLicenseEvents events = Events;

				if (events == null)
				{
					return;
				}

				events.KeyChanging(new ComLicenseKeyChangingEvent(eventArgs));
			}
		}

		public ComLicense(ILicense pWrappedLicense)
		{
			wrappedLicense = pWrappedLicense;

			wrappedLicense.KeyChanged += OnKeyChanged;

			// If a key event fires on another thread, this captured thread must be pumping
			// messages, or Send waits. Mono's WPF Dispatcher cannot invoke, so the thread's
			// synchronization context is used; a thread without one runs the sink directly.
			context = SynchronizationContext.Current ?? new SynchronizationContext();

			wrappedLicense.KeyChanging += OnKeyChanging;
		}
	}
}
