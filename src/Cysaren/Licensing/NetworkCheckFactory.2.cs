/*
 * Builds the instance tracker, coordinator and check-failed dialog, each from a fresh license
 * created via LicenseFactory.CreateLicense.
 */
using Cysaren.Licensing.UI;
using System.Windows.Forms;

namespace Cysaren.Licensing
{
	public static class NetworkCheckFactory
	{
		public static ILicenseInfoProvider CreateClient()
		{
			return NetworkCheck.InstanceCoordinationFactory.CreateInstanceTracker( LicenseFactory.CreateLicense() );
		}

		public static INetworkCheckServer CreateServer()
		{
			return NetworkCheck.InstanceCoordinationFactory.CreateCoordinator( LicenseFactory.CreateLicense() );
		}

		public static DialogResult OpenCheckFailedDialog( FilterSettings pNetworkCheckResult , int pArticleNumber )
		{
			// The dialog is disposed after its modal result has been captured.
			using ( var dialog = new NetworkCheckDialog( LicenseFactory.CreateLicense() , pNetworkCheckResult , pArticleNumber ) )
			{
				return dialog.ShowDialog();
			}
		}
	}
}
