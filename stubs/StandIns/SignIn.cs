// Stand-in for Microsoft's sign-in service, which is not rebuilt: it signs a user in with any
// password, writing the token cache file that GraphManager reads. An MSAL public client with
// GraphManager's client id and scopes sends its requests to a handler here, which answers
// instance discovery, user realm and token requests itself. The interactive sign-in is not here.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using dordaVik;
using dordaVik.Helper;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class SignIn
    {
        public static async Task<string> SignInAsync(string user, string password)
        {
            string clientId = (string)typeof(GraphManager).GetField("ClientId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            IPublicClientApplication app = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority("https://login.microsoftonline.com/common", true)
                .WithHttpClientFactory(new HandlerFactory())
                .Build();
            TokenCacheHelper.EnableSerialization(app.UserTokenCache);
            AuthenticationResult result = await app.AcquireTokenByUsernamePassword(new[] { "mail.readwrite", "mail.send" }, user, password).ExecuteAsync();
            return result.Account.Username;
        }

        private class HandlerFactory : IMsalHttpClientFactory
        {
            public HttpClient GetHttpClient()
            {
                return new HttpClient(new SignInHandler());
            }
        }

        private class SignInHandler : HttpMessageHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                string host = request.RequestUri.Host;
                string path = request.RequestUri.AbsolutePath;
                JObject answer;
                if (path.EndsWith("/discovery/instance"))
                {
                    answer = new JObject
                    {
                        ["tenant_discovery_endpoint"] = "https://" + host + "/common/v2.0/.well-known/openid-configuration",
                        ["api-version"] = "1.1",
                        ["metadata"] = new JArray(new JObject { ["preferred_network"] = host, ["preferred_cache"] = host, ["aliases"] = new JArray(host) })
                    };
                }
                else if (path.Contains("/userrealm/"))
                {
                    // Every domain is answered as a managed one, so MSAL goes on to the password
                    // request; Microsoft's service answers Federated or Unknown for domains it
                    // does not manage.
                    answer = new JObject
                    {
                        ["ver"] = "1.0",
                        ["account_type"] = "Managed",
                        ["domain_name"] = Uri.UnescapeDataString(path.Split('/').Last()).Split('@').Last(),
                        ["cloud_instance_name"] = "microsoftonline.com",
                        ["cloud_audience_urn"] = "urn:federation:MicrosoftOnline"
                    };
                }
                else if (path.EndsWith("/oauth2/v2.0/token"))
                {
                    var form = HttpUtility.ParseQueryString(await request.Content.ReadAsStringAsync());
                    string user = form["username"];
                    string userId = GuidOf(user);
                    // The tenant id here is a hash of the mail domain, so all users of one domain
                    // share a tenant; Microsoft's service assigns tenant ids that do not come from
                    // names.
                    string tenantId = GuidOf(user.Split('@').Last());
                    string scope = string.Join(" ", form["scope"].Split(' ').Except(new[] { "openid", "profile", "offline_access" }));
                    var claims = new JObject { ["tid"] = tenantId, ["oid"] = userId, ["sub"] = userId, ["preferred_username"] = user, ["name"] = user };
                    var idClaims = new JObject(claims) { ["aud"] = form["client_id"], ["iss"] = "https://" + host + "/" + tenantId + "/v2.0", ["ver"] = "2.0" };
                    var accessClaims = new JObject(claims) { ["aud"] = "https://graph.microsoft.com", ["scp"] = scope };
                    answer = new JObject
                    {
                        ["token_type"] = "Bearer",
                        ["scope"] = scope,
                        ["expires_in"] = 90 * 24 * 3600,
                        ["ext_expires_in"] = 90 * 24 * 3600,
                        ["access_token"] = Jwt(accessClaims),
                        ["refresh_token"] = Guid.NewGuid().ToString("N"),
                        ["id_token"] = Jwt(idClaims),
                        ["client_info"] = Base64Url(new JObject { ["uid"] = userId, ["utid"] = tenantId }.ToString())
                    };
                }
                else
                {
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer.ToString(), Encoding.UTF8, "application/json") };
            }
        }

        /// <summary>
        /// An unsigned token: header, claims and an empty signature.
        /// </summary>
        private static string Jwt(JObject claims)
        {
            return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(claims.ToString()) + ".";
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The same name always gives the same id, so a user signed in twice is one account.
        /// </summary>
        private static string GuidOf(string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()))).ToString();
            }
        }
    }
}
