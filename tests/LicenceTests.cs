using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorlaRa;
using NorlaRa.Data;
using NorlaRa.Types;
using StandIns;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NorlaRa in the user context against the licence server stand-in, which always refuses.
    /// </summary>
    public class LicenceTests : TestEnvironment, IDisposable
    {
        private readonly LicenceServer _server;
        private readonly NorlaRaContext _context = NorlaRaContextFactory.Create(ContextSettings.User);
        private readonly NorlaRaControl _control;

        public LicenceTests()
        {
            _server = new LicenceServer(FreePort());
            // BaseURL is static, so each test points it at its own server before building the
            // control.
            HttpsCommunicator.BaseURL = _server.Prefix;
            _control = new NorlaRaControl(_context);
        }

        private bool AnyLicenceFileWritten()
        {
            // The .lic and .bin files in BaseDir count as licence files; a missing folder counts
            // as none written.
            return Directory.Exists(_context.BaseDir) && Directory.GetFiles(_context.BaseDir).Any(f => f.EndsWith(".lic") || f.EndsWith(".bin"));
        }

        [Fact]
        public void OnlineActivationIsRefusedForFullAndDemo()
        {
            string response = "";
            string validUntil = "";
            // Full and demo activation are both tried. The answer holds one failed per attempt,
            // joined by CRLF, and validUntil stays empty.
            Assert.False(_control.ActivateOnlineLicenseServerWithDemo("SERIAL-1234", "itbmapi", ref response, ref validUntil));
            Assert.Equal("failed\r\nfailed", response);
            Assert.Equal("", validUntil);
            Assert.False(AnyLicenceFileWritten());
        }

        [Fact]
        public void SubscriptionCheckIsRefusedAndOfflineOutOfDateWithoutEarlierCheck()
        {
            string response = "";
            Assert.False(_control.CheckSubscriptionFullOrDemo("itbmapi", TimeSpan.FromDays(30), ref response));
            Assert.Equal("failed", response);

            // With the server gone, the call ends in a WebException. With no earlier successful
            // check on record, the offline result is OutOfDate.
            _server.Dispose();
            Assert.False(_control.CheckSubscriptionFullOrDemo("itbmapi", TimeSpan.FromDays(30), ref response));
            Assert.Equal("WebException OutOfDate", response);
        }

        [Fact]
        public void CancelAndServiceContractAreRefused()
        {
            string response = "";
            Assert.False(_control.CancelSubscriptionAndDeleteKeyFile("itbmapi", ref response));
            Assert.Equal("failed", response);

            // An empty serial is answered with No Serial Key, and a non-empty one gets the
            // server's refusal.
            Assert.False(_control.HasActiveServiceContract("", ref response));
            Assert.Equal("No Serial Key", response);
            Assert.False(_control.HasActiveServiceContract("SERIAL-1234", ref response));
            Assert.Equal("failed", response);
        }

        [Fact]
        public void WrongActivationCodesAreRefused()
        {
            string response = "";
            string validUntil = "";
            // The four made-up code parts fail the check with the German message, and offline
            // activation with them writes no file.
            string machine = _control.GetContextSensitiveIdentifierShort(HardwareIDType.DiskSerial);
            Assert.False(_control.IsActivateCodeValid("SERIAL-1234", machine, "AAAA", "BBBB", "CCCC", "DDDD", ref response));
            Assert.Equal("Aktivierungscode ungültig!", response);
            Assert.False(_control.ActivateOfflineWithDemo("SERIAL-1234", "itbmapi", machine, "AAAA", "BBBB", "CCCC", "DDDD", ref response, ref validUntil));
            Assert.False(AnyLicenceFileWritten());
        }

        [Fact]
        public void WithoutValidLicenceFilesNothingIsActivated()
        {
            var products = new List<string> { "itbmapi", "other" };
            Assert.False(_control.IsActivated("itbmapi"));
            Assert.False(_control.IsActivatedDemo("itbmapi"));
            Assert.False(_control.IsActivatedFullOrDemo("itbmapi"));
            Assert.Equal("", _control.IsAnyActivatedFullOrDemo(products));
            Assert.Equal("", _control.IsAnyActivatedDemo(products));
            // new DateTime(0) is the value expected when no demo date is known.
            Assert.Equal(new DateTime(0), _control.GetDemoValidUntilDate("itbmapi"));
            Assert.Equal("", _control.LoadSerial(products));

            Directory.CreateDirectory(_context.BaseDir);
            // A file name is appended to BaseDir directly, so BaseDir is expected to end with a
            // separator. Neither file is a valid licence, so the product stays inactive, yet
            // DeleteKey still reports true and removes other.lic.
            File.WriteAllText(_context.BaseDir + "other.lic", "0123:000000000000000000:4567");
            File.WriteAllText(_context.BaseDir + "otherDemo.lic", "not a licence");
            Assert.False(_control.IsActivatedFullOrDemo("other"));
            Assert.Equal(new DateTime(0), _control.GetDemoValidUntilDate("other"));
            Assert.True(_control.DeleteKey("other"));
            Assert.False(File.Exists(_context.BaseDir + "other.lic"));
        }

        [Fact]
        public void TheIdentifierIsTheUserNameOrAShortMachineHash()
        {
            string user = Environment.UserDomainName + "\\" + Environment.UserName;
            // In the user context both the full and the short identifier are the domain and user
            // name joined by a backslash.
            Assert.Equal(user, _control.GetContextSensitiveIdentifier(HardwareIDType.DiskSerial));
            Assert.Equal(user, _control.GetContextSensitiveIdentifierShort(HardwareIDType.DiskSerial));

            // With a null context, the short identifier is expected to be six characters long.
            var machine = new NorlaRaControl(null);
            Assert.Equal(6, machine.GetContextSensitiveIdentifierShort(HardwareIDType.DiskSerial).Length);
        }

        [Fact]
        public void TheActivationWindowShowsProductsAndIdentifierAndTheRefusal()
        {
            using (var window = new ActivateWindow(_context) { ProgrammNames = new List<string> { "itbmapi", "other" } })
            {
                // Show is needed because PerformClick raises Click only on a button that can be
                // selected, which requires the form to be visible.
                window.Show();
                var products = (ComboBox)window.Controls.Find("productBox", true).Single();
                Assert.Equal(new object[] { "itbmapi", "other" }, products.Items.Cast<object>());
                Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, window.Controls.Find("machineLabel", true).Single().Text);
                Assert.IsType<BELSAVELGradientPanel>(window.Controls[0]);

                window.Controls.Find("serialBox", true).Single().Text = "SERIAL-1234";
                ((Button)window.Controls.Find("onlineButton", true).Single()).PerformClick();

                // The refusal shows in responseLabel, and the window stays open without
                // DialogResult.OK.
                Assert.Equal("failed\r\nfailed", window.Controls.Find("responseLabel", true).Single().Text);
                Assert.NotEqual(DialogResult.OK, window.DialogResult);
                Assert.True(window.Visible);
            }
        }

        [Fact]
        public void TheAboutWindowShowsNameAndVersion()
        {
            using (var window = new AboutWindow { ProgramName = "MAPI for ExchangeOnline", ProgramVersion = "2.1.0" })
            {
                window.Show();
                Assert.Equal("MAPI for ExchangeOnline", window.Controls.Find("nameLabel", true).Single().Text);
                Assert.Equal("2.1.0", window.Controls.Find("versionLabel", true).Single().Text);
                // The name label is expected to sit on the gradient panel.
                Assert.IsType<BELSAVELGradientPanel>(window.Controls.Find("nameLabel", true).Single().Parent);
            }
        }

        public void Dispose()
        {
            _server.Dispose();
            // BaseDir exists only if something created it during the test, hence the check before
            // deleting.
            if (Directory.Exists(_context.BaseDir))
            {
                Directory.Delete(_context.BaseDir, true);
            }
        }
    }
}
