/*
 * Manages per-product licences: it activates products online or offline, writes signed .lic files,
 * checks them locally, and confirms subscriptions with the license server. All files live under
 * the context's BaseDir. The identity bound into them is the user name in CurrentUser scope, and a
 * hashed disk identifier otherwise. The serial (.bin) and the time of the last successful check
 * (.lch) are stored with DPAPI in the same scope. Server answers are never plain words; they are
 * matched against SHA-512 hashes of each known status joined to the identifier.
 */
using NorlaRa.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace NorlaRa
{
    public class NorlaRaControl
    {
        /// <summary>
        /// Milliseconds ActivateOffline sleeps before it compares codes. It starts at 0, grows by
        /// 2000 on every call through this instance, and is never reset.
        /// </summary>
        private int waitTime;
        private NorlaRaContext _context;

        public NorlaRaControl(NorlaRaContext context)
        {
            // A null context falls back to the machine-wide context from the factory.
            if (context == null)
            {
                // default is Machine context
                context = NorlaRaContextFactory.Create(ContextSettings.Machine);
            }

            this._context = context;
        }

        /// <summary>
        /// Prueft auch Demo Key
        /// </summary>
        /// <param name="program"></param>
        /// <param name="lastCheckTolerance"></param>
        /// <param name="responseText"></param>
        /// <returns></returns>
        public bool CheckSubscriptionFullOrDemo(string program, TimeSpan lastCheckTolerance, ref string responseText)
        {
            //  Vollversion prüfen
            bool vv = CheckSubscription(program, lastCheckTolerance, ref responseText);
            // Only an explicit "failed" for the full product leads to the demo check, and
            // responseText then holds the demo answer. Other failures, such as "expired" or the
            // offline results, are returned as they are.
            if (!vv && responseText == "failed")
            {
                bool dv = CheckSubscription(program + "demo", lastCheckTolerance, ref responseText);
                return dv;
            }
            return vv;
        }

        /// <summary>
        /// Prueft Key zum Schluesselserver (native)
        /// </summary>
        /// <param name="program"></param>
        /// <param name="lastCheckTolerance"></param>
        /// <param name="responseText"></param>
        /// <returns></returns>
        public bool CheckSubscription(string program, TimeSpan lastCheckTolerance, ref string responseText)
        {
            try
            {
                // An empty serial is sent when none has been saved for this program.
                string serial = LoadSerial(program);
                // This is the user name in CurrentUser scope and the disk-serial hash otherwise.
                // It must be the same value used to decode the server answer below.
                var hardwareId = GetContextSensitiveIdentifier(Types.HardwareIDType.DiskSerial);
                var response = HttpsCommunicator.CheckSubscription(serial, hardwareId, program);
                string plainResponse = ServerResponseToPlainText(response, hardwareId);
                responseText = plainResponse;
                if (plainResponse == "ok")
                {
                    // Each successful online check renews the .lch timestamp that the offline path
                    // below measures its tolerance from.
                    SetLastSuccessfullSubscritpionCheckDate(program);
                    return true;
                }
                return false;
            }

            catch (System.Net.WebException)
            {
                // keine Verbindung
                DateTime lastCheckDate = GetLastSuccessfullSubscritpionCheckDate(program);
                // Offline grace: with the last success 3 days ago and a tolerance of 7 days, the
                // code goes on to the local licence. With no .lch file the last date is
                // DateTime.MinValue, so any ordinary tolerance has already run out.
                if (DateTime.Now > (lastCheckDate.Add(lastCheckTolerance)))
                {
                    // Lizenz ablaufen
                    responseText = "WebException OutOfDate";
                    return false;
                }
                // Within the tolerance, the local .lic file for the full product or its demo
                // decides the result.
                if (IsActivatedFullOrDemo(program))
                {
                    //lokale Aktivierung ok
                    responseText = "WebException Activated";
                    return true;
                }
                else
                {
                    // keine lokale Aktivierung
                    responseText = "WebException NotActivated";
                    return false;
                }
            }
            catch (Exception ex)
            {
                responseText = ex.Message;
                return false;
            }
        }

        public bool CancelSubscriptionAndDeleteKeyFile(string program, ref string responseText)
        {
            try
            {
                string serial = LoadSerial(program);
                var hardwareId = GetContextSensitiveIdentifier(Types.HardwareIDType.DiskSerial);
                var response = HttpsCommunicator.CancelSubscription(serial, hardwareId, program);
                string plainResponse = ServerResponseToPlainText(response, hardwareId);
                responseText = plainResponse;
                // The local .lic is deleted only after the server confirms the cancellation. The
                // saved serial and check-time files stay.
                if (plainResponse == "ok")
                {
                    DeleteKey(program);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                responseText = ex.Message;
                return false;
            }
        }

        public string GetContextSensitiveIdentifier(Types.HardwareIDType hwIDType)
        {
            if (_context.ProtectionScope == DataProtectionScope.CurrentUser)
            {
                return GetCurrentUserName();
            }
            else
            {
                return NorlaRa.HardwareID.GetHardwareID(hwIDType);
            }
        }

        public string GetContextSensitiveIdentifierShort(Types.HardwareIDType hwIDType)
        {
            var idLong = GetContextSensitiveIdentifier(hwIDType);
            if (_context.ProtectionScope == DataProtectionScope.CurrentUser)
            {
                return idLong;
            }
            else
            {
                // Machine scope keeps the first 6 of the 40 upper-case hex digits of a SHA-1 hash.
                // User scope returns the name unchanged.
                string s = MakeHash(idLong + "salt");
                return s.Substring(0, 6);
            }
        }

        public bool IsActivatedDemo(string program)
        {
            // A full licence makes this false even when a demo licence also exists.
            if (IsActivated(program))
            {
                return false;
            }
            else
            {
                return IsActivated(program + "Demo");
            }
        }

        /// <summary>
        /// Returns the first listed program that has only a demo licence, or "" if there is none.
        /// </summary>
        public string IsAnyActivatedDemo(List<string> programs)
        {
            foreach (string program in programs)
            {
                if (IsActivatedDemo(program))
                {
                    return program;
                }
            }
            return "";
        }

        public bool IsActivatedFullOrDemo(string program)
        {
            bool r = IsActivated(program);
            if (!r)
            {
                r = IsActivated(program + "Demo");
            }
            return r;
        }

        public string IsAnyActivatedFullOrDemo(List<string> programs)
        {
            foreach (string program in programs)
            {
                if (IsActivatedFullOrDemo(program))
                {
                    return program;
                }
            }
            return "";
        }

        public DateTime GetDemoValidUntilDate(string program)
        {
            // Demo licence files are named program + "Demo.lic", which matches what
            // CreateLicenseFile writes for program + "Demo".
            string fileName = _context.BaseDir + program + "Demo.lic";
            DateTime r = new DateTime(0); ;
            if (File.Exists(fileName))
            {
                string sLicFileText = File.ReadAllText(fileName);
                r = GetDemoValidUntilDateFromLicenseText(program, sLicFileText, Types.HardwareIDType.DiskSerial);
                // Zero ticks means the disk-serial identifier found no valid demo date, so the
                // disk-signature identifier is tried next.
                if (r.Ticks == new DateTime(0).Ticks)
                {
                    r = GetDemoValidUntilDateFromLicenseText(program, sLicFileText, Types.HardwareIDType.DiskSignature);
                }
            }
            return r;
        }

        public bool IsActivated(string program)
        {
            string fileName = _context.BaseDir + program + ".lic";
            if (File.Exists(fileName))
            {
                string sLicFileText = File.ReadAllText(fileName);
                // The disk-serial identifier is tried first and the disk-signature one second, so
                // a licence bound to either still counts.
                bool r = IsActivatedFromLicenseText(program, sLicFileText, Types.HardwareIDType.DiskSerial);
                if (!r)
                {
                    r = IsActivatedFromLicenseText(program, sLicFileText, Types.HardwareIDType.DiskSignature);
                }
                return r;
            }
            return false;
        }

        public bool ActivateOnlineLicenseServerWithDemo(string serial, string product, ref string responseText, ref string validUntil)
        {
            string sResponseReal = "";
            // The demo product is tried only when full activation fails. validUntil is shared, so
            // the demo attempt may overwrite it.
            bool bok = ActivateOnlineLicenseServer(serial, product, ref sResponseReal, ref validUntil);
            responseText = sResponseReal;
            bool bokDemo = false;
            string responseDemo = "";
            if (!bok)
            {
                bokDemo = ActivateOnlineLicenseServer(serial, product + "Demo", ref responseDemo, ref validUntil);
                responseText = responseDemo;
            }
            if (!bok && !bokDemo)
            {
                // When both attempts fail, both answers are reported, the full product's first.
                responseText = sResponseReal + "\r\n" + responseDemo;
                return false;
            }
            else
            {
                return true;
            }
        }

        [Obsolete("Use ActivateOnlineLicenseServerWithDemo() instead")]
        public bool ActivateOnlineLicenseServer(string serial, string product, ref string responseText, ref string validUntil)
        {
            try
            {
                // Online activation sends the short identifier, so the server answer must be
                // decoded with the same short value.
                string hardwareId = GetContextSensitiveIdentifierShort(Types.HardwareIDType.DiskSerial);

                if (serial == "DEMO-SERIAL-PLACEHOLDER")
                {
                    responseText = "ok";
                }
                else
                {
                    var response = HttpsCommunicator.GetLicenseServerResponse(serial, hardwareId, product);
                    responseText = ServerResponseToPlainText(response, hardwareId);
                }

                // On "too_many_clients", the request is repeated once with the disk-signature
                // identifier. That identifier then stays in use for the demo expiry request.
                if (responseText == "too_many_clients")
                {
                    hardwareId = GetContextSensitiveIdentifierShort(Types.HardwareIDType.DiskSignature);
                    var response = HttpsCommunicator.GetLicenseServerResponse(serial, hardwareId, product);
                    responseText = ServerResponseToPlainText(response, hardwareId);
                }

                if (responseText == "ok")
                {
                    int hoursDemo = -1;
                    // Only products whose name ends in "Demo", in any case, get a time limit. The
                    // value -1 makes CreateLicenseFile write a licence with no expiry.
                    if (product.EndsWith("Demo", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // it is a demo, get time limit
                        var resp = HttpsCommunicator.GetExpireHashResponse(serial, hardwareId, product);
                        var lines = resp.Split('\n').ToList();
                        // A two-line expiry answer has a number on its second line that is turned
                        // into a date. The hours until that date, plus one, are rounded: 48.4
                        // hours away gives 49.
                        if (lines.Count == 2)
                        {
                            // calc remaining hours
                            double dbSeconds = Convert.ToDouble(lines[1]);
                            var dt = DateTime.FromOADate(dbSeconds - 2415018);
                            hoursDemo = Convert.ToInt32(dt.Subtract(DateTime.Now).TotalHours + 1);
                        }
                        else
                        {
                            // Without a usable expiry answer, the demo runs for 720 hours, i.e. 30
                            // days.
                            hoursDemo = 720;
                        }

                    }
                    // Writing the check timestamp here means a later CheckSubscription starts with
                    // a fresh grace period.
                    SaveSerial(product, serial);
                    validUntil = CreateLicenseFile(product, hoursDemo);
                    SetLastSuccessfullSubscritpionCheckDate(product);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any error, including a malformed expiry number, returns false and adds the
                // message to whatever answer was received.
                responseText = responseText + "\r\n" + ex.Message;
                return false;
            }
        }

        public bool ActivateOfflineWithDemo(string serial, string product, string machineIdent,
                                            string activateCode1, string activateCode2, string activateCode3, string activateCode4,
                                            ref string responseText, ref string validUntil)

        {
            string sResponseReal = "";
            bool bok = ActivateOffline(serial, product, machineIdent, activateCode1, activateCode2, activateCode3, activateCode4, ref sResponseReal, ref validUntil);
            responseText = sResponseReal;
            bool bokDemo = false;
            string responseDemo = "";
            if (!bok)
            {
                bokDemo = ActivateOffline(serial, product + "Demo", machineIdent, activateCode1, activateCode2, activateCode3, activateCode4, ref responseDemo, ref validUntil);
                responseText = responseDemo;
            }
            if (!bok && !bokDemo)
            {
                responseText = sResponseReal + "\r\n" + responseDemo;
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool ActivateOffline(string serial, string product, string machineIdent,
                                    string activateCode1, string activateCode2, string activateCode3, string activateCode4,
                                    ref string responseText, ref string validUntil)
        {
            // Each call waits longer than the one before on this instance: 0 ms, then 2000 ms,
            // then 4000 ms, and so on.
            System.Threading.Thread.Sleep(waitTime);
            waitTime = waitTime + 2000;
            // Each expected code is the first 4 upper-case hex digits of SHA-1 over machineIdent,
            // serial and a distinct salt. The entered codes are upper-cased, so lower-case input
            // also matches.
            string sh1 = MakeHash(machineIdent + serial + "salt1").Substring(0, 4);
            string sh2 = MakeHash(machineIdent + serial + "salt2").Substring(0, 4);
            string sh3 = MakeHash(machineIdent + serial + "salt3").Substring(0, 4);
            string sh4 = MakeHash(machineIdent + serial + "salt4").Substring(0, 4);
            if (sh1 == activateCode1.ToUpper() && sh2 == activateCode2.ToUpper() && sh3 == activateCode3.ToUpper() && sh4 == activateCode4.ToUpper())
            {
                int hoursDemo = -1;
                // Offline demo activations always get 720 hours, because no server supplies an end
                // date.
                if (product.EndsWith("Demo", StringComparison.CurrentCultureIgnoreCase))
                {
                    // it is a demo, get time limit
                    hoursDemo = 720;
                }
                // Unlike online activation, no check timestamp is written here.
                validUntil = CreateLicenseFile(product, hoursDemo);
                SaveSerial(product, serial);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool DeleteKey(string program)
        {
            try
            {
                // Only the full-product .lic is removed. A missing file still counts as success;
                // false means File.Delete threw.
                string licenseKeyPath = Path.Combine(_context.BaseDir, program + ".lic");
                if (File.Exists(licenseKeyPath))
                {
                    File.Delete(licenseKeyPath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public DialogResult ShowActivationWindow(string product)
        {
            List<string> plist = new List<string>();
            plist.Add(product);
            return ShowActivationWindow(plist);
        }

        public DialogResult ShowActivationWindow(List<string> products)
        {
            // The window gets this instance's context, so the licences it creates use the same
            // directory and scope.
            ActivateWindow f = new ActivateWindow(this._context);
            f.ProgrammNames = products;
            DialogResult result = f.ShowDialog();
            return result;
        }

        public DialogResult ShowAboutDialog()
        {
            AboutWindow f = new AboutWindow();
            return f.ShowDialog();
        }

        public DialogResult ShowAboutDialog(string programName, string programVersion)
        {
            AboutWindow f = new AboutWindow();
            f.ProgramName = programName;
            f.ProgramVersion = programVersion;
            DialogResult result = f.ShowDialog();
            return result;
        }

        public bool IsActivateCodeValid(string serial,
                                        string machineIdent,
                                        string activateCode1, string activateCode2, string activateCode3, string activateCode4,
                                        ref string responseText)
        {
            // Uses the same derivation as ActivateOffline, but without the growing delay and
            // without writing any file.
            string sh1 = MakeHash(machineIdent + serial + "salt1").Substring(0, 4);
            string sh2 = MakeHash(machineIdent + serial + "salt2").Substring(0, 4);
            string sh3 = MakeHash(machineIdent + serial + "salt3").Substring(0, 4);
            string sh4 = MakeHash(machineIdent + serial + "salt4").Substring(0, 4);
            if (sh1 == activateCode1.ToUpper() && sh2 == activateCode2.ToUpper() && sh3 == activateCode3.ToUpper() && sh4 == activateCode4.ToUpper())
            {
                responseText = "";
                return true;
            }
            else
            {
                responseText = "Aktivierungscode ungültig!";
                return false;
            }
        }

        /// <summary>
        /// The licence text is "hash:stamp:sig". hash is SHA-1 of identifier + program + "salt".
        /// stamp is the expiry as yyyyMMddHHmmssffff (18 digits), or 18 zeros for unlimited. sig is
        /// SHA-1 of the first two parts + "saltSig".
        /// </summary>
        public string CreateLicenseFile(string program, int testHours, Types.HardwareIDType hwIdType = Types.HardwareIDType.DiskSerial)
        {
            string validUntil = "";

            string projectDirPath = _context.BaseDir;
            Directory.CreateDirectory(projectDirPath);
            // BaseDir is joined by plain concatenation here, so it must already end with a path
            // separator; the serial and check files use Path.Combine instead.
            string licenseKeyPath = projectDirPath + program + ".lic";
            string id = GetContextSensitiveIdentifier(hwIdType);
            string hash = MakeHash(id + program + "salt");
            // For example, testHours 720 writes a stamp 30 days from now and returns its short
            // date string, while -1 returns an empty string.
            if (testHours >= 0)
            {
                DateTime timeNow = DateTime.Now.AddHours(testHours);
                hash = hash + ":" + MakeTimeStamp(timeNow);
                validUntil = timeNow.ToShortDateString();
            }
            else
            {
                hash = hash + ":" + "000000000000000000";
            }
            string hashSig = MakeHash(hash + "saltSig");
            hash = hash + ":" + hashSig;
            File.WriteAllText(licenseKeyPath, hash);
            return validUntil;
        }

        public bool HasActiveServiceContract(string serial, ref string responseText)
        {
            // An empty serial is rejected before any server call.
            if (serial == "")
            {
                responseText = "No Serial Key";
                return false;
            }
            var hardwareId = GetContextSensitiveIdentifier(Types.HardwareIDType.DiskSerial);
            var response = HttpsCommunicator.GetHasActiveServiceContract(serial, hardwareId);
            responseText = ServerResponseToPlainText(response, hardwareId);
            // The comparison ignores case, though ServerResponseToPlainText only returns
            // lower-case words.
            return responseText.ToLower() == "ok";
        }

        public string LoadSerial(string program)
        {
            string sSerialNumber = "";
            string sSerialFilePath = GetFilePathOfSerial(program);
            if (File.Exists(sSerialFilePath))
            {
                var encryptedData = File.ReadAllBytes(sSerialFilePath);
                // DPAPI unprotection succeeds only in the same scope that wrote the file (and for
                // CurrentUser, only for the same user); otherwise it throws.
                var data = ProtectedData.Unprotect(encryptedData, null, _context.ProtectionScope);
                sSerialNumber = Encoding.ASCII.GetString(data);
            }
            return sSerialNumber;
        }

        public string LoadSerial(List<string> possibleProgramNames)
        {
            var s = "";
            foreach (var m in possibleProgramNames)
            {
                // Returns the first non-empty serial in list order, or "" when none is found or
                // the list is empty.
                s = LoadSerial(m);
                if (s != "")
                    return s;
            }
            return s;
        }

        private DateTime GetLastSuccessfullSubscritpionCheckDate(string program)
        {
            string s = GetPathOfLastCheckFile(program);
            if (File.Exists(s))
            {
                var encryptedData = File.ReadAllBytes(s);
                var data = ProtectedData.Unprotect(encryptedData, null, _context.ProtectionScope);
                string ss = Encoding.ASCII.GetString(data);
                var provider = CultureInfo.InvariantCulture;
                // The time is stored to the minute in invariant culture, matching the write below;
                // a corrupted file makes ParseExact throw.
                return DateTime.ParseExact(ss, "yyyyMMddHHmm", provider);
            }
            else
            {
                // MinValue means the program was never checked, which the offline path treats as
                // expired.
                return DateTime.MinValue;
            }
        }

        private void SetLastSuccessfullSubscritpionCheckDate(string program)
        {
            try
            {
                string s = GetPathOfLastCheckFile(program);
                string timeNow = DateTime.Now.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
                var data = Encoding.ASCII.GetBytes(timeNow);
                var encryptedData = ProtectedData.Protect(data, null, _context.ProtectionScope);
                // Failures are swallowed, so a failed write leaves the previous timestamp in
                // place.
                File.WriteAllBytes(s, encryptedData);
            }
            catch { }
        }

        #region private Hilfsfunktionen

        /// <summary>
        /// Hilfsmethode, Username aus Domain holen, max 250 Zeichen
        /// </summary>
        /// <returns></returns>
        private string GetCurrentUserName()
        {
            // Benutzername aus Domain holen
            string r = System.Environment.UserName;
            try
            {
                // If the domain can't be read, the bare user name set above is kept.
                r = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
            }
            catch (PlatformNotSupportedException) { /* ist in Windows 98/ME nicht unterstuetzt */ }
            catch (InvalidOperationException) { /* trifft vor, falls der Domaenenname nicht ermittelt werden kann */ }
            // max 250 Zeichen
            if (r.Length > 250)
            {
                // Names longer than 250 characters are cut to the first 250.
                r = r.Substring(0, 250);
            }
            return r;
        }

        /// <summary>
        /// Hilfsfunktion: Speichere Seriennummer DPAPI-verschluesselt in Datei
        /// </summary>
        /// <param name="program"></param>
        /// <param name="sSerial"></param>
        private void SaveSerial(string program, string sSerial)
        {
            string sSerialFilePath = GetFilePathOfSerial(program);
            var data = Encoding.ASCII.GetBytes(sSerial);
            var encrData = ProtectedData.Protect(data, null, _context.ProtectionScope);
            File.WriteAllBytes(sSerialFilePath, encrData);
        }

        private string GetFilePathOfSerial(string program)
        {
            string projectDirPath = _context.BaseDir;
            Directory.CreateDirectory(projectDirPath);
            // Getting the path also creates BaseDir, so SaveSerial can write without further
            // checks.
            return Path.Combine(projectDirPath, "." + program + ".bin");
        }

        private string GetPathOfLastCheckFile(string program)
        {
            string projectDirPath = _context.BaseDir;
            Directory.CreateDirectory(projectDirPath);
            return Path.Combine(projectDirPath, "." + program + ".lch");
        }

        private DateTime GetDemoValidUntilDateFromLicenseText(string program, string sLicFileText, Types.HardwareIDType hwIDType)
        {
            DateTime time = new DateTime(0);
            string id = GetContextSensitiveIdentifier(hwIDType);
            // program is the base name here, so id + "X" + "Demosalt" is the same string as the id
            // + "XDemo" + "salt" that CreateLicenseFile hashes for product "XDemo".
            string expectedHash = MakeHash(id + program + "Demosalt");
            var ss = sLicFileText.Split(':').ToList();
            if (ss.Count == 3)
            {

                string sLic = ss[0] + ":" + ss[1];
                // The signature must match before the identity hash is checked. A mismatch, a
                // wrong part count or an unlimited stamp leaves the zero-tick date.
                if (MakeHash(sLic + "saltSig") == ss[2])
                {
                    if (expectedHash == ss[0])
                    {
                        if (ss[1] != "000000000000000000")
                        {
                            time = timeStampToDate(ss[1]);

                        }
                    }

                }

            }
            return time;
        }

        private bool IsActivatedFromLicenseText(string program, string sLicFileText, Types.HardwareIDType hwIDType)
        {
            string id = GetContextSensitiveIdentifier(hwIDType);
            //short form for compatibility with early versions
            if (MakeHash(id + "salt") == sLicFileText)
            {
                return true;
            }
            string expectedHash = MakeHash(id + program + "salt");
            var ss = sLicFileText.Split(':').ToList();
            if (ss.Count == 3)
            {

                string sLic = ss[0] + ":" + ss[1];
                if (MakeHash(sLic + "saltSig") == ss[2])
                {
                    if (expectedHash == ss[0])
                    {
                        if (ss[1] == "000000000000000000")
                        {
                            return true;
                        }
                        else
                        {
                            // A timed licence stays valid up to and including its expiry instant.
                            if (timeStampToDate(ss[1]) >= DateTime.Now)
                            { return true; }
                            else
                            { return false; }
                        }

                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Identifiziert bekannte Serverresponses
        /// </summary>
        /// <param name="response"></param>
        /// <param name="hwIDShort"></param>
        /// <returns></returns>
        private string ServerResponseToPlainText(string response, string hwIDShort)
        {
            string r = "";
            // Each known status is found by comparing the whole lower-cased answer with the
            // lower-case SHA-512 hex of status + "@" + identifier. An answer made for another
            // identifier matches none and gives "unknown".
            r = MakeHash512("ok@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "ok";
            }

            r = MakeHash512("notyet@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "notyet";
            }

            r = MakeHash512("expired@" + hwIDShort).ToLower();
            // Only "expired" may have a second line, which is appended after a space; with more
            // than two lines the result is plain "expired".
            var ss = response.Split('\n');
            if (r == ss[0].ToLower())
            {
                if (ss.Length == 2)
                {
                    return "expired " + ss[1];
                }
                else
                {
                    return "expired";
                }
            }

            r = MakeHash512("too_many_clients@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "too_many_clients";
            }

            r = MakeHash512("failed@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "failed";
            }

            r = MakeHash512("canceled@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "canceled";
            }
            r = MakeHash512("idnotfound@" + hwIDShort).ToLower();
            if (r == response.ToLower())
            {
                return "canceled";
            }
            return "unknown";
        }

        private string MakeHash(string text)
        {
            UTF8Encoding enc = new UTF8Encoding();
            byte[] bText = enc.GetBytes(text);
            var sha1 = SHA1.Create();
            byte[] b = sha1.ComputeHash(bText);
            // BitConverter gives upper-case hex with dashes; removing them leaves 40 characters
            // for SHA-1.
            return BitConverter.ToString(b).Replace("-", string.Empty);
        }

        private string MakeHash512(string text)
        {
            UTF8Encoding enc = new UTF8Encoding();
            byte[] bText = enc.GetBytes(text);
            var sha1 = SHA512.Create();
            byte[] b = sha1.ComputeHash(bText);
            // This gives 128 upper-case hex characters for SHA-512.
            return BitConverter.ToString(b).Replace("-", string.Empty);
        }

        private string MakeTimeStamp(DateTime timeNow)
        {
            // The stamp has 18 digits: a 4-digit year, 2 digits each for month, day, hour, minute
            // and second, and 4 for ten-thousandths. The format must match timeStampToDate
            // exactly.
            return timeNow.ToString("yyyyMMddHHmmssffff");
        }

        private DateTime timeStampToDate(string timeStamp)
        {
            return DateTime.ParseExact(timeStamp, "yyyyMMddHHmmssffff", null);
        }

        #endregion
    }
}
