using System.Linq;
using System.Threading.Tasks;

namespace Cysaren.Licensing.NetworkCheck
{
  /// <summary>
  /// Used when coordination is skipped: no other instances, no violation.
  /// </summary>
  internal sealed class NullInstanceTracker : ILicenseInfoProvider
  {
    public Task<FilterSettings> GetLicenseInfoAsync()
    {
      return Task.FromResult(new FilterSettings(false, Enumerable.Empty<string>()));
    }
  }
}
