using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed partial class InstanceCoordinator
  {
    /// <summary>
    /// Answers each request of another identity of the same key with this identity, sent back to
    /// the asker, and notes the asker. Cancelling closes the socket, which ends the loop.
    /// </summary>
    private async Task RunReceiveLoopAsync(CancellationToken pCancellationToken)
    {
      using (UdpClient udpClient = UdpSocketFactory.CreateBroadcastClient())
      using (pCancellationToken.Register(udpClient.Close))
      {
        while (true)
        {
          try
          {
            UdpReceiveResult request = await udpClient.ReceiveAsync().ConfigureAwait(false);
            if (!this.crypto.TryDecode(request.Buffer, out MachineIdentity other) || other.Equals(this.identity))
              continue;

            this.knownInstances.Add(other);
            byte[] answer = this.crypto.Encode(this.identity);
            await udpClient.SendAsync(answer, answer.Length, request.RemoteEndPoint).ConfigureAwait(false);
          }
          catch (System.Exception) when (pCancellationToken.IsCancellationRequested)
          {
            return;
          }
        }
      }
    }
  }
}
