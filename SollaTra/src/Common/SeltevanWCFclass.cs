using SollaTra.SeltevanRegistration;
using System;
using System.Configuration;
using System.ServiceModel;

namespace SollaTra.Common
{
    /// <summary>
    /// The connection to the licence server through SeltevanRegistrationClient.
    /// </summary>
    public static class SeltevanWCFclass
    {
        public const string EndpointConfigurationName = "BasicHttpBinding_ISeltevanRegistration";

        /// <summary>
        /// The server's address: the appSettings entry of the endpoint (App.config).
        /// </summary>
        public static string serviceAddress = ConfigurationManager.AppSettings[EndpointConfigurationName];

        /// <summary>
        /// The client, or null when the server could not be reached.
        /// </summary>
        public static SeltevanRegistrationClient proxy = null;

        /// <summary>
        /// Makes a new client and checks that the server answers; proxy stays null when it does
        /// not.
        /// </summary>
        public static void test_and_reset_proxy()
        {
            try
            {
                SeltevanRegistrationClient client = new SeltevanRegistrationClient(EndpointConfigurationName, new EndpointAddress(serviceAddress));
                client.test_wcf_service(Registration.ProductCode);
                proxy = client;
            }
            catch (Exception e)
            {
                OFDRerrors.error_handler(string.Format("The registration server could not be reached: {0}", e.Message));
                proxy = null;
            }
        }

        /// <summary>
        /// Connects and reports this machine's use of the product (fingerprint, product, user,
        /// version and key); null when the server cannot be reached.
        /// </summary>
        public static MachineProductUsage test_and_reset_proxy_and_get_latest_version_with_machine(string fingerPrint, string product, string user, string version, string key)
        {
            test_and_reset_proxy();
            if (proxy == null) return null;
            proxy.getMachineExpirationDateAndVersion3(string.Join("|", fingerPrint, product, user, version, key));
            return new MachineProductUsage();
        }
    }
}
