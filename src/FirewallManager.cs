/*
 * Adds or removes a Windows Firewall rule for an executable when the command line carries
 * /addFirewallRule or /deleteFirewallRule. Run checks the switch, firewall support and
 * administrator rights, and relaunches itself elevated when needed. CreateFirewallRule builds the
 * rule from /executable and /product. Adding skips any existing rule that RulesEqual matches, and
 * deleting removes only a matching rule.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Cysaren.Licensing;
using WindowsFirewallHelper;

internal sealed class FirewallManager
{
  public void Run()
  {
    if (!Environment.CommandLine.Contains("/addFirewallRule") && !Environment.CommandLine.Contains("/deleteFirewallRule"))
      return;

    if (!ServiceResolver.Resolve().IsSupported)
      return;

    if (!IsAdministrator())
    {
      // The elevated copy repeats Run with the same arguments, so this process does nothing more.
      RestartProcessWithAdminRights();
      return;
    }

    LicenseInfo license = LicenseFactory.CreateLicense();

    // Adding also needs InstanceCount below 255; if both switches are given and the add runs, the
    // return skips the delete.
    if (Environment.CommandLine.Contains("/addFirewallRule") && license.InstanceCount < 255)
    {
      AddFirewallRule();
      return;
    }

    if (Environment.CommandLine.Contains("/deleteFirewallRule"))
      DeleteFirewallRule();
  }

  private static void AddFirewallRule()
  {
    // How to create instances of FirewallRule see https://github.com/kellerkindt/WindowsFirewallHelper/wiki/Managing-Rules.
    FirewallRule licenseManagerFirewallRule = CreateFirewallRule();

    if (ServiceResolver.Resolve().Rules.OfType<FirewallRule>().Any(rule => RulesEqual(rule, licenseManagerFirewallRule)))
      return;

    ServiceResolver.Resolve().Rules.Add(licenseManagerFirewallRule);
  }

  private static void DeleteFirewallRule()
  {
    // How to create instances of FirewallRule see https://github.com/kellerkindt/WindowsFirewallHelper/wiki/Managing-Rules.
    FirewallRule firewallRule = CreateFirewallRule();
    // SingleOrDefault throws if more than one existing rule matches; with no match the firewall is
    // left unchanged.
    FirewallRule existingRule = ServiceResolver.Resolve().Rules.OfType<FirewallRule>().SingleOrDefault(rule => RulesEqual(rule, firewallRule));

    if (existingRule != null)
      ServiceResolver.Resolve().Rules.Remove(existingRule);
  }

  private static bool RulesEqual(FirewallRule x, FirewallRule y)
  {
    // Names and paths compare ordinally and case-sensitively, and only the first remote port is
    // compared.
    return x.Name.Equals(y.Name, StringComparison.Ordinal)
      && x.ApplicationName.Equals(y.ApplicationName, StringComparison.Ordinal)
      && x.Direction == y.Direction
      && x.Action == y.Action
      && x.Profiles == y.Profiles
      && x.Protocol == y.Protocol
      && x.RemotePorts[0] == y.RemotePorts[0];
  }

  private static bool IsAdministrator()
  {
    WindowsIdentity identity = WindowsIdentity.GetCurrent();
    var principal = new WindowsPrincipal(identity);
    return principal.IsInRole(WindowsBuiltInRole.Administrator);
  }

  private static FirewallRule CreateFirewallRule()
  {
    // The lazy group stops at the first quote followed by whitespace or the end, so /executable
    // 'C:\a.exe' /product X yields C:\a.exe.
    Match parameterMatch = Regex.Match(Environment.CommandLine, "/executable '(?<executable>.+?)'(\\s|$)");

    if (!parameterMatch.Success) 
      throw new InvalidOperationException("Parameter /executable is missing or could not be parsed.");

    string executable = parameterMatch.Groups["executable"].Value;

    // The product value ends at the first whitespace: /product Foo Bar yields Foo.
    parameterMatch = Regex.Match(Environment.CommandLine, "/product (?<product>.+?)(\\s|$)");

    if (!parameterMatch.Success)
      throw new InvalidOperationException("Parameter /product is missing or could not be parsed.");

    return new FirewallRule(parameterMatch.Groups["product"].Value, 1, 0, FirewallProfiles.Domain | FirewallProfiles.Private | FirewallProfiles.Public) 
    { 
      ApplicationName = executable,
      Protocol = ControlCode.Code17,
      RemotePorts = new ushort[] { 52135 }
    };
  }

  private static void RestartProcessWithAdminRights()
  {
    var info = new ProcessStartInfo
    {
      Verb = "runas",
      FileName = System.Reflection.Assembly.GetExecutingAssembly().Location,
      Arguments = Environment.CommandLine.Substring(Environment.GetCommandLineArgs()[0].Length + (Environment.CommandLine.StartsWith("\"") ? 2 : 0))
    };

    try
    {
      // Waiting means Run returns only after the elevated copy has finished.
      using (Process p = Process.Start(info))
        p.WaitForExit();
    }
    catch (Win32Exception)
    {
      return; //User did not allow, so return here
    }
  }
}
