/*
 * Tests the COM wrappers. One test drives both factories end to end with no stored key. The other
 * raises a key change on a hand-made ILicense and checks that a sink wrapped by ComLicense can
 * cancel it through IsCanceled.
 */
using System;
using System.Collections.Generic;
using Cysaren.Licensing.Com;
using Xunit;

namespace Cysaren.Licensing.Tests
{
    public class ComTests : Sandboxed
    {
        [Fact]
        public void TheComFactoriesServeTheLicenseAndTheNetworkCheck()
        {
            // Clearing any stored key makes Validate report 1 and CustomerID report 0.
            new MachineContext("Cysaren", 1.0m).Delete();
            IComLicenseFactory licenseFactory = new ComLicenseFactory();
            IComLicense license = licenseFactory.CreateLicense();
            var sink = new RecordingSink();
            license.Events = sink;

            Assert.Equal(1, license.Validate());
            Assert.Equal(0, license.CustomerID);
            // A refused key never reaches a key change, so the sink stays empty and the license
            // stays unvalidated.
            license.InstallLicenseKey(LicenseTests.GarbageKey);
            Assert.Empty(sink.Calls);
            Assert.Equal(1, license.Validate());

            IComNetworkCheckFactory networkCheckFactory = new ComNetworkCheckFactory();
            // The using block disposes the server even when an assertion inside it fails.
            using (INetworkCheckServer server = networkCheckFactory.CreateServer())
            {
                server.Start();
                IComNetworkCheckResult result = networkCheckFactory.CreateClient().Check();
                // With no other instance found, Hosts is the empty string and there is no
                // violation.
                Assert.Equal("", result.Hosts);
                Assert.False(result.IsLicenseViolated);
                server.Stop();
            }
        }

        [Fact]
        public void AnEventsSinkCancelsTheKeyChange()
        {
            var wrapped = new RaisingLicense();
            // The sink asks to cancel. The test expects ComLicense to forward the wrapped
            // license's KeyChanging to it and to copy its answer back into the arguments.
            var license = new ComLicense(wrapped) { Events = new RecordingSink { Cancel = true } };
            // The arguments carry a null context, which the sink never reads.
            var change = new CancellableContextEventArgs(null);

            wrapped.RaiseKeyChanging(change);

            Assert.True(change.IsCancelled());
        }

        private sealed class RecordingSink : IComLicenseEvents
        {
            public readonly List<string> Calls = new List<string>();

            public bool Cancel;

            public void KeyChanged(IComLicenseKeyChangedEvent evt)
            {
                Calls.Add("KeyChanged");
            }

            public void KeyChanging(IComLicenseKeyChangingEvent evt)
            {
                Calls.Add("KeyChanging");
                // Copies Cancel on every call, so a sink with Cancel false explicitly leaves the
                // change allowed.
                evt.IsCanceled = Cancel;
            }
        }

        /// <summary>
        /// A license whose key change the test raises itself, as no valid key exists.
        /// </summary>
        private sealed class RaisingLicense : ILicense
        {
            public event EventHandler<ContextEventArgs> KeyChanged;

            public event EventHandler<CancellableContextEventArgs> KeyChanging;

            public void RaiseKeyChanging(CancellableContextEventArgs args)
            {
                // Invokes the event directly, which throws NullReferenceException if nothing has
                // subscribed. The test therefore relies on ComLicense having subscribed.
                KeyChanging(this, args);
            }

            public int CustomerID => 0;
            public int InstanceCount => 0;
            public int FeatureFlags => 0;
            public bool IsPortable => false;
            public string LicenseKey => null;
            public int NumericalValue => 0;
            public string ShortLicenseKey => null;
            /// <summary>
            /// Members the tests do not use throw, so any unexpected call fails the test.
            /// </summary>
            public void CreatePortableLicense(string pLicensePath) => throw new NotSupportedException();
            public int InstallLicenseKey(string pLicenseKey) => throw new NotSupportedException();
            public bool? OpenLicenseKeyDialog() => throw new NotSupportedException();
            public void UninstallLicenseKey() => throw new NotSupportedException();
            public int Validate() => throw new NotSupportedException();
        }
    }
}
