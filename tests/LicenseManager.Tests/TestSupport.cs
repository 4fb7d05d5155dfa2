using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cysaren.Licensing.Tests
{
    /// <summary>
    /// Gives the test process and the programs it starts a registry (Mono keeps it in files) and an
    /// application data folder of their own, so no test touches the machine's activation or
    /// firewall rules.
    /// </summary>
    public abstract class Sandboxed
    {
        protected static readonly string Folder = Path.Combine(Path.GetTempPath(), "LicenseManager.Tests." + Guid.NewGuid().ToString("N"));

        static Sandboxed()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
        }

        protected static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseManager.exe");

        /// <summary>
        /// Starts LicenseManager.exe with Mono; pArguments as a shell would split them.
        /// </summary>
        protected static Process Start(string pArguments)
        {
            var info = new ProcessStartInfo("mono", "\"" + ExePath + "\" " + pArguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            return Process.Start(info);
        }

        protected static int Exit(Process pProcess)
        {
            Assert.True(pProcess.WaitForExit(60000), "the program did not end");
            return pProcess.ExitCode;
        }

        protected static int Run(string pArguments)
        {
            return Exit(Start(pArguments));
        }

        /// <summary>
        /// Waits for a window of the program whose title starts with pTitle and sends it a key; a
        /// program that shows no such window is ended.
        /// </summary>
        protected static void PressKey(Process pProgram, string pTitle, string pKey)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                var window = Xdotool("search --onlyvisible --name \"^" + pTitle + "\"").Split('\n').FirstOrDefault(line => line.Length > 0);
                if (window != null)
                {
                    Xdotool("key --window " + window + " " + pKey);
                    return;
                }
                if (DateTime.UtcNow > deadline)
                {
                    pProgram.Kill();
                    Assert.Fail("no window titled " + pTitle + ":\n" + pProgram.StandardError.ReadToEnd());
                }
                Thread.Sleep(250);
            }
        }

        private static string Xdotool(string pArguments)
        {
            var info = new ProcessStartInfo("xdotool", pArguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Mono's Windows Forms hands asynchronous work to the first thread that used it, so every
        /// dialog of the test process runs on this one thread, as on a program's UI thread.
        /// </summary>
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en");
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs pBody on the UI thread while pSteps act on the forms it opens: each step is tried
        /// on the open forms, newest first, until it returns true.
        /// </summary>
        protected static T RunDialog<T>(Func<T> pBody, params Func<Form, bool>[] pSteps)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                int step = 0;
                timer.Tick += (s, e) =>
                {
                    if (step < pSteps.Length && Application.OpenForms.Cast<Form>().Reverse().Where(f => f.Visible).Any(f => pSteps[step](f)))
                        step++;
                };
                timer.Start();
                try
                {
                    result = pBody();
                    Assert.Equal(pSteps.Length, step);
                }
                catch (Exception exception)
                {
                    error = ExceptionDispatchInfo.Capture(exception);
                }
                timer.Dispose();
                // Lets Mono hand the closing of the windows on to the X server.
                Application.DoEvents();
                done.Set();
            });
            Assert.True(done.Wait(60000), "the dialog did not close");
            error?.Throw();
            return result;
        }

        protected static Control Find(Form pForm, string pName)
        {
            return pForm.Controls.Find(pName, true).Single();
        }

        /// <summary>
        /// A step that clicks a button of the form; true, so the step is done.
        /// </summary>
        protected static bool Click(IButtonControl pButton)
        {
            pButton.PerformClick();
            return true;
        }
    }
}
