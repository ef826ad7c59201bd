/*
 * Registers and unregisters a mail client under HKEY_LOCAL_MACHINE. Adding creates three things: a
 * Clients\Mail entry holding the DLL path and capabilities, a RegisteredApplications value
 * pointing at those capabilities, and a mailto URL class whose open command launches the
 * executable. Adding opens each key, or creates it if missing, and overwrites its values, so
 * running it again refreshes the paths. Removing deletes the two key trees but leaves the
 * RegisteredApplications value in place.
 */
using Microsoft.Win32;

namespace lorraRia.Helper {
  /// <summary>
  /// Provide Registry Helper Methods
  /// </summary>
  public static class RegistryHelper {


    /// <summary>
    /// Each key is opened only to test that it exists and is closed before its tree is deleted, so
    /// missing keys are skipped and repeated calls do nothing.
    /// </summary>
    public static void RemoveBelsavelMAPIEntrysFromHKLM() {
      RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail\BELSAVELMapi", true);
      if(key != null) {
        key.Close();
        // Deleting the tree also removes the nested Capabilities and UrlAssociations keys.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Clients\Mail\BELSAVELMapi");
      }

      key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\BELSAVELMapi.mailto", true);
      if(key != null) {
        key.Close();
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Classes\BELSAVELMapi.mailto");
      }
    }

    /// <summary>
    /// mapiDllPath is stored as DLLPath and exePath becomes the mailto open command.
    /// </summary>
    public static void AddBelsavelMAPIEntrysToHKLM(string mapiDllPath, string exePath) {

      RegistryKey regKey;

      #region HKLM "SOFTWARE\Clients\Mail\BELSAVELMapi"

      regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail", true);
      if (regKey == null) {
        regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Clients\Mail");
      }

      // The using disposes the parent handle once the child exists, so only one key stays open and
      // regKey now refers to the child.
      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("BELSAVELMapi");
      // An empty value name sets the key's default value.
      regKey.SetValue("", "BELSAVELMapi");
      regKey.SetValue("DLLPath", mapiDllPath);


      // Each CreateSubKey nests under the previous key, giving
      // BELSAVELMapi\Capabilities\UrlAssociations.
      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("Capabilities");
      regKey.SetValue("ApplicationDescription", "MAPI for Exchange Online");

      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("UrlAssociations");
      regKey.SetValue("mailto", "BELSAVELMapi.mailto");
      // The last child key is outside any using, so it must be closed explicitly.
      regKey.Close();

      #endregion

      #region HKLM "Software\RegisteredApplications"

      regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RegisteredApplications", true);
      if (regKey == null) {
        regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RegisteredApplications");
      }
      // The value is a path relative to HKLM naming the Capabilities key written above.
      regKey.SetValue("BELSAVELMapi", @"SOFTWARE\Clients\Mail\BELSAVELMapi\Capabilities");
      regKey.Close();

      #endregion

      #region HKLM   "SOFTWARE\Classes\BELSAVELMapi.mailto"

      regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\BELSAVELMapi.mailto", true);
      if (regKey == null) {
        regKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\BELSAVELMapi.mailto");
      }
      regKey.SetValue("", "BELSAVELMapi mailto handler");

      // Builds shell\open\command under the mailto class, releasing each parent as the next level
      // is created.
      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("shell");
      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("open");
      using (RegistryKey parentKey = regKey) regKey = parentKey.CreateSubKey("command");

      // For C:\App\briveZa.exe this gives "C:\App\briveZa.exe" -mailto "%1"; the
      // quotes keep spaced paths as one argument.
      regKey.SetValue("", "\"" + exePath + "\" -mailto \"%1\"");
      // Closes the command key, the only one still open after the chain.
      regKey.Close();
      #endregion
    }
  }
}
