/*
 * Builds the objects for network instance checks. Each one gets a fresh license for the default
 * product: a client that tracks instances, a server that coordinates them, or a modal dialog for a
 * failed check, which is disposed once it closes.
 */
using System.Windows.Forms;
using Cysaren.Licensing.UI;

namespace Cysaren.Licensing
{
    public static class NetworkCheckFactory
    {
        public static NetworkCheckClient CreateClient()
        {
            return InstanceCoordinationFactory.CreateInstanceTracker(LicenseFactory.CreateLicense());
        }

        public static NetworkCheckServer CreateServer()
        {
            return InstanceCoordinationFactory.CreateCoordinator(LicenseFactory.CreateLicense());
        }

        public static DialogResult OpenCheckFailedDialog(NameFilter pNetworkCheckResult, int pArticleNumber)
        {
            using (NetworkCheckDialog dialog = new NetworkCheckDialog(LicenseFactory.CreateLicense(), pNetworkCheckResult, pArticleNumber))
            {
                return dialog.ShowDialog();
            }
        }
    }
}
