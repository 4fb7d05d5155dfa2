/*
 * No-op coordinator returned when coordination is skipped, so callers can invoke Start, Stop and
 * Dispose unconditionally.
 */
namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed class NullInstanceCoordinator : INetworkCheckServer, System.IDisposable
  {
    public void Dispose()
    {
    }

    public void Start()
    {
    }

    public void Stop()
    {
    }
  }
}
