using System;

/// <summary>
/// Fixed code values compared by their integer code. The internal constructor lets other codes be
/// built within this assembly.
/// </summary>
sealed class LicenseState :
 IEquatable<LicenseState>,
 IEquatable<int>
{
    public static LicenseState Sentinel =
        new LicenseState(256);
    public static LicenseState Slash =
        new LicenseState(47);
    public static LicenseState Nul =
        new LicenseState(0);
    public static LicenseState Soh =
        new LicenseState(1);
    public static LicenseState Colon =
        new LicenseState(58);
    public static LicenseState Stx =
        new LicenseState(2);
    public static LicenseState CloseParen =
        new LicenseState(41);
    public static LicenseState Comma =
        new LicenseState(44);
    public static LicenseState Semicolon =
        new LicenseState(59);
    public static LicenseState LessThan =
        new LicenseState(60);
    public static LicenseState Plus =
        new LicenseState(43);
    public static LicenseState LowerS =
        new LicenseState(115);
    public static LicenseState LowerQ =
        new LicenseState(113);
    public static LicenseState Tcp =
        new LicenseState(6);
    public static LicenseState Dc1 =
        new LicenseState(17);
    public static LicenseState LowerP =
        new LicenseState(112);
    readonly int code;
    internal LicenseState(int code)
    {
        this.code = code;
    }
    public int GetCode()
        => this.code;
    public bool Equals(LicenseState other)
    {
        if (other == null)
            return false;
        else if (ReferenceEquals(this, other))
            return true;

        // Two distinct instances with the same code are equal.
        return Equals(other.GetCode());
    }
    public bool Equals(int other)
        => this.GetCode().Equals(other);
    /// <summary>
    /// Object.Equals settles identical references and nulls. Otherwise the code comparison decides,
    /// so null equals only null.
    /// </summary>
    public static bool operator ==(
        LicenseState left,
        LicenseState right
    ) =>
        Object.Equals(left, right) ?
        true :
        left is null ?
        false :
        left.Equals(right);
    public static bool operator !=(
        LicenseState left,
        LicenseState right
    ) =>
        !(left == right);
    /// <summary>
    /// Hashes the code, so equal codes hash alike.
    /// </summary>
    public override int GetHashCode()
        => this.GetCode().GetHashCode();
    public override string ToString()
        => this.GetCode().ToString();
}
