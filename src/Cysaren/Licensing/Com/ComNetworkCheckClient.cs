/*
 * Gives COM a synchronous network check. Check blocks on the provider's asynchronous license
 * lookup through Result, then wraps the outcome for COM.
 */
using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComNetworkCheckClient))]
	public class ComNetworkCheckClient : IComNetworkCheckClient
	{
		private readonly ILicenseInfoProvider wrappedClient;


		public IComNetworkCheckResult Check()
		{
			return new ComNetworkCheckResult(wrappedClient.GetLicenseInfoAsync().Result);
		}


		public ComNetworkCheckClient(ILicenseInfoProvider pWrappedClient)
		{
			wrappedClient = pWrappedClient;
		}
	}
}
