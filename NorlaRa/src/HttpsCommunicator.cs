/*
 * All five public calls go through Post, which sends serial, hardware ID and product as form
 * fields in a POST to BaseURL plus a fixed call name, then decodes the reply bytes as UTF-8.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace NorlaRa
{
    /// <summary>
    /// Sendet die Werte an den Lizenzserver, eine Adresse je Aufruf unter BaseURL, und gibt die
    /// Antwort als Text zurueck. Ohne Verbindung kommt eine WebException.
    /// </summary>
    public static class HttpsCommunicator
    {
        /// <summary>
        /// The call name is appended without a separator, so BaseURL must end with a slash; the
        /// property is static, so setting it changes every later call.
        /// </summary>
        public static string BaseURL { get; set; } = "https://licence.vendor.example/api/";

        public static string CheckSubscription(string serial, string hardwareId, string program)
        {
            return Post("checksubscription", serial, hardwareId, program);
        }

        public static string CancelSubscription(string serial, string hardwareId, string program)
        {
            return Post("cancelsubscription", serial, hardwareId, program);
        }

        public static string GetLicenseServerResponse(string serial, string hardwareId, string product)
        {
            return Post("activate", serial, hardwareId, product);
        }

        public static string GetExpireHashResponse(string serial, string hardwareId, string product)
        {
            return Post("expirehash", serial, hardwareId, product);
        }

        public static string GetHasActiveServiceContract(string serial, string hardwareId)
        {
            // The service-contract call takes no product and sends an empty product field.
            return Post("servicecontract", serial, hardwareId, "");
        }

        private static string Post(string call, string serial, string hardwareId, string product)
        {
            // A new WebClient is created and disposed for each call, and all three fields are
            // always sent, even when empty.
            using (WebClient client = new WebClient())
            {
                var values = new NameValueCollection
                {
                    { "serial", serial },
                    { "hardwareid", hardwareId },
                    { "product", product }
                };
                return Encoding.UTF8.GetString(client.UploadValues(BaseURL + call, values));
            }
        }
    }
}
