/*
 * Adds or deletes an inbound Windows Firewall allow rule for a product executable, as directed by
 * switches on the process command line. ApplyFirewallCommand acts only when /addFirewallRule or
 * /deleteFirewallRule is present and the firewall is supported. Without administrator rights it
 * relaunches itself elevated with the same arguments. CreateRule builds the rule from /executable
 * and /product. AddRule and RemoveRule compare that rule with existing rules through IsSameRule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;

using Cysaren.Licensing;
using Cysaren.Licensing.NetworkCheck;
using WindowsFirewallHelper;

internal sealed class FirewallRuleSetup
{
    private static void AddRule()
    {
        FirewallProduct requested = CreateRule();

        // When an identical rule already exists nothing is added, so repeated runs do not create
        // duplicates.
        if (FirewallSession.GetInstance().Rules.OfType<FirewallProduct>().Any(rule => IsSameRule(rule, requested)))
        {
            return;
        }

        FirewallSession.GetInstance().Rules.Add(requested);
    }

    private static bool IsSameRule(FirewallProduct pX, FirewallProduct pY)
    {
        // The name and the path are compared ordinally, so they are case-sensitive. Only
        // LocalPorts[0] is compared, which matches the single port that CreateRule sets.
        return pX.Name.Equals(pY.Name, StringComparison.Ordinal)
            && pX.GetApplicationName().Equals(pY.GetApplicationName(), StringComparison.Ordinal)
            && pX.Action == pY.Action
            && pX.Direction == pY.Direction
            && pX.Profiles == pY.Profiles
            && pX.Protocol == pY.Protocol
            && pX.LocalPorts[0] == pY.LocalPorts[0];
    }

    private static FirewallProduct CreateRule()
    {
        // The path must be in single quotes and may contain spaces, so "/executable 'C:\Program
        // Files\App\app.exe' /product X" yields C:\Program Files\App\app.exe.
        Match match = Regex.Match(Environment.CommandLine, @"/executable '(?<executable>.+?)'(\s|$)");

        string executablePath;
        if (!match.Success)
        {
            throw new InvalidOperationException("Parameter /executable is missing or could not be parsed.");
        }
        else
        {
            executablePath = match.Groups["executable"].Value;
        }

        // The name ends at the first whitespace, so "/product My App" yields only "My".
        match = Regex.Match(Environment.CommandLine, @"/product (?<product>.+?)(\s|$)");

        string productName;
        if (!match.Success)
        {
            throw new InvalidOperationException("Parameter /product is missing or could not be parsed.");
        }
        else
        {
            productName = match.Groups["product"].Value;
        }

        FirewallProduct rule = new FirewallProduct(productName, FirewallAction.Allow, FirewallDirection.Inbound, FirewallProfiles.Domain | FirewallProfiles.Private | FirewallProfiles.Public);
        rule.SetApplicationName(executablePath);
        rule.Protocol = FirewallProtocol.Tcp;
        // The coordination port is narrowed to ushort, and the rule opens it for TCP.
        rule.LocalPorts = new ushort[] { (ushort)UdpSocketFactory.GetCoordinationPort() };

        return rule;
    }

    private static void RemoveRule()
    {
        FirewallProduct requested = CreateRule();

        // SingleOrDefault throws if more than one existing rule matches. When none matches, null
        // is returned and nothing is removed.
        FirewallProduct rule = FirewallSession.GetInstance().Rules.OfType<FirewallProduct>().SingleOrDefault(existing => IsSameRule(existing, requested));

        if (rule != null)
        {
            FirewallSession.GetInstance().Rules.Remove(rule);
        }
    }

    private static bool IsAdministrator()
    {
        WindowsIdentity identity = WindowsIdentity.GetCurrent();

        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    public void ApplyFirewallCommand()
    {
        // Each switch is found as a substring anywhere in the command line.
        if (!Environment.CommandLine.Contains("/addFirewallRule") && !Environment.CommandLine.Contains("/deleteFirewallRule"))
        {
            return;
        }

        if (!FirewallSession.GetInstance().IsSupported)
        {
            return;
        }

        if (!IsAdministrator())
        {
            RestartElevated();

            return;
        }

        ILicense license = LicenseFactory.CreateLicense();

        if (Environment.CommandLine.Contains("/addFirewallRule"))
        {
            // Adding requires an InstanceCount below 255. If both switches are given, a successful
            // add returns before any removal, while a refused add falls through to removal.
            if (license.InstanceCount < 255)
            {
                AddRule();

                return;
            }
        }

        if (Environment.CommandLine.Contains("/deleteFirewallRule"))
        {
            RemoveRule();
        }
    }

    private static void RestartElevated()
    {
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.Verb = "runas";
        startInfo.FileName = Assembly.GetExecutingAssembly().Location;
        // Passes the original arguments on by cutting off the executable part and its quotes, e.g.
        // "app.exe /addFirewallRule" or "\"app.exe\" /addFirewallRule" becomes " /addFirewallRule".
        startInfo.Arguments = Environment.CommandLine.Substring(Environment.GetCommandLineArgs()[0].Length + (Environment.CommandLine.StartsWith("\"") ? 2 : 0));

        try
        {
            using (Process process = Process.Start(startInfo))
            {
                // The caller is blocked until the elevated copy finishes. A Win32Exception from
                // the start is swallowed, such as when the elevation prompt is declined.
                process.WaitForExit();
            }
        }
        catch (Win32Exception)
        {
        }
    }
}
