/*
 * Tests the license key dialog in three ways: in-process through RunDialog with handlers that act
 * on the forms that open, in a separate program run with a language switch, and directly on
 * LicenseKeyDialogViewModel's text box, paste and key-trial logic.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Cysaren.Licensing.UI;
using Xunit;

namespace Cysaren.Licensing.Tests
{
    public class LicenseKeyDialogTests : Sandboxed
    {
        [Fact]
        public void QueryWarnsOfAnInvalidKeyAndStaysOpenUntilCancel()
        {
            var cli = new CysarenLicenseCli(Resources.Resources.GetLicense(), Resources.Resources.GetProductIcon());
            string description = null;
            string warning = null;

            // The expected flow has three steps. First, a garbage key is entered and accepted.
            // Next, the warning box is read and closed. Finally, the key dialog, still open, is
            // cancelled, so Query gives false.
            bool confirmed = RunDialog(() => cli.Query(),
                form =>
                {
                    // Each handler returns false for a form it is not meant for.
                    if (!(form is LicenseKeyDialog))
                        return false;
                    description = Find(form, "descriptionLabel").Text;
                    Find(form, "textBox").Text = LicenseTests.GarbageKey;
                    return Click(form.AcceptButton);
                },
                form =>
                {
                    if (form is LicenseKeyDialog)
                        return false;
                    warning = form.Text;
                    form.Close();
                    return true;
                },
                form => form is LicenseKeyDialog && Click(form.CancelButton));

            Assert.False(confirmed);
            Assert.StartsWith("Please enter your license key for", description);
            Assert.Equal("Invalid license key", warning);
        }

        [Fact]
        public void OpenLicenseKeyDialogGivesNullOnCancel()
        {
            ILicense license = LicenseFactory.CreateLicense();
            Assert.Null(RunDialog(() => license.OpenLicenseKeyDialog(), form => form is LicenseKeyDialog && Click(form.CancelButton)));
        }

        [Fact]
        public void LanguageSwitchShowsTheGermanDialog()
        {
            Process program = Start("/language de /query");
            // The key window is found by a German title fragment, which shows that the language
            // switch took effect. Escape cancels, so the query fails and the program exits with 1.
            PressKey(program, "Lizenzschl", "Escape");
            Assert.Equal(1, Exit(program));
        }

        [Fact]
        public void TheTextBoxRoundTripSettles()
        {
            var viewModel = new LicenseKeyDialogViewModel(LicenseFactory.CreateLicense());
            var changes = new List<string>();
            viewModel.PropertyChanged += (sender, args) => changes.Add(args.PropertyName);

            viewModel.LicenseKeyTextBox = "ABCDE";
            // Setting the same text twice raises PropertyChanged only once, so the setter ignores
            // an unchanged value.
            viewModel.LicenseKeyTextBox = "ABCDE";

            Assert.Equal(new[] { "LicenseKeyTextBox" }, changes);
        }

        [Fact]
        public void PastingTakesOnlyKeysWhenAskedTo()
        {
            var viewModel = new LicenseKeyDialogViewModel(LicenseFactory.CreateLicense());
            // The clipboard calls run inside RunDialog, since Windows Forms clipboard access needs
            // a single-threaded apartment thread.
            RunDialog(() =>
            {
                Clipboard.SetText("not a key");
                // With true, only text that looks like a key is taken, so plain text is refused
                // and the box stays empty. With false, any text is pasted.
                Assert.False(viewModel.PasteFromClipboard(true));
                Assert.Equal("", viewModel.LicenseKeyTextBox);
                Assert.True(viewModel.PasteFromClipboard(false));
                Assert.Equal("not a key", viewModel.LicenseKeyTextBox);

                // The spaces around a pasted key are trimmed before it enters the box.
                Clipboard.SetText(" " + LicenseTests.GarbageKey + " ");
                Assert.True(viewModel.PasteFromClipboard(true));
                Assert.Equal(LicenseTests.GarbageKey, viewModel.LicenseKeyTextBox);
                return 0;
            });
        }

        [Fact]
        public void TryLicenseKeyGivesTheCodesThatKeepTheDialogOpen()
        {
            var viewModel = new LicenseKeyDialogViewModel(LicenseFactory.CreateLicense());
            viewModel.LicenseKeyTextBox = LicenseTests.GarbageKey;
            // The codes match InstallLicenseKey: 1 for an invalid key and 2 for a blacklisted one.
            Assert.Equal(1, viewModel.TryLicenseKey().Result);
            viewModel.LicenseKeyTextBox = LicenseTests.BlacklistedKey;
            Assert.Equal(2, viewModel.TryLicenseKey().Result);
        }
    }
}
