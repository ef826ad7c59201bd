// Stand-in for the Graph API of an Exchange Online mailbox, which can't be had here. It keeps
// the mailbox in a folder: drafts/<id>.json and sent/<id>.json, each message as Graph's JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public class GraphServer : LoopbackServer
    {
        private class Upload
        {
            public string MessageId;
            public JObject Item;
            public byte[] Data;
            public long Received;
            public DateTime Expires;
        }

        private readonly string _drafts;
        private readonly string _sent;
        private readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();

        /// <summary>
        /// How long an upload session takes ranges; a range after that is refused.
        /// </summary>
        public TimeSpan UploadSessionLifetime { get; set; } = TimeSpan.FromMinutes(15);

        public GraphServer(int port, string folder) : base(port)
        {
            _drafts = Directory.CreateDirectory(Path.Combine(folder, "drafts")).FullName;
            _sent = Directory.CreateDirectory(Path.Combine(folder, "sent")).FullName;
        }

        protected override void Handle(HttpListenerContext context, byte[] bytes)
        {
            string body = Encoding.UTF8.GetString(bytes);
            string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string method = context.Request.HttpMethod;
            if (segments[0] == "upload" && segments.Length == 2 && method == "PUT")
            {
                PutRange(context, segments[1], bytes);
                return;
            }

            string user = SignedInUser(context.Request.Headers["Authorization"]);
            if (user == null)
            {
                Error(context, 401, "InvalidAuthenticationToken", "Access token is empty or invalid.");
                return;
            }
            // Only segments after me are routed; a path without a me segment is treated like /me
            // itself, so GET answers with the signed-in user and other methods get 400, whereas
            // Graph also serves /users/{id} paths.
            string[] path = segments.SkipWhile(s => s != "me").Skip(1).ToArray();
            string route = method + " " + string.Join("/", path.Select((s, i) => i == 1 ? "{id}" : s));
            string id = path.Length > 1 ? Uri.UnescapeDataString(path[1]) : Guid.NewGuid().ToString("N");
            string draftPath = Path.Combine(_drafts, id + ".json");
            if (path.Length > 1 && !File.Exists(draftPath))
            {
                Error(context, 404, "ErrorItemNotFound", "The specified object was not found in the store.");
                return;
            }

            switch (route)
            {
                case "GET ":
                    // Answers with only userPrincipalName, mail and displayName, all set to the
                    // token's user, where Graph returns the profile stored for the account.
                    Answer(context, 200, new JObject { ["userPrincipalName"] = user, ["mail"] = user, ["displayName"] = user }.ToString());
                    break;
                case "POST messages":
                    JObject message = JObject.Parse(body);
                    message["id"] = id;
                    File.WriteAllText(draftPath, message.ToString());
                    Answer(context, 201, message.ToString());
                    break;
                case "POST messages/{id}/attachments":
                    Answer(context, 201, AddAttachment(draftPath, JObject.Parse(body)).ToString());
                    break;
                case "POST messages/{id}/attachments/createUploadSession":
                    JObject item = (JObject)JObject.Parse(body).GetValue("AttachmentItem", StringComparison.OrdinalIgnoreCase);
                    var upload = new Upload { MessageId = id, Item = item, Data = new byte[(long)item["size"]], Expires = DateTime.UtcNow + UploadSessionLifetime };
                    string session = Guid.NewGuid().ToString("N");
                    _uploads[session] = upload;
                    Answer(context, 201, new JObject { ["uploadUrl"] = Prefix + "upload/" + session, ["expirationDateTime"] = upload.Expires.ToString("o"), ["nextExpectedRanges"] = new JArray("0-") }.ToString());
                    break;
                case "POST messages/{id}/send":
                    File.Move(draftPath, Path.Combine(_sent, id + ".json"));
                    Answer(context, 202, "");
                    break;
                case "DELETE messages/{id}":
                    File.Delete(draftPath);
                    Answer(context, 204, "");
                    break;
                default:
                    Error(context, 400, "BadRequest", "Unsupported request " + route);
                    break;
            }
        }

        /// <summary>
        /// Takes the bytes of one Content-Range, which must follow the bytes already received;
        /// the attachment is added to the draft once all its bytes are in.
        /// </summary>
        private void PutRange(HttpListenerContext context, string session, byte[] bytes)
        {
            Upload upload;
            if (!_uploads.TryGetValue(session, out upload))
            {
                Error(context, 404, "ErrorItemNotFound", "The upload session does not exist.");
                return;
            }
            if (DateTime.UtcNow >= upload.Expires)
            {
                _uploads.Remove(session);
                Error(context, 400, "ErrorUploadSessionExpired", "The upload session has expired.");
                return;
            }
            string[] range = (context.Request.Headers["Content-Range"] ?? "").Replace("bytes ", "").Split('-', '/');
            long first, last, total;
            if (range.Length != 3 || !long.TryParse(range[0], out first) || !long.TryParse(range[1], out last) || !long.TryParse(range[2], out total)
                || first != upload.Received || last - first + 1 != bytes.Length || total != upload.Data.Length || last >= total)
            {
                Error(context, 416, "InvalidRange", "The Content-Range does not continue the upload at byte " + upload.Received + ".");
                return;
            }
            Buffer.BlockCopy(bytes, 0, upload.Data, (int)first, bytes.Length);
            upload.Received = last + 1;
            if (upload.Received < total)
            {
                Answer(context, 200, new JObject { ["expirationDateTime"] = upload.Expires.ToString("o"), ["nextExpectedRanges"] = new JArray(upload.Received + "-") }.ToString());
                return;
            }
            _uploads.Remove(session);
            AddAttachment(Path.Combine(_drafts, upload.MessageId + ".json"), new JObject
            {
                ["@odata.type"] = "#microsoft.graph.fileAttachment",
                ["name"] = upload.Item["name"],
                ["contentType"] = upload.Item["contentType"],
                ["size"] = total,
                ["contentBytes"] = Convert.ToBase64String(upload.Data)
            });
            Answer(context, 201, "");
        }

        private static JObject AddAttachment(string draftPath, JObject attachment)
        {
            JObject message = JObject.Parse(File.ReadAllText(draftPath));
            attachment["id"] = Guid.NewGuid().ToString("N");
            if (message["attachments"] == null)
            {
                message["attachments"] = new JArray();
            }
            ((JArray)message["attachments"]).Add(attachment);
            File.WriteAllText(draftPath, message.ToString());
            return attachment;
        }

        /// <summary>
        /// The user that the bearer token names; the sign-in stand-in issues unsigned JWTs.
        /// </summary>
        private static string SignedInUser(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer "))
            {
                return null;
            }
            try
            {
                string payload = authorization.Substring(7).Split('.')[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["preferred_username"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void Error(HttpListenerContext context, int status, string code, string message)
        {
            Answer(context, status, new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString());
        }
    }
}
