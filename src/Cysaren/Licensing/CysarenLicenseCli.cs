/*
 * Registers, removes, validates or queries a license key, with every switch read from
 * Environment.CommandLine instead of passed-in arguments. Query shows a LicenseKeyDialog whose
 * product name, version and caption come from optional /product, /version and /title switches. The
 * dialog is owned by a window that /parentHandle names, either as a number or as ByTitle, which
 * matches a running process by title prefix. RegisterOrQuery installs a key from /registerOrQuery
 * when one is given, or returns at once when the stored license validates; otherwise it falls back
 * to the dialog. ShowRunningInstances asks a network client which other hosts use the key and
 * reports them in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cysaren.Licensing.UI;

namespace Cysaren.Licensing
{

    public class CysarenLicenseCli : RegistrationRunner
    {

        /// <summary>
        /// Built once from the constructor string; every operation in the class acts on this
        /// license.
        /// </summary>
        private readonly LicenseInfo jLicense;
        private readonly Icon jProductIcon;


        public CysarenLicenseCli(string pLicense, Icon pProductIcon = null)
        {
            this.jLicense     = CysarenLicense.Create(pLicense);
            this.jProductIcon = pProductIcon;
        }


        /// <summary>
        /// Returns a wrapper for the main window of the first process whose main window title
        /// starts with the quoted /title text, so /title 'Editor' matches "Editor - a.txt". Returns
        /// null when the switch is absent or no process matches.
        /// </summary>
        private static NativeWindow GetMainWindow()
        {
            Match windowTitle = Regex.Match(Environment.CommandLine, "/title '(?<title>.+?)'(\\s|$)");
            if (!windowTitle.Success) return null;

            string title = windowTitle.Groups["title"].Value;

            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                Process parentProcess = processes[i];
                if (!parentProcess.MainWindowTitle.StartsWith(title)) continue;

                // The wrapper only borrows the handle; the caller has to call ReleaseHandle when
                // done.
                var parentWindow = new NativeWindow();
                parentWindow.AssignHandle(parentProcess.MainWindowHandle);
                return parentWindow;
            }

            return null;
        }


        /// <summary>
        /// A /parentHandle value of exactly ByTitle defers to GetMainWindow; any other value must
        /// parse as a decimal int, or no parent is used.
        /// </summary>
        private static NativeWindow GetParentWindow()
        {
            Match parentHandle = Regex.Match(Environment.CommandLine, "/parentHandle (?<parentHandle>.+?)(\\s|$)");
            if (!parentHandle.Success) return null;

            string parentHandleText = parentHandle.Groups["parentHandle"].Value;
            if (parentHandleText.Equals("ByTitle", StringComparison.Ordinal)) return GetMainWindow();
            if (!int.TryParse(parentHandleText, out int handle)) return null;

            var parentHandlePtr = new IntPtr(handle);

            var parentWindow = new NativeWindow();
            parentWindow.AssignHandle(parentHandlePtr);

            return parentWindow;
        }


        public override void Deregister()
        {
            this.jLicense.UninstallLicenseKey();
        }


        public override bool Query()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            using (var dialog = new LicenseKeyDialog((ILicenseDetails)this.jLicense))
            {
                // Copies the icon at 48x48 instead of handing over the caller's instance.
                if (this.jProductIcon != null) dialog.ProductIcon = new Icon(this.jProductIcon, 48, 48);

                dialog.ShowInTaskbar = false;
                dialog.MinimizeBox   = false;
                dialog.Font          = new Font("Tahoma", 8.25f);

                Match paramMatch;

                // Each switch is optional, and a missing one leaves the dialog's default. The
                // product name takes word characters only, and the version takes digits and dots
                // only.
                paramMatch = Regex.Match(Environment.CommandLine, "/product (?<product>\\w+?)(\\s|$)");
                if (paramMatch.Success) dialog.ProductName    = paramMatch.Groups["product"].Value;

                paramMatch = Regex.Match(Environment.CommandLine, "/version (?<version>[0-9\\.]+?)(\\s|$)");
                if (paramMatch.Success) dialog.ProductVersion = paramMatch.Groups["version"].Value;

                paramMatch = Regex.Match(Environment.CommandLine, "/title '(?<title>.+?)'(\\s|$)");
                if (paramMatch.Success) dialog.Text = paramMatch.Groups["title"].Value;

                NativeWindow nativeWindow = null;

                try
                {
                    nativeWindow = GetParentWindow();

                    // Centres on the parent when one was found, and on the screen otherwise.
                    dialog.StartPosition = nativeWindow != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;

                    return dialog.ShowDialog(nativeWindow) == DialogResult.OK;
                }
                finally
                {
                    // Detaches the borrowed handle even when ShowDialog throws.
                    nativeWindow?.ReleaseHandle();
                }
            }
        }


        public override bool Register()
        {
            // Accepts only digits, uppercase letters and hyphens, as in /register AB12-CD34. The
            // one-second timeout bounds matching and throws RegexMatchTimeoutException when it is
            // exceeded.
            Match registerMatch = Regex.Match(Environment.CommandLine, "/register (?<key>[0-9A-Z\\-]+?)(\\s|$)", RegexOptions.None, System.TimeSpan.FromSeconds(1));

            if (!registerMatch.Success) return false;

            int result = this.jLicense.InstallLicenseKey(registerMatch.Groups["key"].Value);

            // InstallLicenseKey reports success as 0; every other code counts as failure.
            return result == 0;
        }


        public override bool RegisterOrQuery()
        {
            // Stays -1 when no key was given, so a failed validation reaches the dialog.
            int result = -1;

            Match registerMatch = Regex.Match(Environment.CommandLine, "/registerOrQuery (?<key>[0-9A-Z\\-]+?)(\\s|$)");
            if (registerMatch.Success)
            {
                result = this.jLicense.InstallLicenseKey(registerMatch.Groups["key"].Value);
            }
            else if (this.jLicense.Validate() == 0)
            {
                return true;
            }

            // A key that fails to install, meaning a nonzero result, also falls through to the
            // dialog.
            if (result == 0) return true;

            return this.Query();
        }


        protected override void ShowRunningInstances()
        {
            // Blocks on the asynchronous query by reading Result.
            NameFilter result = NetworkCheckFactory.CreateClient().GetRunningInstancesInfo().Result;
            List<string> hostIds = result.GetNames().ToList();

            string message;

            if (hostIds.Any())
            {
                var messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(string.Format("The current license key which allows {0} parallel running instance(s) is currently used on the following other hosts:", this.jLicense.InstanceCount));
                for (int i = 0; i < hostIds.Count; i++)
                {
                    // Numbers hosts from 1, right-aligned in four columns, as in "   1: HOSTA".
                    messageBuilder.AppendLine(string.Format("{0,4}: {1}", i + 1, hostIds[i]));
                }
                messageBuilder.AppendLine().AppendLine("The list is not guaranteed to be complete.");

                message = messageBuilder.ToString();
            }
            else
            {
                message = string.Format("The current license key which allows {0} parallel running instance(s) is currently not used on any other hosts.", this.jLicense.InstanceCount);
            }

            // The icon depends on result.IsEnabled(): Error when it is true, Information
            // otherwise.
            MessageBox.Show(message, "License Manager", MessageBoxButtons.OK, result.IsEnabled() ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

    }

}
