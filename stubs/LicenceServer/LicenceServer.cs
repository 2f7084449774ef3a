// Stand-in for the licence server of SollaTra's registration (the SeltevanRegistration service),
// which cannot be had. It answers every operation that SeltevanRegistrationClient sends (SOAP 1.1
// over HTTP, basicHttpBinding) with a refusal: nothing is registered, no key is accepted, no
// expiry is extended. Run it with: dotnet run --project stubs/LicenceServer [address]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LicenceServer
{
    public static class RefusingLicenceServer
    {
        public const string DefaultAddress = "http://localhost:8733/SeltevanRegistration/";

        // The operations whose answer is a data contract rather than a string.
        private static readonly string[] contractOperations = { "GetDataUsingDataContract", "SeltevanWS_Get_us_states", "SeltevanWS_Get_world_countries",
            "SeltevanWS_placeholder", "SeltevanWS_placeholderForMachine", "SeltevanWS_placeholderForError" };

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : DefaultAddress;
            using (HttpListener listener = Start(address))
            {
                Console.WriteLine("Licence server stand-in refusing at {0}", address);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Listens at the address (an http:// prefix ending in "/") until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string address)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Task.Run(() => serve(listener));
            return listener;
        }

        private static void serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (StreamReader request = new StreamReader(context.Request.InputStream)) request.ReadToEnd();
                string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
                string operation = action.Substring(action.LastIndexOf('/') + 1);
                byte[] answer = Encoding.UTF8.GetBytes(refusal(operation));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The reply to an operation: "refused", or no data for an operation that answers with a
        /// data contract.
        /// </summary>
        private static string refusal(string operation)
        {
            string result = Array.IndexOf(contractOperations, operation) >= 0
                ? string.Format("<{0}Result i:nil=\"true\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"/>", operation)
                : string.Format("<{0}Result>refused</{0}Result>", operation);
            return string.Format("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><{0}Response xmlns=\"http://tempuri.org/\">{1}</{0}Response></s:Body></s:Envelope>",
                operation, result);
        }
    }
}
