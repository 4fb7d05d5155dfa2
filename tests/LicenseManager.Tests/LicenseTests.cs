/*
 * Tests the license. It runs the registration switches through the program, checks
 * LicenseFactory's key handling, checks the blacklist lookups with and without a blacklist, and
 * checks the decoding parts: Base32, the permuter and the byte layout of a key. The constructor
 * clears the stored key, so no test sees another test's key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Cysaren.Licensing.Tests
{
    public class LicenseTests : Sandboxed
    {
        /// <summary>
        /// This key is in the definition's blacklist element. Once that element is removed, the
        /// same key counts as merely invalid.
        /// </summary>
        internal const string BlacklistedKey = "B7RDM2-W3A3LR-JQWW3Y-5GIHWT-AKENKL-XCPKKL-DFEDBR-ES3TSA";
        internal const string GarbageKey = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY-Z2345-67ABC-DEFGH";
        /// <summary>
        /// This is GarbageKey without hyphens, the form in which keys are written to the store.
        /// </summary>
        const string StoredGarbageKey = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567ABCDEFGH";

        readonly MachineContext store = new MachineContext("Cysaren", 1.0m);

        public LicenseTests()
        {
            store.Delete();
        }

        [Theory]
        [InlineData(GarbageKey)]
        [InlineData(BlacklistedKey)]
        [InlineData("abcde-fghij")]
        public void RegisterRefusesTheKeyAndStoresNothing(string key)
        {
            // All three keys exit with 1 and leave the store empty, whether garbage, blacklisted
            // or too short.
            Assert.Equal(1, Run("/register " + key));
            Assert.False(store.IsStored());
        }

        [Fact]
        public void DeregisterRemovesTheStoredKey()
        {
            store.Store(StoredGarbageKey);
            Assert.Equal(0, Run("/deregister"));
            Assert.False(store.IsStored());
        }

        [Fact]
        public void RegisterOrQueryOpensTheKeyDialogWhileTheStoredKeyIsInvalid()
        {
            store.Store(StoredGarbageKey);
            // The title is given in single quotes inside double quotes. The key window is then
            // found by that title, and Escape makes the program exit with 1.
            Process program = Start("/registerOrQuery /product Cysaren /version 1.0 /title \"'Activate'\"");
            PressKey(program, "Activate", "Escape");
            Assert.Equal(1, Exit(program));
        }

        [Fact]
        public void LicenseFactoryRefusesEveryKeyAndReadsTheStoredOne()
        {
            ILicense license = LicenseFactory.CreateLicense();
            int events = 0;
            license.KeyChanging += (sender, args) => events++;
            license.KeyChanged += (sender, args) => events++;

            // Empty, garbage and short keys give 1, and the blacklisted key gives 2. No events
            // fire because nothing is installed.
            Assert.Equal(1, license.InstallLicenseKey(""));
            Assert.Equal(1, license.InstallLicenseKey(GarbageKey));
            Assert.Equal(1, license.InstallLicenseKey("ABC-89"));
            Assert.Equal(2, license.InstallLicenseKey(BlacklistedKey));
            Assert.Equal(0, events);
            Assert.Equal(1, license.Validate());
            Assert.Equal(0, license.InstanceCount);
            Assert.Null(license.LicenseKey);

            // A key written to the store after the license was created shows up in LicenseKey.
            // ShortLicenseKey is its first five characters, and Validate still gives 1 for it.
            store.Store(StoredGarbageKey);
            Assert.Equal(1, license.Validate());
            Assert.Equal(StoredGarbageKey, license.LicenseKey);
            Assert.Equal("ABCDE", license.ShortLicenseKey);
            license.UninstallLicenseKey();
            Assert.False(store.IsStored());

            // Only a valid license may be deployed as portable. Otherwise the call throws with
            // this message.
            var refusal = Assert.Throws<InvalidOperationException>(() => license.CreatePortableLicense(Folder));
            Assert.Equal("Cannot deploy invalid license as portable.", refusal.Message);
        }

        [Fact]
        public void KeysAreNormalisedBeforeTheBlacklistIsAsked()
        {
            ILicense license = LicenseFactory.CreateLicense();
            // The input has spaces around it, is in lower case, has hyphens in other places and
            // has the digit 1 where the listed key has the letter I. It still gives 2, so all of
            // these are normalised before the lookup.
            Assert.Equal(2, license.InstallLicenseKey(" b7rdm2w3a3lr-jqww3y5g1hwt-akenklxcpkkldfedbres3tsa "));
        }

        [Fact]
        public void WithoutABlacklistNoKeyIsBlacklisted()
        {
            XDocument definition = XDocument.Parse(Resources.Resources.GetLicense());
            definition.Root.Element("blacklist").Remove();
            var manager = new LicenseManager();
            manager.LoadFromXml(definition.ToString());
            Assert.Equal(1, manager.Activate(BlacklistedKey));
        }

        [Fact]
        public void AStoredBlacklistedKeyIsRefusedBeforeItsSignatureIsChecked()
        {
            var manager = new LicenseManager();
            manager.LoadFromXml(Resources.Resources.GetLicense());
            store.Store(BlacklistedKey.Replace("-", ""));
            // The stored blacklisted key gives 2, not the 1 of a bad signature. TryLoad still
            // hands out the license, while CheckLicense refuses it.
            Assert.Equal(2, manager.TryLoad(out License license));
            Assert.NotNull(license);
            Assert.False(manager.CheckLicense());
        }

        [Fact]
        public void Base32DecodingFollowsTheAlphabetAndRefusesOtherCharacters()
        {
            var decoder = new Base32Decoder();
            // Uses the standard Base32 alphabet with upper-case letters and digits 2 to 7. The
            // digit 8 and lower-case letters throw ArgumentException.
            Assert.Equal("foobar", Encoding.ASCII.GetString(decoder.Decode("MZXW6YTBOI")));
            Assert.Throws<ArgumentException>(() => decoder.Decode("MZXW6YTB8"));
            Assert.Throws<ArgumentException>(() => decoder.Decode("mzxw6ytb"));
        }

        [Fact]
        public void UnpermutingIsAPermutationFixedByTheSeed()
        {
            // The Base32 alphabet is passed through the permuter built from a seed.
            List<char> Unpermute(int seed) => new ArrayPermuter(seed).Convert("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".ToList()).ToList();

            // The output keeps the same characters in a new order, and the same seed always gives
            // the same order while another seed gives a different one.
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".OrderBy(c => c), Unpermute(895521390).OrderBy(c => c));
            Assert.NotEqual("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567", new string(Unpermute(895521390).ToArray()));
            Assert.Equal(Unpermute(895521390), Unpermute(895521390));
            Assert.NotEqual(Unpermute(895521390), Unpermute(7));
        }

        [Fact]
        public void TheFiguresAreReadFromTheKeysBytes()
        {
            var license = new License(new byte[] { 0x01, 0x02, 0x00, 0x00, 0x00, 0x01, 0x00, 0x03, 0x05, 0x00 }, "ABCDEFG", false);
            // 513 is 0x01 + 0x02 × 256, so CustomerID comes from the first two bytes read low byte
            // first. The other figures come from later bytes.
            Assert.Equal(513, license.CustomerID);
            Assert.Equal(1, license.FeatureFlags);
            Assert.Equal(3, license.InstanceCount);
            Assert.Equal(5, license.NumericalValue);
        }
    }
}
