/*
 * Reads the licence state first, then either runs the WPF settings window when there are no
 * arguments or sends one mail through GraphManager. The mail path requires an activated licence,
 * loads Config with a logger bound to the -log path and blocks on the async send. Every exception
 * there is logged and shown in a message box rather than escaping Main.
 */
using briveZa.Data;
using briveZa.Helper;
using briveZa.Properties;
using dordaVik;
using dordaVik.Data;
using dordaVik.Type;
using NorlaRa;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using talnoTo;

namespace briveZa
{
    /// <summary>
    /// Without arguments the settings window opens; -mailto and -maildata send a mail. Those two
    /// modes show their messages with WinForms, so no WPF type lies on their path.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ReadLicence();
            if (args.Length == 0)
            {
                RunWindow();
                return;
            }

            var arguments = new ArgumentHelper(args);
            string logPath = arguments["log"];
            string mailDataPath = arguments["maildata"];
            Action<string> log = s => LogHelper.WriteLog(logPath, s);
            // With arguments but neither -mailto nor -maildata, the program ends without any
            // message.
            if (arguments["mailto"] == null && mailDataPath == null)
            {
                return;
            }

            try
            {
                if (!BELSAVELMapiLicense.Instance.IsActivated)
                {
                    log(Strings.MAPI_for_Exchange_Online_nicht_aktiviert__Bitte_GUI_starten_und_auf__Produkt_aktivieren__klicken_);
                    MessageBox.Show(Strings.MAPI_for_Exchange_Online_nicht_aktiviert__Bitte_GUI_starten_und_auf__Produkt_aktivieren__klicken_, Strings.Warnung, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var config = new Config();
                config.LoadConfig(log);
                var graphManager = new GraphManager(config.Data, new EMailData(EmailDataParserStrictMode.Tolerant));
                if (arguments["mailto"] != null)
                {
                    log("Sending mailto");
                    // The whole argument list goes to the mailto sender, not only the mailto
                    // value.
                    graphManager.SendMailFromMAILTOAsync(args.ToList()).GetAwaiter().GetResult();
                }
                else if (File.Exists(mailDataPath))
                {
                    graphManager.SendMailFromJsonFileAsync(mailDataPath, log).GetAwaiter().GetResult();
                }
                else
                {
                    // Reached when -maildata names a path that doesn't exist; this is logged and
                    // shown, not thrown.
                    log(string.Format(Strings.E_Mail_Daten_nicht_gefunden____0__, mailDataPath));
                    MessageBox.Show(string.Format(Strings.E_Mail_Daten_nicht_gefunden____0__, mailDataPath), Strings.Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                log("Done");
            }
            catch (Exception ex)
            {
                log(ex.ToString());
                MessageBox.Show(ex.Message, Strings.Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Activated is whether NorlaRa finds an activation, full or demo, in the machine context.
        /// </summary>
        public static void ReadLicence()
        {
            // An empty string from IsAnyActivatedFullOrDemo means no program name was found, so
            // IsActivated becomes false.
            BELSAVELMapiLicense.Instance.IsActivated = new NorlaRaControl(null).IsAnyActivatedFullOrDemo(BELSAVELMapiLicense.PossibleProgNames) != "";
        }

        /// <summary>
        /// NoInlining keeps RunWindow a separate method, so Application and MainWindow are only
        /// resolved when it runs, and the mail modes never load WPF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunWindow()
        {
            new System.Windows.Application().Run(new MainWindow());
        }
    }
}
