/*
 * Sends this identity once, encrypted, to the broadcast address, then collects answers until a
 * single one-second timer runs out. Each answer is decoded with the codec under this identity's
 * key. Answers that fail to decode, or that decode to this identity itself, are dropped, and the
 * set keeps each other identity once however often it answers.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cysaren.Licensing.NetworkCheck
{
  /// <summary>
  /// Finds the other instances of a key: broadcasts this identity to the coordination port at the
  /// address of the setting NetworkCheckBroadcastAddress (default 255.255.255.255) and collects
  /// the servers' answers for a short wait. The license is violated when the others reach the
  /// instance count.
  /// </summary>
  internal sealed class InstanceTracker : ILicenseInfoProvider
  {
    const string BroadcastAddressSetting = "NetworkCheckBroadcastAddress";
    static readonly System.TimeSpan AnswerWait = System.TimeSpan.FromSeconds(1);
    readonly MachineIdentity identity;
    readonly int instanceCount;
    readonly IHeaderCodec crypto;

    public InstanceTracker(MachineIdentity pIdentity, int pInstanceCount)
    {
      this.identity = pIdentity;
      this.instanceCount = pInstanceCount;
      // The codec uses this identity's key, so answers from instances of another key fail to
      // decode.
      this.crypto = new AesHeaderCodec(pIdentity.GetKeyBytes());
    }

    public async Task<FilterSettings> GetLicenseInfoAsync()
    {
      var others = new HashSet<MachineIdentity>();
      using (UdpClient udpClient = UdpSocketFactory.CreateSharedClient())
      {
        udpClient.EnableBroadcast = true;
        byte[] request = this.crypto.Encode(this.identity);
        var target = new IPEndPoint(GetBroadcastAddress(), UdpSocketFactory.GetCoordinationPort());
        await udpClient.SendAsync(request, request.Length, target).ConfigureAwait(false);

        // The timer starts once after sending and is shared by every receive, so the total wait
        // stays one second however many answers arrive.
        Task wait = Task.Delay(AnswerWait);
        while (true)
        {
          Task<UdpReceiveResult> answer = udpClient.ReceiveAsync();
          if (await Task.WhenAny(answer, wait).ConfigureAwait(false) == wait)
            break;

          if (this.crypto.TryDecode(answer.Result.Buffer, out MachineIdentity other) && !other.Equals(this.identity))
            others.Add(other);
        }
      }

      IEnumerable<string> names = others.OrderBy(other => other, new UserNameComparer()).Select(other => other.ToString()).ToList();
      // With an instance count of 3, two others give no violation and three do.
      return new FilterSettings(others.Count >= this.instanceCount, names);
    }

    static IPAddress GetBroadcastAddress()
    {
      string address = ConfigurationManager.AppSettings[BroadcastAddressSetting];
      // A missing or empty setting means the limited broadcast; other text must parse as an IP
      // address or Parse throws.
      return string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address);
    }
  }
}
