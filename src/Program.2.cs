/*
 * Entry point on an STA thread. It runs FirewallManager, then a CysarenLicenseCli built from the
 * default product string and icon, whose methods read their switches from Environment.CommandLine.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cysaren.Licensing;
using Cysaren.Licensing.Resources;


[SuppressMessage("Design", "CA1050:Declare types in namespaces.", Justification = "Startup")]
static class Program
{
    /// <summary>
    /// Der Haupteinstiegspunkt für die Anwendung.
    /// </summary>
    [STAThread]
    internal static void Main(string[] pArgs)
    {
        var firewall = new FirewallManager();
        firewall.Run();

        var cli = new CysarenLicenseCli(Resources.DefaultProduct, Resources.DefaultIcon);
        cli.Run();
    }
}
