using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using dordaVik;
using dordaVik.Data;
using dordaVik.Type;
using Newtonsoft.Json.Linq;
using StandIns;
using talnoTo.Data;
using talnoTo.Types;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GraphManager sends into the Graph stand-in's mailbox, the user signed in by the sign-in
    /// stand-in.
    /// </summary>
    public class MailTests : TestEnvironment, IDisposable
    {
        private const string User = "anna@example.org";
        private readonly string _mailbox;
        private readonly GraphServer _server;

        public MailTests()
        {
            // A new folder per test instance keeps the messages of different tests apart.
            _mailbox = Path.Combine(DataHome, "mailbox-" + Guid.NewGuid().ToString("N"));
            _server = new GraphServer(FreePort(), _mailbox);
            // The environment variable is process-wide, which is why Dispose sets it back to null.
            Environment.SetEnvironmentVariable("GRAPH_BASE_URL", _server.Prefix + "v1.0");
            SignIn.SignInAsync(User, "any password").GetAwaiter().GetResult();
        }

        private static GraphManager Manager(ConfigData config)
        {
            // Tolerant parsing means unreadable fields in the mail data are kept or skipped
            // instead of thrown.
            return new GraphManager(config, new EMailData(EmailDataParserStrictMode.Tolerant));
        }

        private JObject[] Folder(string name)
        {
            return Directory.GetFiles(Path.Combine(_mailbox, name)).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();
        }

        private static string Addresses(JToken recipients)
        {
            return string.Join(";", recipients.Select(r => (string)r["emailAddress"]["address"]));
        }

        /// <summary>
        /// Builds the same base64 mail-data JSON that EMailData reads. A null recips gives no
        /// recipient; otherwise there is one To recipient named Bob. Each file gets its own file
        /// name as FileName.
        /// </summary>
        private static string MailDataFile(string dir, string recips, params string[] files)
        {
            Func<string, string> b64 = s => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
            var json = new JObject
            {
                ["Subject"] = b64("Bericht"),
                ["NoteText"] = b64("Anbei"),
                ["Recips"] = recips == null ? new JArray() : new JArray(new JObject { ["Address"] = b64(recips), ["Name"] = b64("Bob"), ["RecipClass"] = "1" }),
                ["Files"] = new JArray(files.Select(f => new JObject { ["PathName"] = b64(f), ["FileName"] = b64(Path.GetFileName(f)) }))
            };
            string path = Path.Combine(dir, "mail.json");
            File.WriteAllText(path, json.ToString());
            return path;
        }

        [Fact]
        public void AMailtoLinkIsSentAtOnceWithEncodedValuesWhole()
        {
            var config = new ConfigData { SendOption = SendOption.Instant, UseCustomFromAddress = true, FromAdress = "team@example.org" };
            // The link has two To addresses separated by a semicolon, an encoded @ in cc, a
            // subject whose %26 must not split the query, and a body containing =. The second
            // mailto argument is expected to be ignored.
            string link = "mailto:bob@example.org;carl@example.org?cc=cc%40example.org&bcc=bcc@example.org&subject=Tom%20%26%20Jerry%3F&body=a=b";

            Manager(config).SendMailFromMAILTOAsync(new List<string> { "-mailto", link, "mailto:other@example.org" }).GetAwaiter().GetResult();

            // Instant sending is expected to leave no draft behind and to use the custom From
            // address.
            JObject sent = Folder("sent").Single();
            Assert.Empty(Folder("drafts"));
            Assert.Equal("bob@example.org;carl@example.org", Addresses(sent["toRecipients"]));
            Assert.Equal("cc@example.org", Addresses(sent["ccRecipients"]));
            Assert.Equal("bcc@example.org", Addresses(sent["bccRecipients"]));
            Assert.Equal("Tom & Jerry?", (string)sent["subject"]);
            Assert.Equal("a=b", (string)sent["body"]["content"]);
            Assert.Equal("team@example.org", (string)sent["from"]["emailAddress"]["address"]);
        }

        [Fact]
        public void ADraftIsStoredForOpenDraftAndForAMailWithoutTo()
        {
            // The test expects a Win32Exception only after the draft has been stored.
            Assert.Throws<Win32Exception>(() => Manager(new ConfigData { SendOption = SendOption.OpenDraft })
                .SendMailFromMAILTOAsync(new List<string> { "mailto:bob@example.org?subject=Entwurf" }).GetAwaiter().GetResult());
            Assert.Equal("Entwurf", (string)Folder("drafts").Single()["subject"]);

            // The mail-data file lies in the mailbox root, which Folder never reads. Without any
            // To recipient, even instant sending is expected to store a draft and throw, so drafts
            // holds two messages and sent none.
            string mailData = MailDataFile(_mailbox, null);
            Assert.Throws<Win32Exception>(() => Manager(new ConfigData { SendOption = SendOption.Instant }).SendMailFromJsonFileAsync(mailData, s => { }).GetAwaiter().GetResult());
            Assert.Equal(2, Folder("drafts").Length);
            Assert.Empty(Folder("sent"));
        }

        [Fact]
        public void DelayedSendingSetsTheDeferredSendTime()
        {
            // The clock time lies one hour in the past, so the next occurrence is tomorrow: at
            // 14:00 now, 13:00 gives 13:00 the next day, within a day after before and at the same
            // local time of day.
            DateTime clockTime = DateTime.Now.AddHours(-1);
            var config = new ConfigData { SendOption = SendOption.InstandDelayed, DelayOption = DelayOption.ClockTime, SendDelayedClockTime = clockTime };
            Manager(config).SendMailFromMAILTOAsync(new List<string> { "mailto:bob@example.org" }).GetAwaiter().GetResult();
            // The same config is reused with a delay of 1 hour 30 minutes, so the send time must
            // fall 90 minutes after the call, between the two bounds taken around it.
            config.DelayOption = DelayOption.TimeSpan;
            config.SendDelayedHour = 1;
            config.SendDelayedMinutes = 30;
            DateTime before = DateTime.UtcNow;
            Manager(config).SendMailFromMAILTOAsync(new List<string> { "mailto:carl@example.org" }).GetAwaiter().GetResult();

            Func<string, DateTime> sendTime = to =>
            {
                // Each sent message is found by its To address and must carry exactly one extended
                // property with this id, whose value is the send time in UTC.
                JToken property = Folder("sent").Single(m => Addresses(m["toRecipients"]) == to)["singleValueExtendedProperties"].Single();
                Assert.Equal("SystemTime 0x3FEF", (string)property["id"]);
                return (DateTime)property["value"];
            };
            DateTime atClockTime = sendTime("bob@example.org");
            Assert.Equal(DateTimeKind.Utc, atClockTime.Kind);
            Assert.InRange(atClockTime, before, before.AddDays(1));
            Assert.Equal(clockTime.ToString("HH:mm:ss"), atClockTime.ToLocalTime().ToString("HH:mm:ss"));
            Assert.InRange(sendTime("carl@example.org"), before.AddMinutes(90), DateTime.UtcNow.AddMinutes(90));
        }

        [Fact]
        public void AttachmentsArriveWholeSmallDirectlyAndLargeThroughAnUploadSession()
        {
            // A fixed seed gives the same file contents on every run. The 7,000,000-byte file is
            // the one expected to go through an upload session.
            var random = new Random(7);
            var small = new byte[1000];
            var large = new byte[7000000];
            random.NextBytes(small);
            random.NextBytes(large);
            string dir = Directory.CreateDirectory(Path.Combine(_mailbox, "files")).FullName;
            File.WriteAllBytes(Path.Combine(dir, "notiz.txt"), small);
            File.WriteAllBytes(Path.Combine(dir, "bild.png"), large);
            var log = new List<string>();

            Manager(new ConfigData { SendOption = SendOption.Instant })
                .SendMailFromJsonFileAsync(MailDataFile(dir, "bob@example.org", Path.Combine(dir, "notiz.txt"), Path.Combine(dir, "bild.png")), log.Add).GetAwaiter().GetResult();

            JObject sent = Folder("sent").Single();
            Assert.Equal("Bericht", (string)sent["subject"]);
            // Attachments are matched by name and their bytes compared whole after base64
            // decoding. Content types follow the .txt and .png extensions.
            var attachments = sent["attachments"].ToDictionary(a => (string)a["name"]);
            Assert.Equal(small, Convert.FromBase64String((string)attachments["notiz.txt"]["contentBytes"]));
            Assert.Equal("text/plain", (string)attachments["notiz.txt"]["contentType"]);
            Assert.Equal(large, Convert.FromBase64String((string)attachments["bild.png"]["contentBytes"]));
            Assert.Equal("image/png", (string)attachments["bild.png"]["contentType"]);
            // The log callback receives the steps, and the last one is expected to report the
            // send.
            Assert.Equal("Called SendMessageAsync", log.Last());
        }

        [Fact]
        public void ARefusedRangeDeletesTheDraftAndAMissingFileSendsNothing()
        {
            string dir = Directory.CreateDirectory(Path.Combine(_mailbox, "files")).FullName;
            File.WriteAllBytes(Path.Combine(dir, "gross.bin"), new byte[3000000]);
            // A zero lifetime makes the upload session expire at once, so the 3,000,000-byte file
            // is refused.
            _server.UploadSessionLifetime = TimeSpan.Zero;
            var manager = Manager(new ConfigData { SendOption = SendOption.Instant });

            var refused = Assert.Throws<HttpRequestException>(() => manager.SendMailFromJsonFileAsync(MailDataFile(dir, "bob@example.org", Path.Combine(dir, "gross.bin")), s => { }).GetAwaiter().GetResult());
            Assert.Equal("The upload session has expired. (ErrorUploadSessionExpired)", refused.Message);
            // After the refusal the draft is expected to be deleted, not left in drafts.
            Assert.Empty(Folder("drafts"));

            var log = new List<string>();
            // A missing mail-data file is reported once through the log callback instead of being
            // thrown, and nothing is sent.
            manager.SendMailFromJsonFileAsync(Path.Combine(dir, "missing.json"), log.Add).GetAwaiter().GetResult();
            Assert.Equal("FileNotFound '" + Path.Combine(dir, "missing.json") + "'", log.Single());
            Assert.Empty(Folder("sent"));
        }

        [Fact]
        public void LoginCheckAndLogoutWorkOnTheCachedAccount()
        {
            var manager = Manager(new ConfigData());
            var messages = new List<string>();
            // CheckLoginSafeAsync reports through the callback and returns true for the account
            // the constructor signed in.
            Assert.True(manager.CheckLoginSafeAsync(messages.Add).GetAwaiter().GetResult());
            Assert.Equal("Login OK: " + User, messages.Last());
            Assert.True(manager.HasAccountInCacheAsync().GetAwaiter().GetResult());
            Assert.Equal(User, manager.GetAccountNameInCacheAsync().GetAwaiter().GetResult());

            manager.RemoveAccountsFromCacheAsync(messages.Add).GetAwaiter().GetResult();
            Assert.Equal("Benutzer '" + User + "' ist jetzt abgemeldet", messages.Last());
            Assert.False(manager.HasAccountInCacheAsync().GetAwaiter().GetResult());
            Assert.Equal("", manager.GetAccountNameInCacheAsync().GetAwaiter().GetResult());
            // A fresh manager checks the cache again after the logout, so the failure does not
            // rest on the first manager's state.
            Assert.False(Manager(new ConfigData()).CheckLoginSafeAsync(messages.Add).GetAwaiter().GetResult());
            Assert.StartsWith("Login Fehler:", messages.Last());
        }

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("GRAPH_BASE_URL", null);
        }
    }
}
