// Stand-in for the Microsoft Graph client library of the 1.x-3.x API (not served here): the
// client and the request chains that GraphManager writes, sending JSON over HTTP to the Graph
// base address. GRAPH_BASE_URL points that address at another server, such as the stand-in.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> _authenticate;

        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticate)
        {
            _authenticate = authenticate;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            return _authenticate(request);
        }
    }

    public interface IHttpProvider
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }

    /// <summary>
    /// Sends a request to the Graph base address; an error status raises an exception with the
    /// code and message of Graph's error body.
    /// </summary>
    public class HttpProvider : IHttpProvider
    {
        public const string DefaultBaseUrl = "https://graph.microsoft.com/v1.0";

        private static readonly HttpClient Client = new HttpClient();

        public static string BaseUrl
        {
            get { return (Environment.GetEnvironmentVariable("GRAPH_BASE_URL") ?? DefaultBaseUrl).TrimEnd('/'); }
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            string url = request.RequestUri.ToString();
            if (url.StartsWith(DefaultBaseUrl, StringComparison.OrdinalIgnoreCase))
            {
                request.RequestUri = new Uri(BaseUrl + url.Substring(DefaultBaseUrl.Length));
            }
            HttpResponseMessage response = await Client.SendAsync(request);
            // An error status throws InvalidOperationException in this stub, carrying Graph's
            // error code and message when the body parses, unlike the Graph library, which throws
            // ServiceException.
            if (!response.IsSuccessStatusCode)
            {
                string body = await response.Content.ReadAsStringAsync();
                string message = (int)response.StatusCode + " " + response.ReasonPhrase;
                try
                {
                    JToken error = JObject.Parse(body)["error"];
                    message = error["code"] + ": " + error["message"];
                }
                catch (JsonException) { }
                throw new InvalidOperationException(message);
            }
            return response;
        }
    }

    public interface IGraphServiceClient
    {
        GraphRequestBuilder Me { get; }
        IAuthenticationProvider AuthenticationProvider { get; }
        IHttpProvider HttpProvider { get; }
    }

    public class GraphServiceClient : IGraphServiceClient
    {
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) }
        };

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
        {
            AuthenticationProvider = authenticationProvider;
            HttpProvider = new HttpProvider();
        }

        public IAuthenticationProvider AuthenticationProvider { get; }
        public IHttpProvider HttpProvider { get; }

        public GraphRequestBuilder Me
        {
            get { return new GraphRequestBuilder(this, Microsoft.Graph.HttpProvider.DefaultBaseUrl + "/me"); }
        }

        internal async Task<T> SendAsync<T>(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            }
            await AuthenticationProvider.AuthenticateRequestAsync(request);
            HttpResponseMessage response = await HttpProvider.SendAsync(request);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync(), JsonSettings);
        }
    }

    public class GraphRequestBuilder
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal GraphRequestBuilder(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public GraphRequestBuilder Messages { get { return new GraphRequestBuilder(_client, _url + "/messages"); } }

        public GraphRequestBuilder this[string id] { get { return new GraphRequestBuilder(_client, _url + "/" + Uri.EscapeDataString(id)); } }

        public GraphRequestBuilder Attachments { get { return new GraphRequestBuilder(_client, _url + "/attachments"); } }

        public GraphRequestBuilder Send()
        {
            return new GraphRequestBuilder(_client, _url + "/send");
        }

        public UploadSessionRequest CreateUploadSession(AttachmentItem attachmentItem)
        {
            return new UploadSessionRequest(_client, _url + "/createUploadSession", attachmentItem);
        }

        public GraphRequest Request()
        {
            return new GraphRequest(_client, _url);
        }
    }

    public class GraphRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal GraphRequest(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public Task<T> AddAsync<T>(T item)
        {
            return _client.SendAsync<T>(HttpMethod.Post, _url, item);
        }

        public Task PostAsync()
        {
            return _client.SendAsync<object>(HttpMethod.Post, _url, null);
        }

        public Task DeleteAsync()
        {
            return _client.SendAsync<object>(HttpMethod.Delete, _url, null);
        }
    }

    public class UploadSessionRequest
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        private readonly AttachmentItem _item;

        internal UploadSessionRequest(GraphServiceClient client, string url, AttachmentItem item)
        {
            _client = client;
            _url = url;
            _item = item;
        }

        public UploadSessionRequest Request()
        {
            return this;
        }

        public Task<UploadSession> PostAsync()
        {
            return _client.SendAsync<UploadSession>(HttpMethod.Post, _url, new { AttachmentItem = _item });
        }
    }
}
