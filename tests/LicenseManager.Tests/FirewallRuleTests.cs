/*
 * Tests the firewall-rule switches by running the program, and also tests two helpers: port-range
 * parsing in RangeCodec and subnet bounds in IpSubnet. xUnit creates a new instance per test, so
 * the constructor deletes the rules file before every test.
 */
using System.IO;
using System.Net;
using Xunit;

namespace Cysaren.Licensing.Tests
{
    /// <summary>
    /// The tests run as root, the administrator that the switches need.
    /// </summary>
    public class FirewallRuleTests : Sandboxed
    {
        /// <summary>
        /// The path is in single quotes inside double quotes. The expected rules line below shows
        /// the single quotes removed.
        /// </summary>
        const string Rule = "/executable \"'/opt/app/run.exe'\" /product Cysaren";

        static readonly string RulesFile = Path.Combine(Folder, "config", "WindowsFirewall", "rules.txt");

        public FirewallRuleTests()
        {
            File.Delete(RulesFile);
        }

        [Fact]
        public void TheRuleIsAddedOnceAndDeleted()
        {
            Assert.Equal(0, Run("/addFirewallRule " + Rule));
            // Adding the same rule a second time still exits with 0 but leaves one line, not two.
            Assert.Equal(0, Run("/addFirewallRule " + Rule));
            Assert.Equal(new[] { "Cysaren\t/opt/app/run.exe\tAllow\tInbound\tDomain, Private, Public\t6\t52135" }, File.ReadAllLines(RulesFile));

            Assert.Equal(0, Run("/deleteFirewallRule " + Rule));
            Assert.Empty(File.ReadAllLines(RulesFile));
            // Deleting a rule that is already gone still succeeds and leaves the file empty.
            Assert.Equal(0, Run("/deleteFirewallRule " + Rule));
            Assert.Empty(File.ReadAllLines(RulesFile));
        }

        [Fact]
        public void AMissingExecutableStopsTheProgramWithTheMessage()
        {
            var program = Start("/addFirewallRule /product Cysaren");
            // Standard error is read to its end before the exit code is taken, so a full pipe
            // cannot block the program.
            string errors = program.StandardError.ReadToEnd();

            Assert.NotEqual(0, Exit(program));
            Assert.Contains("Parameter /executable is missing or could not be parsed.", errors);
            // The refused command must not even create the rules file.
            Assert.False(File.Exists(RulesFile));
        }

        [Fact]
        public void AReversedPortRangeIsDroppedLikeOtherTokensThatDoNotParse()
        {
            // Trace: "5-3" is reversed and dropped, "3-5" gives 3, 4 and 5, "7" gives 7, and "a"
            // is dropped. The result is 3, 4, 5, 7.
            Assert.Equal(new ushort[] { 3, 4, 5, 7 }, RangeCodec.ParseRanges("5-3, 3-5, 7, a"));
        }

        [Fact]
        public void ASubnetSpansFromItsNetworkToItsBroadcastAddress()
        {
            Assert.True(IpSubnet.TryParse("192.168.1.77/24", out IpSubnet subnet));
            Assert.Equal(IPAddress.Parse("192.168.1.0"), subnet.GetNetworkAddress());
            Assert.Equal(IPAddress.Parse("192.168.1.255"), subnet.GetBroadcastAddress());
        }
    }
}
