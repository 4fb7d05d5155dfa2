using System.Net;
using System.Net.Sockets;

namespace Cysaren.Licensing.NetworkCheck
{
  internal sealed class UdpSocketFactory
  {
    public static int GetCoordinationPort()
    {
      return 52135;
    }

    public static UdpClient CreateBroadcastClient()
    {
      var udpClient = new UdpClient();

      // ReuseAddress is set before Bind so several instances on one machine can bind port 52135.
      udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      udpClient.ExclusiveAddressUse = false;
      udpClient.EnableBroadcast = true;
      // This literal must match GetCoordinationPort.
      udpClient.Client.Bind((EndPoint) new IPEndPoint(IPAddress.Any, 52135));

      return udpClient;
    }

    /// <summary>
    /// Left unbound and without broadcast enabled.
    /// </summary>
    public static UdpClient CreateSharedClient()
    {
      var udpClient = new UdpClient();

      udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      udpClient.ExclusiveAddressUse = false;
      return udpClient;
    }
  }
}
