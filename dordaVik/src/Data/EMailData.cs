/*
 * Builds Microsoft Graph Message objects from two kinds of input: a JSON file of MAPI-style
 * message fields, or a list of command-line arguments that contains a mailto link. On the JSON
 * path, the text is deserialized and its Base64-encoded fields are decoded in place. Subject,
 * body, recipients and files are then mapped onto the Message. A strict-mode value fixed at
 * construction decides, throughout that path, whether bad Base64, unusable recipients or missing
 * files throw or are passed over. The mailto path never reads that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using dordaVik.Type;
using Newtonsoft.Json;
using System.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;

namespace dordaVik.Data
{
    public class EMailData
    {
        /// <summary>
        /// Only a comparison with Strict is made anywhere, so any other value lets bad Base64
        /// through unchanged, skips unusable recipients and skips missing files.
        /// </summary>
        private readonly EmailDataParserStrictMode _stricMode;

        public EMailData(EmailDataParserStrictMode strictMode)
        {
            _stricMode = strictMode;
        }

        /// <summary>
        /// The whole file is read as text before parsing, so a missing or unreadable JSON file
        /// throws from File.ReadAllText whatever the strict mode is.
        /// </summary>
        public Message GetEMailDataFromMAPIDLLJsonFile(string jsonPath)
        {
            string json = File.ReadAllText(jsonPath);
            return GetEMailDataFromMAPIDLLJsonText(json);
        }

    

        public Message GetEmailDataFromMailToArgs(List<string> mailToArgs)
        {
            Message mailData = new Message();
            foreach (string mailto in mailToArgs)
            {
                if (mailto.StartsWith("mailto:"))
                {
                    // Split first and unescape each part, so an encoded "?", "&" or "=" stays
                    // inside its value.
                    string mailAddr = mailto.Substring(7);
                    string params_to = "";
                    string params_cc = "";
                    string params_bcc = "";
                    string params_subject = "";
                    string params_body = "";
                    if (mailAddr.Contains("?"))
                    {
                        // Only the text between the first and second "?" is read as parameters;
                        // anything after a second "?" is dropped.
                        List<string> parts = mailAddr.Split('?').ToList();
                        params_to = Uri.UnescapeDataString(parts[0]);
                        if (parts.Count >= 2)
                        {
                            string[] paramList = parts[1].Split('&');
                            foreach(var param in paramList)
                            {
                                // A parameter without "=" is skipped; it is split at its first "="
                                // only, so for "body=a=b" the body is "a=b".
                                List<string> param_parts = param.Split(new[] { '=' }, 2).Select(Uri.UnescapeDataString).ToList();
                                if (param_parts.Count >= 2)
                                {
                                    // Parameter names match case-insensitively. A repeated name
                                    // keeps its last value, and any other name, such as "to", is
                                    // ignored.
                                    if (String.Compare(param_parts[0], "subject", true) == 0)
                                    {
                                        params_subject = param_parts[1];
                                    }
                                    else if (String.Compare(param_parts[0], "body", true) == 0)
                                    {
                                        params_body = param_parts[1];
                                    }
                                    else if (String.Compare(param_parts[0], "cc", true) == 0)
                                    {
                                        params_cc = param_parts[1];
                                    }
                                    else if (String.Compare(param_parts[0], "bcc", true) == 0)
                                    {
                                        params_bcc = param_parts[1];
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        params_to = Uri.UnescapeDataString(mailAddr);
                    }

                    List<Recipient> recips = new List<Recipient>();
                    // Addresses are split on ";" without trimming or validation, and each address
                    // is also used as its display name. A link with no address before "?", for
                    // example "mailto:?subject=x", gives a message without recipients.
                    if (!String.IsNullOrWhiteSpace(params_to))
                        params_to.Split(';').ToList().ForEach(x =>
                        {
                            recips.Add(new Recipient()
                            {
                                EmailAddress = new EmailAddress()
                                {
                                    Address = x,
                                    Name = x
                                }
                            });
                        });
                    // ToRecipients is always assigned once a link is found, possibly as an empty
                    // list. Cc, Bcc, subject and body stay null when their values are blank.
                    mailData.ToRecipients = recips;

                    if (!String.IsNullOrWhiteSpace(params_cc))
                    {
                        recips = new List<Recipient>();
                        params_cc.Split(';').ToList().ForEach(x =>
                        {
                            recips.Add(new Recipient()
                            {
                                EmailAddress = new EmailAddress()
                                {
                                    Address = x,
                                    Name = x
                                }
                            });
                        });
                        mailData.CcRecipients = recips;
                    }
                    if (!String.IsNullOrWhiteSpace(params_bcc))
                    {
                        recips = new List<Recipient> ();
                        params_bcc.Split(';').ToList().ForEach(x =>
                        {
                            recips.Add(new Recipient()
                            {
                                EmailAddress = new EmailAddress()
                                {
                                    Address = x,
                                    Name = x
                                }
                            });
                        });
                        mailData.BccRecipients = recips;
                    }

                    if (!String.IsNullOrWhiteSpace(params_subject))
                    {
                        mailData.Subject = params_subject;
                    }
                    if (!String.IsNullOrWhiteSpace(params_body))
                    {
                        // Unlike the JSON path, the body here is always typed as plain text, even
                        // when it holds HTML markup.
                        mailData.Body = new ItemBody
                        {
                            Content = params_body,
                            ContentType = BodyType.Text
                        };
                    }

                    break;
                }
                       
            }
            return mailData;
        }

        /// <summary>
        /// Decoding runs before any field is read, so all mapping below sees plain strings. A
        /// non-blank NoteText becomes the body. Otherwise an empty text body is set, and a first
        /// file whose path ends in "html" or "htm" may replace it. Each recipient list is filled
        /// from Recips, and the remaining files become attachments.
        /// </summary>
        private Message GetEMailDataFromMAPIDLLJsonText(string jsonText)
        {
            EMailJsonMapiMessage jsonData;
            jsonData = JsonConvert.DeserializeObject<EMailJsonMapiMessage>(jsonText);
            DecodeJsonMapiMessage(jsonData);
            
            Message mailData = new Message();
            mailData.Subject = jsonData.Subject;
            if (!string.IsNullOrWhiteSpace(jsonData.NoteText))
            {
                mailData.Body = new ItemBody
                {
                    Content = jsonData.NoteText,
                    ContentType = BodyType.Text
                };
                // The test is a substring search on the lower-cased text, so "<HTML>" anywhere
                // makes the body HTML, while a tag with attributes such as "<html lang=de>" does
                // not.
                if (mailData.Body.Content.ToLower().Contains("<html>"))
                {
                    mailData.Body.ContentType = BodyType.Html;
                }
            } else
            {
                // Bodytext aus File-Feld extrahieren, wenn NoteText leer

                mailData.Body = new ItemBody
                {
                    Content = "",
                    ContentType = BodyType.Text
                };

                if ((jsonData.Files != null) && (jsonData.Files.Count> 0))
                {
                    // The suffix test needs no dot, so a path such as "page.xhtml" also qualifies.
                    if (jsonData.Files[0].PathName.ToLower().EndsWith("html") || (jsonData.Files[0].PathName.ToLower().EndsWith("htm")))
                    {
                        // The catch swallows any failure in tolerant mode, read errors included,
                        // and the entry is then removed from Files. So an unreadable HTML file is
                        // neither the body nor an attachment. In strict mode the exception is
                        // rethrown before the removal.
                        try
                        {
                            if (File.Exists(jsonData.Files[0].PathName))
                            {
                                String filetext = File.ReadAllText(jsonData.Files[0].PathName);

                                mailData.Body = new ItemBody()
                                {
                                    Content = filetext,
                                    ContentType = BodyType.Html
                                };
                            } else if (_stricMode == EmailDataParserStrictMode.Strict)
                            {
                                throw new FileNotFoundException("Datei '" + jsonData.Files[0].PathName + "' im Feld 'Files' nicht gefunden");
                            }
                        } catch
                        {
                            if (_stricMode == EmailDataParserStrictMode.Strict)
                            {
                                throw;
                            }
                        }

                        // Eintrag aus Files rausnehmen
                        jsonData.Files.RemoveAt(0);
                    }
                }
            }

            // Recips holen
            List<Recipient> to_recips = new List<Recipient>();
            // The three lists are attached before they are filled, so the Message always has
            // non-null, possibly empty, recipient collections.
            mailData.ToRecipients = to_recips;
            List<Recipient> cc_recips = new List<Recipient>();
            mailData.CcRecipients = cc_recips;
            List<Recipient> bcc_recips = new List<Recipient>();
            mailData.BccRecipients = bcc_recips;
            if (jsonData.Recips != null) {
                foreach (EMailJsonMapiRecip recip in jsonData.Recips)
                {
                    if (IsValidEmail(recip.Address))
                    {
                        if (recip.RecipClass == "1")
                        {
                            to_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Address,
                                    Name = recip.Name
                                }
                            });
                        }
                        else if (recip.RecipClass == "2")
                        {
                            cc_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Address,
                                    Name = recip.Name
                                }
                            });
                        }
                        else if (recip.RecipClass == "3")
                        {
                            bcc_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Address,
                                    Name = recip.Name
                                }
                            });
                        }
                        else
                        {
                            to_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Address,
                                    Name = recip.Name
                                }
                            });
                        }
                    }
                    else if (IsValidEmail(recip.Name))
                    {
                        if (recip.RecipClass == "1")
                        {
                            to_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Name,
                                    Name = recip.Name
                                }
                            });
                        }
                        else if (recip.RecipClass == "2")
                        {
                            cc_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Name,
                                    Name = recip.Name
                                }
                            });
                        }
                        else if (recip.RecipClass == "3")
                        {
                            bcc_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Name,
                                    Name = recip.Name
                                }
                            });
                        }
                        else
                        {
                            to_recips.Add(new Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = recip.Name,
                                    Name = recip.Name
                                }
                            });
                        }
                    } else if (_stricMode == EmailDataParserStrictMode.Strict)
                    {

                        // Strict mode stops at the first unusable recipient, naming the Address if
                        // it is non-blank, else the Name. In tolerant mode such a recipient is
                        // silently left out.
                        if (!string.IsNullOrWhiteSpace(recip.Address))
                        {
                            throw new InvalidEmailException("Fehler im Feld 'Recips': " + recip.Address + " ist keine gültige E-Mail Adresse");
                        }
                        else if (!string.IsNullOrWhiteSpace(recip.Name))
                        {
                            throw new InvalidEmailException("Fehler im Feld 'Recips': " + recip.Name + " ist keine gültige E-Mail Adresse");
                        } else
                        {
                            throw new InvalidEmailException("Fehlende E-Mail Addresse im Feld Recips");
                        }
                    }
                }
            }

            // Attachments
            mailData.Attachments = new MessageAttachmentsCollectionPage();
            // When the first file was taken as an HTML body, it has already been removed, so it is
            // not attached again.
            if (jsonData.Files != null)
            {
                foreach (EMailJsonMapiFile att in jsonData.Files)
                {

                    // A missing file is skipped in tolerant mode. An existing one is read whole
                    // into memory, so large files are held entirely in the Message.
                    if (System.IO.File.Exists(att.PathName))
                    {
                        // get mimetype
                        string fileName = (!string.IsNullOrWhiteSpace(att.FileName)) ? att.FileName : Path.GetFileName(att.PathName);
                        // The MIME type is looked up from the extension of the chosen name, so a
                        // FileName without an extension gives the generic
                        // "application/octet-stream" even if PathName has one.
                        string mimeType = System.Web.MimeMapping.GetMimeMapping(fileName);

                        byte[] fileData = File.ReadAllBytes(att.PathName);

                        // The OData type string tells Graph serialization that this object is a
                        // file attachment.
                        FileAttachment fileAtt = new FileAttachment()
                        {
                            ODataType = "#microsoft.graph.fileAttachment",
                            Name = fileName,
                            ContentBytes = fileData,
                            ContentType = mimeType
                        };

                        mailData.Attachments.Add(fileAtt);
                    }
                    else if (_stricMode == EmailDataParserStrictMode.Strict)
                    {
                        throw new FileNotFoundException("Datei '" + att.PathName + "' im Feld 'Files' nicht gefunden");
                    }
                }
            }

            return mailData;
        }

        /// <summary>
        /// Mutates the deserialized object in place. problemCause follows the field being decoded,
        /// so the rethrown exception names it. Decode errors can only come from strict mode, since
        /// the tolerant decoder never throws. Only DecodeBase64Exception is wrapped; other
        /// exceptions pass through unchanged.
        /// </summary>
        private void DecodeJsonMapiMessage(EMailJsonMapiMessage mapiData)
        {
            string problemCause = "unknown";
            try
            {
                if (mapiData.Files != null)
                {
                    problemCause = "Files";
                    foreach (EMailJsonMapiFile attData in mapiData.Files)
                    {
                        // Null or empty names and paths come back as "", so later File.Exists
                        // checks on PathName see an empty string rather than null.
                        attData.FileName = DecodeBase64String(attData.FileName);
                        attData.PathName = DecodeBase64String(attData.PathName);
                    }
                }
                if (mapiData.Recips != null)
                {
                    problemCause = "Recips";
                    foreach (EMailJsonMapiRecip recipData in mapiData.Recips)
                    {
                        recipData.Address = DecodeBase64String(recipData.Address);
                        recipData.Name = DecodeBase64String(recipData.Name);
                    }
                }
                if (!string.IsNullOrWhiteSpace(mapiData.Subject))
                {
                    problemCause = "Subject";
                    mapiData.Subject = DecodeBase64String(mapiData.Subject);
                } else
                {
                    // A blank subject becomes "", so the Message's Subject is never null on this
                    // path.
                    mapiData.Subject = "";
                }
                if (!string.IsNullOrWhiteSpace(mapiData.NoteText))
                {
                    problemCause = "NoteText";
                    mapiData.NoteText = DecodeBase64String(mapiData.NoteText);
                } else
                {
                    mapiData.NoteText = "";
                }
            }
            catch (DecodeBase64Exception exc)
            {
                throw new DecodeBase64Exception("Kein gültiger Base64 Text im Feld '" + problemCause + "'. " + exc.Message, exc);
            }
        }

        private string DecodeBase64String(string encodedStr)
        {

            if (string.IsNullOrEmpty(encodedStr))
            {
                return "";
            }

            try
            {
                byte[] bytes = Convert.FromBase64String(encodedStr);
                return Encoding.Default.GetString(bytes);
            }
            catch (FormatException exc)
            {
                if (_stricMode == EmailDataParserStrictMode.Strict)
                {
                    throw new DecodeBase64Exception(exc.Message, exc);
                } else
                {
                    return encodedStr;
                }
            }
        }

        private bool IsValidEmail(string email)
        {
            if (String.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                // The pattern matches from the first "@" to the end, so everything after that "@"
                // is handed to DomainMapper as the domain.
                email = System.Text.RegularExpressions.Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Group 1 holds the "@" and group 2 the domain. IdnMapping.GetAscii throws
        /// ArgumentException for names it cannot convert, and IsValidEmail catches that.
        /// </summary>
        private string DomainMapper(Match match)
        {
            System.Globalization.IdnMapping idn = new System.Globalization.IdnMapping();

            string domainName = idn.GetAscii(match.Groups[2].Value);

            return match.Groups[1].Value + domainName;
        }
    }
}
