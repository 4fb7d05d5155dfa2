// Stand-in for a rule of the Windows Firewall's helper library, which these machines lack; the
// local firewall stand-in (FirewallProvider.cs) keeps these rules in its text file.
using WindowsFirewallHelper;

internal sealed class FirewallProduct
{
    private string applicationName;

    public FirewallProduct(string name, FirewallAction action, FirewallDirection direction, FirewallProfiles profiles)
    {
        this.Name = name;
        this.Action = action;
        this.Direction = direction;
        this.Profiles = profiles;
    }

    public string Name { get; }

    public FirewallAction Action { get; }

    public FirewallDirection Direction { get; }

    public FirewallProfiles Profiles { get; }

    public FirewallProtocol Protocol { get; set; }

    public ushort[] LocalPorts { get; set; }

    public string GetApplicationName()
    {
        return this.applicationName;
    }

    public void SetApplicationName(string value)
    {
        this.applicationName = value;
    }

    /// <summary>
    /// Whether the firewall product itself is installed; the stand-in is.
    /// </summary>
    public static bool IsInstalled()
    {
        return true;
    }
}

namespace WindowsFirewallHelper
{
    internal enum FirewallAction
    {
        Block = 0,
        Allow = 1
    }

    internal enum FirewallDirection
    {
        Inbound = 0,
        Outbound = 1
    }
}
