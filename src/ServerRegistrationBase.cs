/*
 * Runs a command-line registration tool. RunCommand reads the whole process command line and
 * applies a language switch first. It then runs the one abstract operation picked by the first
 * matching switch and ends the process with exit code 0 for success or 1 for failure. Subclasses
 * supply the operations.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

public abstract class ServerRegistrationBase : ILicenseRegistration
{
    public void RunCommand()
    {
        // switch language first, before performing operations
        string commandLine = Environment.CommandLine;
        // Switches are found by substring search, so they may appear anywhere. The culture is set
        // before any operation, so dialogs those operations open use it.
        if (commandLine.Contains("/language"))
        {
            HandleLanguageCommand();
        }

        bool executeResult = true;
        // "/registerOrQuery" is tested before "/register" because it contains that text and would
        // otherwise run Register.
        if (commandLine.Contains("/registerOrQuery"))
        {
            executeResult = RegisterOrQuery();
        }
        else if (commandLine.Contains("/register"))
        {
            executeResult = Register();
        }
        else if (commandLine.Contains("/deregister"))
        {
            // Deregister, ShowRunningInstances and a command line with no switch leave
            // executeResult true, so they exit with 0.
            Deregister();
        }
        else if (commandLine.Contains("/query"))
        {
            executeResult = Query();
        }
        else if (commandLine.Contains("/showRunningInstances"))
        {
            ShowRunningInstances();
        }

        Environment.Exit(executeResult ? 0 : 1);
    }

    public abstract void Deregister();

    public abstract bool Query();

    public abstract bool Register();

    public abstract bool RegisterOrQuery();

    protected abstract void ShowRunningInstances();

    private static void HandleLanguageCommand()
    {
        // Takes 2 to 7 letters or underscores after "/language " that end at whitespace or the end
        // of the line. For example, "/language de_DE /query" yields "de_DE", which becomes
        // "de-DE". An unknown culture name makes GetCultureInfo throw.
        var regex = new Regex(@"/language (?<language>[a-zA-Z_]{2,7})(\s|$)");
        var match = regex.Match(Environment.CommandLine);
        if (match.Success)
        {
            var culture = CultureInfo.GetCultureInfo(match.Groups["language"].Value.Replace("_", "-"));
            Thread.CurrentThread.CurrentUICulture = culture;
            // Also setting the default for new threads makes threads started later use the same UI
            // culture.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
