// Stand-in for the Windows Firewall and the provider classes of its helper library, which these
// machines lack. The local firewall is enabled and keeps its rules in a plain text file, one rule
// a line, saved on every change; its path is the setting FirewallRulesFile, by default
// WindowsFirewall/rules.txt in the user's application data folder. The managed firewall is not
// enabled.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using WindowsFirewallHelper;

internal abstract class FirewallProvider
{
    public abstract bool IsEnabled { get; }

    public bool IsSupported
    {
        get { return this.IsEnabled; }
    }

    /// <summary>
    /// Whether a third-party firewall registered in the session is running; there is none here.
    /// </summary>
    public bool IsActive
    {
        get { return false; }
    }

    public abstract NotifyingCollection<FirewallProduct> Rules { get; }
}

internal sealed class LocalFirewallProvider : FirewallProvider
{
    private const string RulesFileSetting = "FirewallRulesFile";

    private static readonly LocalFirewallProvider instance = new LocalFirewallProvider();

    private NotifyingCollection<FirewallProduct> rules;

    public static LocalFirewallProvider GetInstance()
    {
        return instance;
    }

    public override bool IsEnabled
    {
        get { return true; }
    }

    public override NotifyingCollection<FirewallProduct> Rules
    {
        get
        {
            if (this.rules == null)
            {
                this.rules = new NotifyingCollection<FirewallProduct>();
                string path = GetRulesFile();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        this.rules.Add(ParseRule(line));
                    }
                }

                this.rules.SubscribeChanged((sender, change) => this.Save());
            }

            return this.rules;
        }
    }

    private void Save()
    {
        string path = GetRulesFile();
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllLines(path, this.rules.Select(FormatRule));
    }

    private static string GetRulesFile()
    {
        string path = ConfigurationManager.AppSettings[RulesFileSetting];
        return string.IsNullOrEmpty(path)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WindowsFirewall", "rules.txt")
            : path;
    }

    /// <summary>
    /// Name, application, action, direction, profiles, protocol number and local ports, separated
    /// by tabs.
    /// </summary>
    private static string FormatRule(FirewallProduct rule)
    {
        return string.Join("\t", rule.Name, rule.GetApplicationName(), rule.Action, rule.Direction, rule.Profiles,
            rule.Protocol.GetCode(), RangeCodec.FormatRanges(rule.LocalPorts));
    }

    private static FirewallProduct ParseRule(string line)
    {
        string[] fields = line.Split('\t');
        var rule = new FirewallProduct(fields[0],
            (FirewallAction)Enum.Parse(typeof(FirewallAction), fields[2]),
            (FirewallDirection)Enum.Parse(typeof(FirewallDirection), fields[3]),
            (FirewallProfiles)Enum.Parse(typeof(FirewallProfiles), fields[4]));
        rule.SetApplicationName(fields[1]);
        rule.Protocol = new FirewallProtocol(int.Parse(fields[5]));
        rule.LocalPorts = RangeCodec.ParseRanges(fields[6]);
        return rule;
    }
}

internal sealed class ManagedFirewallProvider : FirewallProvider
{
    private static readonly ManagedFirewallProvider instance = new ManagedFirewallProvider();

    private readonly NotifyingCollection<FirewallProduct> rules = new NotifyingCollection<FirewallProduct>();

    public static ManagedFirewallProvider GetInstance()
    {
        return instance;
    }

    public override bool IsEnabled
    {
        get { return false; }
    }

    public override NotifyingCollection<FirewallProduct> Rules
    {
        get { return this.rules; }
    }
}

internal static class FirewallService
{
    /// <summary>
    /// The firewall service is this stand-in, so it is always there.
    /// </summary>
    public static bool IsInstalled()
    {
        return true;
    }
}
