/*
 * Creates UDP clients for the fixed coordination port. The broadcast client binds to every local
 * interface on that port with address reuse. The shared client only enables reuse and stays
 * unbound until it is first used.
 */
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

      // ReuseAddress is set before Bind so several instances on one machine can bind the
      // coordination port.
      udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      // Like ReuseAddress, this must be set before Bind to take effect.
      udpClient.ExclusiveAddressUse = false;
      udpClient.EnableBroadcast = true;
      udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, GetCoordinationPort()));

      return udpClient;
    }

    public static UdpClient CreateSharedClient()
    {
      var udpClient = new UdpClient();

      udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      udpClient.ExclusiveAddressUse = false;
      return udpClient;
    }
  }
}
