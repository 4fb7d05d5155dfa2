/*
 * Models an IP address paired with a same-family mask and derives the network address (address AND
 * mask) and broadcast address (address OR inverted mask) from them. Instances come from the
 * constructors or from TryParse, which accepts "address", "address/prefix" or "address/mask".
 * Equality and hashing use both address and mask.
 */
using System;
using System.Net;
using System.Net.Sockets;

internal sealed class IpSubnet : IAddress, IEquatable<IpSubnet>
{
/// <summary>
/// Holds the hash after the first GetHashCode call so later calls return it without recomputing.
/// </summary>
private int? cachedHashCode;

public
IpSubnet(IPAddress address)
{
// A single address gets an all-ones mask of its family, so its network and broadcast addresses
// both equal it; any family other than IPv4 or IPv6 throws.
var family = address.AddressFamily;
switch (family)
{
case AddressFamily.InterNetwork:
{
SetMask(IPv4AllOnes);
break;
}
case AddressFamily.InterNetworkV6:
{
SetMask(IPv6AllOnes);
break;
}
default:
{
throw new ArgumentOutOfRangeException();
}
}
SetAddress(address);
}

public
IpSubnet(IPAddress address,
   IPAddress mask)
{
if (address.AddressFamily != mask.AddressFamily)
{
throw new ArgumentException("Addresses of different family can not be used.");
}
SetAddress(address);
SetMask(mask);
}

public
IPAddress GetAddress()
{
return address;
}

public
void SetAddress(IPAddress value)
{
address = value;
}

public
IPAddress GetBroadcastAddress()
{
if (GetMask().Equals(IPv4AllOnes) || GetMask().Equals(IPv6AllOnes))
{
return GetAddress();
}
var bytes = GetAddress().GetAddressBytes();
var maskBytes = GetMask().GetAddressBytes();
for (var i = 0; i < bytes.Length; ++i)
{
bytes[i] |= (byte) (maskBytes[i] ^ 0xFF);
}
return new IPAddress(bytes);
}

public
IPAddress GetNetworkAddress()
{
if (GetMask().Equals(IPv4AllOnes) || GetMask().Equals(IPv6AllOnes))
{
return GetAddress();
}
var bytes = GetAddress().GetAddressBytes();
var maskBytes = GetMask().GetAddressBytes();
for (var i = 0; i < bytes.Length; ++i)
{
bytes[i] &= maskBytes[i];
}
return new IPAddress(bytes);
}

public
IPAddress GetMask()
{
return mask;
}

public
void SetMask(IPAddress value)
{
mask = value;
}

public override
string ToString()
{
// Network equal to broadcast means one host, printed as the bare address; otherwise the mask is
// printed in address form, not as a prefix length.
return !GetNetworkAddress().Equals(GetBroadcastAddress()) ? string.Format( "{0}/{1}", GetAddress(), GetMask() ) : GetAddress().ToString();
}

public
bool Equals(IpSubnet other)
{
if (other == null)
{
return false;
}
if (ReferenceEquals( this, other ))
{
return true;
}
return GetAddress().Equals(other.GetAddress())
    && GetMask().Equals(other.GetMask());
}

public static
bool operator == (IpSubnet left, IpSubnet right)
{
// Static object.Equals returns true when both are null or the same reference, so only a null left
// operand still needs handling before the typed Equals.
if (Equals( left, right ))
{
return true;
}
if (ReferenceEquals( left, null ))
{
return false;
}
return left.Equals( right );
}

public static
bool operator != (IpSubnet left, IpSubnet right)
{
return !(left == right);
}

public static
bool TryParse(string value,
         out IpSubnet subnet)
{
var parts = value.Split( '/' );
switch (parts.Length)
{
case 1:
{
if (!IPAddress.TryParse( parts[0], out var singleAddress ))
{
break;
}
subnet = new IpSubnet( singleAddress );
return true;
}
case 2:
{
if (!IPAddress.TryParse( parts[0], out var network ))
{
break;
}
// A prefix is used only when it is 1 to 32 for IPv4 or 1 to 128 for IPv6; anything else, including
// 0, is retried as a mask such as 255.0.0.0.
if (!int.TryParse( parts[1], out var prefixLength ) || prefixLength < 1
 || (network.AddressFamily != AddressFamily.InterNetwork || prefixLength > 32)
 && (network.AddressFamily != AddressFamily.InterNetworkV6 || prefixLength > 128))
{
if (IPAddress.TryParse( parts[1], out var explicitMask ))
{
subnet = new IpSubnet( network, explicitMask );
return true;
}
break;
}
var maskBytes = new byte[network.AddressFamily == AddressFamily.InterNetworkV6 ? 16 : 4];
for (var bit = 0; bit < prefixLength; ++bit)
{
// Bits fill from the most significant end, so prefix 20 gives mask bytes 255.255.240.0.
maskBytes[(int) Math.Floor(bit / 8d)] |= (byte) (1 << 7 - bit % 8);
}
subnet = new IpSubnet( network, new IPAddress( maskBytes ) );
return true;
}
}
subnet = null;
return false;
}

public override
bool Equals(object obj)
{
return Equals(obj as IpSubnet);
}

public override
int GetHashCode()
{
return cachedHashCode ?? ( cachedHashCode = ( ( ( GetAddress() != null ) ? GetAddress().GetHashCode() : 0 ) * 397 ) ^
( ( GetMask() != null ) ? GetMask().GetHashCode() : 0 ) ).Value;
}

public static
readonly IPAddress IPv4AllOnes = IPAddress.Parse("255.255.255.255");

public static
readonly IPAddress IPv6AllOnes = IPAddress.Parse("ffff:ffff:ffff:ffff:ffff:ffff:ffff:ffff");

//////////////////////////////////////////////////////////////////////////

private IPAddress address;

private IPAddress mask;
}
