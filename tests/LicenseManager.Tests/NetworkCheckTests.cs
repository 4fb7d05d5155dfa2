/*
 * Tests the network instance check. InstanceCoordinator servers answer with a MachineIdentity.
 * InstanceTracker, given its key and the allowed instance count, collects the other instances of
 * the same key into a FilterSettings that says whether the limit is exceeded. The file also covers
 * the check-failed dialog, the program's show-instances switch and AesHeaderCodec.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cysaren.Licensing.NetworkCheck;
using Cysaren.Licensing.UI;
using Xunit;

namespace Cysaren.Licensing.Tests
{
    /// <summary>
    /// The network check broadcasts to 127.255.255.255, the setting of this project's App.config.
    /// </summary>
    public class NetworkCheckTests : Sandboxed
    {
        /// <summary>
        /// These are two different 32-byte keys, bytes 1 to 32 and bytes 2 to 33, so servers under
        /// OtherKey belong to another license.
        /// </summary>
        static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        static readonly byte[] OtherKey = Enumerable.Range(2, 32).Select(i => (byte)i).ToArray();

        static InstanceCoordinator StartServer(byte[] key, string machineAndUser)
        {
            var server = new InstanceCoordinator(new MachineIdentity(key, machineAndUser));
            server.Start();
            return server;
        }

        static FilterSettings Check(int instanceCount)
        {
            // Blocks on the asynchronous check, so each test reads one finished result.
            return new InstanceTracker(new MachineIdentity(Key), instanceCount).GetLicenseInfoAsync().Result;
        }

        [Fact]
        public void ShowRunningInstancesReportsNoOtherHost()
        {
            Process program = Start("/showRunningInstances");
            // Return closes the report window, and the program exits with 0.
            PressKey(program, "License Manager", "Return");
            Assert.Equal(0, Exit(program));
        }

        [Fact]
        public void TheCheckFailedDialogRetriesAndClosesWhenNoCoordinationIsNeeded()
        {
            string description = null;
            DialogResult result = RunDialog(
                () => NetworkCheckFactory.OpenCheckFailedDialog(new FilterSettings(true, new[] { "hostA|alice" }), 4711),
                form =>
                {
                    if (!(form is NetworkCheckDialog))
                        return false;
                    description = Find(form, "descriptionLabel").Text;
                    return Click(form.AcceptButton);
                });

            Assert.Equal(DialogResult.OK, result);
            Assert.Contains(" 1 other host(s)", description);
            Assert.Contains(" allows 0 instance(s)", description);
        }

        [Fact]
        public void TheTrackerCountsTheOtherInstancesOfItsKey()
        {
            // This server stands for the test's own machine and user, so the tracker does not
            // count it as another host.
            string self = Environment.MachineName + "|" + Environment.UserName;
            using (StartServer(Key, "hostA|bob"))
            using (StartServer(Key, "hostB|alice"))
            using (StartServer(OtherKey, "hostC|carol"))
            using (StartServer(Key, self))
            {
                // Trace: three servers share Key, and after excluding itself the tracker finds two
                // other hosts. With 1 allowed, three instances exceed the limit. The OtherKey
                // server is never listed.
                FilterSettings violated = Check(1);
                Assert.True(violated.IsExclude());
                Assert.Equal(new[] { "hostB|alice", "hostA|bob" }, violated.GetNames());

                // With 3 allowed, the same two hosts are listed, but there is no violation.
                FilterSettings allowed = Check(3);
                Assert.False(allowed.IsExclude());
                Assert.Equal(2, allowed.GetNames().Count());
            }
        }

        [Fact]
        public void AStoppedServerNoLongerAnswers()
        {
            InstanceCoordinator server = StartServer(Key, "hostA|bob");
            // Stop runs on another task, so a hang fails after 5 seconds instead of blocking the
            // test run.
            Assert.True(Task.Run(() => server.Stop()).Wait(5000));
            Assert.Empty(Check(1).GetNames());
        }

        [Fact]
        public void TheCodecReadsOnlyWhatItsKeyWrote()
        {
            var identity = new MachineIdentity(Key, "hostA|bob");
            var codec = new AesHeaderCodec(Key);
            byte[] data = codec.Encode(identity);

            Assert.True(codec.TryDecode(data, out MachineIdentity decoded));
            Assert.Equal(identity, decoded);
            // Encoding the same identity twice gives different bytes, yet each encoding still
            // decodes.
            Assert.NotEqual(data, codec.Encode(identity));
            // Another key, 40 zero bytes or a 3-byte buffer all make TryDecode return false rather
            // than throw.
            Assert.False(new AesHeaderCodec(OtherKey).TryDecode(data, out _));
            Assert.False(codec.TryDecode(new byte[40], out _));
            Assert.False(codec.TryDecode(new byte[3], out _));
        }
    }
}
