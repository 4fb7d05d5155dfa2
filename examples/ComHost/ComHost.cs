/*
 * Drives the license manager the way a COM client would, using only the COM-visible factories and
 * interfaces. It creates a license and attaches a sink that prints key changes, then validates the
 * license and prints its figures. If a key is given, it installs that key and validates again. It
 * then starts a network check server and runs one client check while the server runs. The
 * check-failed dialog opens only when the check reports a violation, and the server is stopped
 * last.
 */
using System;
using Cysaren.Licensing;
using Cysaren.Licensing.Com;

/// <summary>
/// Plays the licensed product's part: it reaches the license manager only through the
/// COM-visible factories and interfaces, as a COM client does. Takes an optional license key.
/// </summary>
internal static class ComHost
{
    private const int ArticleNumber = 4711;

    /// <summary>
    /// Makes the main thread a single-threaded apartment, which COM objects and the Windows Forms
    /// dialog opened on a violation both expect.
    /// </summary>
    [STAThread]
    private static void Main(string[] pArgs)
    {
        IComLicenseFactory licenseFactory = new ComLicenseFactory();
        IComLicense license = licenseFactory.CreateLicense();
        // The sink is attached before any key is installed, so the KeyChanging and KeyChanged
        // calls raised by an install below reach it.
        license.Events = new PrintingEvents();

        Console.WriteLine("Validate: {0}", license.Validate());
        Console.WriteLine("CustomerID: {0}, InstanceCount: {1}, FeatureFlags: {2}, NumericalValue: {3}, IsPortable: {4}, ShortLicenseKey: {5}",
            license.CustomerID, license.InstanceCount, license.FeatureFlags, license.NumericalValue, license.IsPortable, license.ShortLicenseKey);

        // Only the first argument is used as a key, and any further arguments are ignored.
        if (pArgs.Length > 0)
        {
            license.InstallLicenseKey(pArgs[0]);
            Console.WriteLine("Validate after installing {0}: {1}", pArgs[0], license.Validate());
        }

        IComNetworkCheckFactory networkCheckFactory = new ComNetworkCheckFactory();
        INetworkCheckServer server = networkCheckFactory.CreateServer();
        server.Start();

        IComNetworkCheckResult result = networkCheckFactory.CreateClient().Check();
        Console.WriteLine("Hosts: {0}", result.Hosts);
        Console.WriteLine("IsLicenseViolated: {0}", result.IsLicenseViolated);
        if (result.IsLicenseViolated)
        {
            networkCheckFactory.OpenCheckFailedDialog(result, ArticleNumber);
        }

        server.Stop();
    }

    /// <summary>
    /// Prints the short key carried by each event and never sets IsCanceled, so it only observes
    /// key changes and does not veto them.
    /// </summary>
    private sealed class PrintingEvents : IComLicenseEvents
    {
        public void KeyChanged(IComLicenseKeyChangedEvent evt)
        {
            Console.WriteLine("KeyChanged: {0}", evt.LicenseInformation.ShortLicenseKey);
        }

        public void KeyChanging(IComLicenseKeyChangingEvent evt)
        {
            Console.WriteLine("KeyChanging: {0}", evt.LicenseInformation.ShortLicenseKey);
        }
    }
}
