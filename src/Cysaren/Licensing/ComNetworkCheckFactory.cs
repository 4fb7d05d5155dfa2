/*
 * Gives COM callers network-check clients, servers and the check-failed dialog by delegating to
 * NetworkCheckFactory. COM wrapper types are added around results going out and removed from
 * arguments coming in.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Cysaren.Licensing.Com;

namespace Cysaren.Licensing
{
  [ComDefaultInterface(typeof(IComNetworkCheckFactory))]
  public class ComNetworkCheckFactory : IComNetworkCheckFactory
  {
    public IComNetworkCheckClient CreateClient()
    {
      return new ComNetworkCheckClient(NetworkCheckFactory.CreateClient());
    }

    public NetworkCheckServer CreateServer()
    {
      return NetworkCheckFactory.CreateServer();
    }

    public DialogResult OpenCheckFailedDialog(IComNetworkCheckResult pNetworkCheckResult, int pArticleNumber)
    {
      // Visual styles must be enabled before the dialog's form is created, or its controls are
      // drawn unthemed.
      Application.EnableVisualStyles();
      // The argument must be a ComNetworkCheckResult so Unwrap can pass the inner result on.
      return NetworkCheckFactory.OpenCheckFailedDialog((pNetworkCheckResult as ComNetworkCheckResult).Unwrap(), pArticleNumber);
    }
  }
}
