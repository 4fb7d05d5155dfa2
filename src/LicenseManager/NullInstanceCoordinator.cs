namespace LicenseManager
{
  /// <summary>
  /// Used when coordination is skipped: Start, Stop and Dispose do nothing.
  /// </summary>
  internal sealed class NullInstanceCoordinator : NetworkCheckServer, System.IDisposable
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
