/*
 * Runs the active coordinator: it keeps the set of instances it knows, an AES header codec keyed
 * from its own identity's key bytes, and a cancellation source shared with the receive task. Start
 * launches the receive loop with that token; Stop and Dispose both cancel it and block until the
 * task ends.
 */
namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed partial class InstanceCoordinator : INetworkCheckServer, System.IDisposable
  {
    /// <summary>
    /// Identities are compared by key bytes, machine and user name, so a repeated identity is
    /// stored once.
    /// </summary>
    readonly System.Collections.Generic.ISet<MachineIdentity> knownInstances = new System.Collections.Generic.HashSet<MachineIdentity>();
    readonly IHeaderCodec crypto;
    readonly MachineIdentity identity;
    readonly System.Threading.CancellationTokenSource cancellation = new System.Threading.CancellationTokenSource();
    private System.Threading.Tasks.Task receiveTask;
    private bool disposed;

    public InstanceCoordinator(MachineIdentity pIdentity)
    {
      // Only identities built from the same license hash share this codec key.
      this.crypto = new AesHeaderCodec(pIdentity.GetKeyBytes());
      this.identity = pIdentity;
    }

    public void Start()
    {
      this.receiveTask = this.RunReceiveLoopAsync(this.cancellation.Token);
    }

    public void Stop()
    {
      this.Dispose();
    }

    public bool IsDisposed()
    {
      return this.disposed;
    }

    private void SetDisposed(bool pDisposed)
    {
      this.disposed = pDisposed;
    }

    public void Dispose()
    {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposed flag makes repeated calls return at once. Task.Wait blocks the caller until the
    /// receive loop finishes, and throws an AggregateException if the task faulted or was
    /// cancelled.
    /// </summary>
    protected void Dispose(bool pDisposing)
    {
      if (this.IsDisposed())
        return;
      if (pDisposing)
      {
        this.cancellation.Cancel();
        this.cancellation.Dispose();
        this.receiveTask.Wait();
        this.receiveTask.Dispose();
      }
      this.SetDisposed(true);
    }
  }
}
