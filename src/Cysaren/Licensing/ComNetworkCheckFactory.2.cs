/*
 * Gives COM callers access to network checks through NetworkCheckFactory: clients are wrapped for
 * COM, servers are returned unchanged, and the failure dialog receives the unwrapped check result.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Cysaren.Licensing
{
    [ComDefaultInterface(typeof(IComNetworkCheckFactory))]
    public class ComNetworkCheckFactory : IComNetworkCheckFactory
    {
        #region Methods

        public Com.IComNetworkCheckClient CreateClient()
        {
            return new Com.ComNetworkCheckClient(NetworkCheckFactory.CreateClient());
        }

        public INetworkCheckServer CreateServer()
        {
            return NetworkCheckFactory.CreateServer();
        }

        public DialogResult OpenCheckFailedDialog(Com.IComNetworkCheckResult pNetworkCheckResult, int pArticleNumber)
        {
            // Visual styles are switched on before the dialog is created so that it is drawn with
            // the themed Windows Forms controls.
            Application.EnableVisualStyles();

            // The result must be a Com.ComNetworkCheckResult, because it is cast to that type and
            // unwrapped before it is handed on.
            return NetworkCheckFactory.OpenCheckFailedDialog((pNetworkCheckResult as Com.ComNetworkCheckResult).Unwrap(), pArticleNumber);
        }

        #endregion // Methods
    }
}
