/*
 * Wraps a protocol number in a reference type whose equality, hash and text all come from that
 * number, so the rule that FirewallProvider's ParseRule rebuilds with new FirewallProtocol(6)
 * equals Tcp though it is another object.
 */
using System;

/// <summary>
/// The IP protocol of a firewall rule, by its protocol number (256: any protocol), compared by
/// that number. The internal constructor lets other numbers be built within this assembly.
/// </summary>
sealed class FirewallProtocol :
 IEquatable<FirewallProtocol>,
 IEquatable<int>
{
    /// <summary>
    /// Each field holds one instance, but other instances of the same number equal it, so compare
    /// with == or Equals rather than by reference.
    /// </summary>
    public static FirewallProtocol Any =
        new FirewallProtocol(256);
    public static FirewallProtocol Gre =
        new FirewallProtocol(47);
    public static FirewallProtocol HopOpt =
        new FirewallProtocol(0);
    public static FirewallProtocol Icmp =
        new FirewallProtocol(1);
    public static FirewallProtocol IcmpV6 =
        new FirewallProtocol(58);
    public static FirewallProtocol Igmp =
        new FirewallProtocol(2);
    public static FirewallProtocol IPv6 =
        new FirewallProtocol(41);
    public static FirewallProtocol IPv6Frag =
        new FirewallProtocol(44);
    public static FirewallProtocol IPv6NoNxt =
        new FirewallProtocol(59);
    public static FirewallProtocol IPv6Opts =
        new FirewallProtocol(60);
    public static FirewallProtocol IPv6Route =
        new FirewallProtocol(43);
    public static FirewallProtocol L2tp =
        new FirewallProtocol(115);
    public static FirewallProtocol Pgm =
        new FirewallProtocol(113);
    public static FirewallProtocol Tcp =
        new FirewallProtocol(6);
    public static FirewallProtocol Udp =
        new FirewallProtocol(17);
    public static FirewallProtocol Vrrp =
        new FirewallProtocol(112);
    readonly int code;
    internal FirewallProtocol(int code)
    {
        this.code = code;
    }
    public int GetCode()
        => this.code;
    public bool Equals(FirewallProtocol other)
    {
        if (other == null)
            return false;
        else if (ReferenceEquals(this, other))
            return true;

        return Equals(other.GetCode());
    }
    public bool Equals(int other)
        => this.GetCode().Equals(other);
    /// <summary>
    /// Object.Equals catches two nulls or one object; a null left then gives false, else
    /// Equals(FirewallProtocol) compares codes: null == Tcp is false, Tcp == new
    /// FirewallProtocol(6) is true.
    /// </summary>
    public static bool operator ==(
        FirewallProtocol left,
        FirewallProtocol right
    ) =>
        Object.Equals(left, right) ?
        true :
        left is null ?
        false :
        left.Equals(right);
    public static bool operator !=(
        FirewallProtocol left,
        FirewallProtocol right
    ) =>
        !(left == right);
    /// <summary>
    /// From the code alone, so equal protocols hash alike in sets and dictionaries.
    /// </summary>
    public override int GetHashCode()
        => this.GetCode().GetHashCode();
    /// <summary>
    /// The bare number, so Tcp prints as 6, as FormatRule writes it.
    /// </summary>
    public override string ToString()
        => this.GetCode().ToString();
}
