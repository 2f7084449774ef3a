using SollaTra.SeltevanRegistration;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace SollaTra.Common
{
    /// <summary>
    /// The licence state of the program, as the licence server gives it. It starts unregistered:
    /// a registration id below 1 is the trial, and only the server's answer to a registration
    /// changes it.
    /// </summary>
    public static class Registration
    {
        public const string ProductCode = "GOFR";

        public static int _PGregistrationid = 0;
        /// <summary>
        /// The edition registered: "GOFRL" is the lite edition.
        /// </summary>
        public static string _PGexisProduct = ProductCode;
        public static string _PGexiskey = "";
        public static seltevan_product_registration _registration = null;
        public static MachineProductUsage _MachineProductUsage = null;
        public static bool _isThisAsiteLicense = false;
        public static bool _wordInstalled = false;
        public static string _assemblyVersion = typeof(Registration).Assembly.GetName().Version.ToString();
        public static string _displayProgramName = "SollaTra";

        /// <summary>
        /// Asks the server for the registration of the stored key on this machine. An answer
        /// that is no registration leaves the program as it is.
        /// </summary>
        public static Task set_version(bool online)
        {
            if (online && SeltevanWCFclass.proxy != null)
            {
                string answer = SeltevanWCFclass.proxy.SeltevanWS_get_product_registration(_PGexiskey, _PGregistrationid);
                seltevan_product_registration registration = fromJson(answer);
                if (registration != null && !string.IsNullOrEmpty(registration.seltevan_key))
                {
                    _registration = registration;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the server to mail the activation code of the site licence registered to the
        /// address; "ok" when it did.
        /// </summary>
        public static string getDomainSerialNumber(string email)
        {
            SeltevanWCFclass.test_and_reset_proxy();
            if (SeltevanWCFclass.proxy == null) return "No connection to the registration server.";
            return SeltevanWCFclass.proxy.getDomainRegistrationByEmail(email);
        }

        /// <summary>
        /// Registers the product on this machine. The server answers with the registration id
        /// (above 0) when it accepts the key; any other answer leaves the program unregistered.
        /// </summary>
        public static Task upload_registration(seltevan_product_registration registration, bool online, bool siteLicense)
        {
            if (!online || SeltevanWCFclass.proxy == null) return Task.CompletedTask;
            string request = toJson(registration);
            string answer = siteLicense ? SeltevanWCFclass.proxy.SeltevanWS_register_product_with_site(request, ProductCode)
                : SeltevanWCFclass.proxy.SeltevanWS_register_product(request, ProductCode);
            int id;
            if (int.TryParse(answer, out id) && id > 0)
            {
                _PGregistrationid = id;
                _PGexiskey = registration.seltevan_key;
                _registration = registration;
                _isThisAsiteLicense = siteLicense;
            }
            else
            {
                OFDRerrors.error_handler(string.Format("Registration refused: {0}", answer));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Releases this machine's registration; true when the server confirms ("ok").
        /// </summary>
        public static bool deactivate(bool online)
        {
            if (!online || SeltevanWCFclass.proxy == null) return false;
            string answer = SeltevanWCFclass.proxy.SeltevanWS_deauthorize_product(toJson(_registration ?? new seltevan_product_registration() { seltevan_key = _PGexiskey }), ProductCode);
            if (answer != "ok")
            {
                OFDRerrors.error_handler(string.Format("Deactivation refused: {0}", answer));
                return false;
            }
            _PGregistrationid = 0;
            _PGexiskey = "";
            _registration = null;
            _isThisAsiteLicense = false;
            return true;
        }

        /// <summary>
        /// Tells the user that this edition does not offer the capability (or, as a warning, shows
        /// the capability text itself).
        /// </summary>
        public static void showNotSupportedWarning(string capability, bool warning, double top, double left)
        {
            new NotSupportedInThisVersion(capability, warning) { WindowStartupLocation = System.Windows.WindowStartupLocation.Manual, Top = top + 40, Left = left + 40 }.Show();
        }

        private static string toJson(seltevan_product_registration registration)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(seltevan_product_registration)).WriteObject(stream, registration);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static seltevan_product_registration fromJson(string json)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json ?? "")))
                {
                    return (seltevan_product_registration)new DataContractJsonSerializer(typeof(seltevan_product_registration)).ReadObject(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
