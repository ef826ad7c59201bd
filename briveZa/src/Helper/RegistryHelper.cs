using briveZa.Properties;
using Microsoft.Win32;
using System;

namespace briveZa.Helper
{

    public static class RegistryHelper
    {


        /// <summary>
        /// Makes the handler the current user's default mail client, but only if it is already
        /// registered machine-wide; otherwise throws with a message asking for reinstallation.
        /// </summary>
        public static void RegisterMAPIDllForUser()
        {
            bool belsaVelMapiRegisteredForMachine = false;

            // HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail:
            using (RegistryKey machineKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail\BELSAVELMapi", false))
            {
                if (machineKey != null)
                {
                    belsaVelMapiRegisteredForMachine = true;
                }
            }

            if (belsaVelMapiRegisteredForMachine)
            {
                // Standardmailkonto

                var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Clients\\Mail", true);
                if (key == null) 
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Clients\\Mail", true);
                // The default (unnamed) value of Clients\Mail names the chosen mail client.
                key.SetValue("", "BELSAVELMapi");
                key.Close();
            }
            else
            {
                throw new Exception(String.Format(Strings.MAPI_kann_nicht_registriert_werden__MAPI_Handler_ist_dem_System_nicht_bekannt__Installieren_Sie_das_Programm_neu_));
            }
        }

        /// <summary>
        /// Prüft, ob diese Anwendung unter dem derzeit angemeldeten User-Profil als MAPI registriert ist
        /// </summary>
        /// <returns>Gibt True genau dann zurück, wenn der Anwendung als MAPI Provider unter dem derzeitig angemeldeten User-Profil registriert ist</returns>
        public static bool CheckMAPIDllForUserIsRegistered()
        {
            using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Clients\\Mail", false))
            {
                if (key != null)
                {
                    // A missing default value counts as an empty string; the name comparison ignores
                    // case.
                    if (string.Compare(key.GetValue("") == null ? "" : Convert.ToString(key.GetValue("")), "BELSAVELMapi", true) == 0)
                        return true;
                    else return false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Prüft, ob diese Anwedung für alle Benutzerkonten dieses PC als MAPI registriert ist.
        /// </summary>
        /// <returns>Gibt True genau dann zurück, wenn diese Anwdung für alle Benutzerkonten dies PC als MAPI Provider registriert ist.</returns>
        public static bool CheckMAPIDllForMachineIsRegistered()
        {
            // Reads the machine-wide default mail client under HKEY_LOCAL_MACHINE, which is
            // separate from the per-user setting.
            using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Clients\\Mail", false))
            {
                if (key != null)
                {
                    if (string.Compare(key.GetValue("") == null ? "" : Convert.ToString(key.GetValue("")), "BELSAVELMapi", true) == 0)
                        return true;
                    else return false;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
