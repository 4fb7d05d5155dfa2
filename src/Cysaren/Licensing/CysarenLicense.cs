using System;
using System.Windows.Forms;
using Cysaren.Licensing.UI;

namespace Cysaren.Licensing
{
	/// <summary>
	/// The product's license: the figures of the stored key and its management.
	/// </summary>
	public interface ILicense : ILicenseSummary, ILicenseManager
	{
	}

	/// <summary>
	/// An ILicense over a LicenseManager loaded from a license definition. The figures are read
	/// from the stored key each time: 0 and null when none loads.
	/// </summary>
	internal sealed class CysarenLicense : ILicense
	{
		private readonly LicenseManager manager;

		private CysarenLicense( LicenseManager pManager )
		{
			manager = pManager;
		}

		public static ILicense Create( string pLicense )
		{
			var manager = new LicenseManager();
			manager.LoadFromXml( pLicense );
			return new CysarenLicense( manager );
		}

		public event EventHandler<ContextEventArgs> KeyChanged
		{
			add { manager.Activated += value; }
			remove { manager.Activated -= value; }
		}

		public event EventHandler<CancellableContextEventArgs> KeyChanging
		{
			add { manager.Validated += value; }
			remove { manager.Validated -= value; }
		}

		public int CustomerID
		{
			get { return StoredLicense()?.CustomerID ?? 0; }
		}

		public int InstanceCount
		{
			get { return StoredLicense()?.InstanceCount ?? 0; }
		}

		public int FeatureFlags
		{
			get { return StoredLicense()?.FeatureFlags ?? 0; }
		}

		public bool IsPortable
		{
			get { return StoredLicense()?.IsPortable ?? false; }
		}

		public string LicenseKey
		{
			get { return StoredLicense()?.LicenseKey; }
		}

		public int NumericalValue
		{
			get { return StoredLicense()?.NumericalValue ?? 0; }
		}

		public string ShortLicenseKey
		{
			get { return StoredLicense()?.ShortLicenseKey; }
		}

		public void CreatePortableLicense( string pLicensePath )
		{
			manager.DeployPortable( pLicensePath );
		}

		public int InstallLicenseKey( string pLicenseKey )
		{
			return manager.Activate( pLicenseKey );
		}

		/// <summary>
		/// True when the dialog closes with OK, null otherwise.
		/// </summary>
		public bool? OpenLicenseKeyDialog()
		{
			using ( var dialog = new LicenseKeyDialog( this ) )
			{
				return dialog.ShowDialog() == DialogResult.OK ? true : (bool?)null;
			}
		}

		public void UninstallLicenseKey()
		{
			manager.ClearStorage();
		}

		public int Validate()
		{
			return manager.TryLoad( out License _ );
		}

		private License StoredLicense()
		{
			manager.TryLoad( out License license );
			return license;
		}
	}
}
