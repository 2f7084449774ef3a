/*
 * These tests drive the registration calls first against a local HTTP listener that refuses every
 * request, then against a port where nothing listens. Each test sets the static service address
 * before any call, so the shared proxy points at that test's endpoint. The error list is cleared
 * first, so the refusal message found later can only come from this run. The first test needs the
 * connect-and-version call to succeed before set_version, upload_registration and deactivate are
 * exercised.
 */
using SollaTra.Common;
using SollaTra.SeltevanRegistration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SollaTra.Tests
{
    /// <summary>
    /// Registration as the Register window makes it, against the licence server stand-in, which
    /// refuses everything.
    /// </summary>
    public class RegistrationTests
    {
        private static string freeAddress()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return string.Format("http://127.0.0.1:{0}/SeltevanRegistration/", port);
        }

        [Fact]
        public void RegisteringAndDeactivatingAreRefusedAndTheProgramStaysATrial()
        {
            string address = freeAddress();
            using (HttpListener server = LicenceServer.RefusingLicenceServer.Start(address))
            {
                SeltevanWCFclass.serviceAddress = address;
                OFDRerrors.clear_errors();
                // A non-null result shows the connection itself succeeded even though the server
                // refuses registrations.
                Registration._MachineProductUsage = SeltevanWCFclass.test_and_reset_proxy_and_get_latest_version_with_machine(FingerPrint.Value(), "GOFR", "sampleuser", Registration._assemblyVersion, Registration._PGexiskey);
                Assert.NotNull(Registration._MachineProductUsage);
                Registration.set_version(true).Wait();
                Assert.Null(Registration._registration);

                SeltevanWCFclass.test_and_reset_proxy();
                Registration.upload_registration(new seltevan_product_registration() { seltevan_key = "ABCD-EFGH", first_name = "Ann", last_name = "Lee", email_address = "ann@example.com" }, true, false).Wait();
                // A refused upload must leave the registration id at 0 and record the server's
                // reason in the error list.
                Assert.Equal(0, Registration._PGregistrationid);
                Assert.Contains(OFDRerrors.errorlist, e => e.Contains("Registration refused: refused"));
                Assert.NotEqual("ok", Registration.getDomainSerialNumber("ann@example.com"));

                Assert.False(Registration.deactivate(true));
                Assert.Equal(0, Registration._PGregistrationid);
            }
        }

        [Fact]
        public void WithoutTheServerThereIsNoConnection()
        {
            SeltevanWCFclass.serviceAddress = freeAddress();
            // With nothing listening on the port, the call returns null and leaves no proxy
            // behind.
            Assert.Null(SeltevanWCFclass.test_and_reset_proxy_and_get_latest_version_with_machine(FingerPrint.Value(), "GOFR", "sampleuser", Registration._assemblyVersion, ""));
            Assert.Null(SeltevanWCFclass.proxy);
        }
    }
}
