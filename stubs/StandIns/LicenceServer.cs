// Stand-in for the vendor's licence server, which can't be had here. It always refuses: every
// call is answered with the refusal that NorlaRaControl reads, the SHA-512 hex of "failed@" and
// the hardware id that the call sent. It grants nothing, and no setting changes that.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace StandIns
{
    public class LicenceServer : LoopbackServer
    {
        public LicenceServer(int port) : base(port) { }

        protected override void Handle(HttpListenerContext context, byte[] body)
        {
            string hardwareId = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body))["hardwareid"] ?? "";
            using (var sha = SHA512.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes("failed@" + hardwareId));
                Answer(context, 200, BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant());
            }
        }
    }
}
