/*
 * Checks how EMailData turns two inputs into a Graph Message, in strict and tolerant mode: a
 * mail-data JSON file whose text fields are base64, and a list of mailto arguments. Each test
 * builds the JSON with B64 and Recip. Parse writes it to mail.json in a fresh temporary folder,
 * parses it and removes the folder again. Recipients are compared as one string of address|name
 * pairs joined by semicolons, so the assertions also fix their order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using dordaVik.Data;
using dordaVik.Type;
using Microsoft.Graph;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class EMailDataTests : TestEnvironment
    {
        /// <summary>
        /// The folder is unique per test because xUnit builds a new instance for each test, so
        /// tests never share or clean up each other's folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "briveZa-maildata-" + Guid.NewGuid().ToString("N"));

        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static JObject Recip(string address, string name, string recipClass)
        {
            return new JObject { ["Address"] = address, ["Name"] = name, ["RecipClass"] = recipClass };
        }

        /// <summary>
        /// The folder is deleted even when parsing throws, so the strict-mode assertions that
        /// expect an exception leave nothing behind either.
        /// </summary>
        private Message Parse(EmailDataParserStrictMode mode, JObject json)
        {
            Directory.CreateDirectory(_dir);
            string path = Path.Combine(_dir, "mail.json");
            File.WriteAllText(path, json.ToString());
            try
            {
                return new EMailData(mode).GetEMailDataFromMAPIDLLJsonFile(path);
            }
            finally
            {
                Directory.Delete(_dir, true);
            }
        }

        private static string Addresses(IEnumerable<Recipient> recipients)
        {
            // A null recipient list would make Select throw, which is why the mailto test checks
            // its nulls directly.
            return string.Join(";", recipients.Select(r => r.EmailAddress.Address + "|" + r.EmailAddress.Name));
        }

        [Fact]
        public void AMailDataFileIsDecodedIntoRecipientsBodyAndAttachments()
        {
            Directory.CreateDirectory(_dir);
            string page = Path.Combine(_dir, "body.HTML");
            string report = Path.Combine(_dir, "report.pdf");
            File.WriteAllText(page, "<p>Hallo</p>");
            File.WriteAllText(report, "%PDF");
            // Classes 1, 2 and 3 are To, Cc and Bcc, and class 0 is expected among To, after the
            // class-1 entry. The last entry holds a name in Address and an address in Name, and
            // the test expects the address from Name for both parts. The HTML page is listed first
            // among the files.
            var json = new JObject
            {
                ["Subject"] = B64("Grüße"),
                ["Recips"] = new JArray(
                    Recip(B64("to@example.org"), B64("To"), "1"),
                    Recip(B64("cc@example.org"), B64("Cc"), "2"),
                    Recip(B64("bcc@example.org"), B64("Bcc"), "3"),
                    Recip(B64("other@example.org"), B64("Other"), "0"),
                    Recip(B64("Max Muster"), B64("max@example.org"), "2")),
                ["Files"] = new JArray(
                    new JObject { ["PathName"] = B64(page) },
                    new JObject { ["PathName"] = B64(report), ["FileName"] = "" })
            };

            Message message = Parse(EmailDataParserStrictMode.Strict, json);

            // The umlauts check that the subject is decoded as UTF-8.
            Assert.Equal("Grüße", message.Subject);
            Assert.Equal("to@example.org|To;other@example.org|Other", Addresses(message.ToRecipients));
            Assert.Equal("cc@example.org|Cc;max@example.org|max@example.org", Addresses(message.CcRecipients));
            Assert.Equal("bcc@example.org|Bcc", Addresses(message.BccRecipients));
            // The body.HTML entry becomes an HTML body rather than an attachment, so only
            // report.pdf remains. Because its FileName is empty, its name comes from PathName, and
            // its type follows the .pdf extension.
            Assert.Equal(BodyType.Html, message.Body.ContentType);
            Assert.Equal("<p>Hallo</p>", message.Body.Content);
            FileAttachment attachment = message.Attachments.Single();
            Assert.Equal("report.pdf", attachment.Name);
            Assert.Equal("application/pdf", attachment.ContentType);
            // The bytes are compared after Parse has deleted the folder, so the attachment content
            // must already have been read while parsing.
            Assert.Equal(Encoding.ASCII.GetBytes("%PDF"), attachment.ContentBytes);
        }

        [Fact]
        public void NoteTextIsTheBodyAndHtmlOnlyWithAnHtmlTag()
        {
            // A body without an HTML tag stays text even with other markup in it. With no Recips
            // or Files, the lists are expected to be empty, not null. In the next case an
            // upper-case HTML tag is enough to make the body HTML.
            Message plain = Parse(EmailDataParserStrictMode.Strict, new JObject { ["NoteText"] = B64("Hallo <b>Welt</b>") });
            Assert.Equal(BodyType.Text, plain.Body.ContentType);
            Assert.Equal("Hallo <b>Welt</b>", plain.Body.Content);
            Assert.Empty(plain.ToRecipients);
            Assert.Empty(plain.Attachments);

            Message html = Parse(EmailDataParserStrictMode.Strict, new JObject { ["NoteText"] = B64("<HTML><body>Hallo</body></HTML>") });
            Assert.Equal(BodyType.Html, html.Body.ContentType);
        }

        [Fact]
        public void StrictModeThrowsWhereTolerantModeSkipsOrKeeps()
        {
            // Both Address and Name are invalid, so strict mode throws with the German message and
            // tolerant mode drops the recipient.
            var badAddress = new JObject { ["Recips"] = new JArray(Recip(B64("nobody"), B64("nobody either"), "1")) };
            Assert.Contains("nobody ist keine gültige E-Mail Adresse", Assert.Throws<InvalidEmailException>(() => Parse(EmailDataParserStrictMode.Strict, badAddress)).Message);
            Assert.Empty(Parse(EmailDataParserStrictMode.Tolerant, badAddress).ToRecipients);

            // The subject is plain text, not base64; strict mode names the field in its message,
            // and tolerant mode keeps the text as it is.
            var badBase64 = new JObject { ["Subject"] = "kein Base64!" };
            Assert.StartsWith("Kein gültiger Base64 Text im Feld 'Subject'.", Assert.Throws<DecodeBase64Exception>(() => Parse(EmailDataParserStrictMode.Strict, badBase64)).Message);
            Assert.Equal("kein Base64!", Parse(EmailDataParserStrictMode.Tolerant, badBase64).Subject);

            // Strict mode throws for an attachment path that does not exist, while tolerant mode
            // returns the message without that attachment.
            var missingFile = new JObject { ["NoteText"] = B64("Text"), ["Files"] = new JArray(new JObject { ["PathName"] = B64("/no/such/file.txt") }) };
            Assert.Throws<FileNotFoundException>(() => Parse(EmailDataParserStrictMode.Strict, missingFile));
            Assert.Empty(Parse(EmailDataParserStrictMode.Tolerant, missingFile).Attachments);
        }

        [Fact]
        public void OnlyTheFirstMailtoArgumentCounts()
        {
            var data = new EMailData(EmailDataParserStrictMode.Tolerant);
            // The -mailto flag is skipped and only the first mailto value is used. Its %40 is
            // decoded to @, the bare x without = is ignored, and the display name equals the
            // address. With no body parameter, Body stays null.
            Message message = data.GetEmailDataFromMailToArgs(new List<string> { "-mailto", "mailto:a%40example.org?subject=Eins&x", "mailto:b@example.org?subject=Zwei" });
            Assert.Equal("a@example.org|a@example.org", Addresses(message.ToRecipients));
            Assert.Equal("Eins", message.Subject);
            Assert.Null(message.Body);

            // No address before the query gives an empty To list, while the subject is still read.
            Message noAddress = data.GetEmailDataFromMailToArgs(new List<string> { "mailto:?subject=x" });
            Assert.Empty(noAddress.ToRecipients);
            Assert.Equal("x", noAddress.Subject);
            // With no mailto value at all, To and Subject stay null, so the message comes back
            // untouched.
            Message none = data.GetEmailDataFromMailToArgs(new List<string> { "-mailto", "true" });
            Assert.Null(none.ToRecipients);
            Assert.Null(none.Subject);
        }
    }
}
