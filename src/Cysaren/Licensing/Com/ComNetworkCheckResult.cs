/*
 * Presents a FilterSettings outcome to COM. Hosts joins its names with semicolons,
 * IsLicenseViolated reports IsExclude, and Unwrap returns the wrapped object unchanged.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	[ComDefaultInterface(typeof(IComNetworkCheckResult))]
	public class ComNetworkCheckResult : IComNetworkCheckResult
	{
		private readonly FilterSettings networkCheckResult;


		public string Hosts
		{
			get => string.Join(";", networkCheckResult.GetNames());
		}

		public bool IsLicenseViolated
		{
			get => networkCheckResult.IsExclude();
		}


		public ComNetworkCheckResult(FilterSettings pNetworkCheckResult)
		{
			networkCheckResult = pNetworkCheckResult;
		}


		public FilterSettings Unwrap()
		{
			return networkCheckResult;
		}
	}
}
