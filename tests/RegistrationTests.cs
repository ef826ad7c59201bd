/*
 * Runs the install, commit, uninstall and rollback phases of InstallerAction and checks the HKLM
 * keys they leave, then checks that per-user MAPI registration depends on those machine keys. The
 * two helpers named RegistryHelper are aliased as MachineRegistry and UserRegistry. Dispose
 * removes the machine entries and clears the default Clients\Mail value in both hives after each
 * test, so every test starts unregistered.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using lorraRia;
using Microsoft.Win32;
using NorlaRa.Data;
using Xunit;
using MachineRegistry = lorraRia.Helper.RegistryHelper;
using UserRegistry = briveZa.Helper.RegistryHelper;

namespace Tests
{
    /// <summary>
    /// InstallerAction driven as the setup host drives it, and the user's registration behind it.
    /// </summary>
    public class RegistrationTests : TestEnvironment, IDisposable
    {
        /// <summary>
        /// The default value of this key is the shell command run to open a mailto link.
        /// </summary>
        private const string CommandKey = @"SOFTWARE\Classes\BELSAVELMapi.mailto\shell\open\command";

        /// <summary>
        /// The action finds its install folder from the assemblypath parameter, as the installer
        /// host sets it; each phase gets a new action.
        /// </summary>
        private static InstallerAction HostedAction(string folder)
        {
            var action = new InstallerAction { Context = new InstallContext() };
            action.Context.Parameters["assemblypath"] = Path.Combine(folder, "lorraRia.dll");
            return action;
        }

        [Fact]
        public void InstallRegistersTheMailHandlerAndUninstallRemovesItWithTheLicenceFile()
        {
            string folder = Path.Combine(DataHome, "Program Files");
            // One state table passes from Install through Commit to Uninstall, as the host keeps
            // saved state between phases.
            var state = new Hashtable();
            HostedAction(folder).Install(state);
            HostedAction(folder).Commit(state);

            using (var command = Registry.LocalMachine.OpenSubKey(CommandKey))
            {
                // The exe path and %1, which the shell replaces with the link, are quoted so
                // spaces in Program Files don't split them; -mailto matches the switch
                // ArgumentHelper reads.
                Assert.Equal("\"" + Path.Combine(folder, "briveZa.exe") + "\" -mailto \"%1\"", command.GetValue(""));
            }
            using (var client = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail\BELSAVELMapi"))
            {
                Assert.Equal(Path.Combine(folder, "BelsavelMAPIDLL.dll"), client.GetValue("DLLPath"));
            }

            // The licence path comes from the machine context's BaseDir; the file is written only
            // so uninstall has something to delete.
            string licenceFile = NorlaRaContextFactory.Create(ContextSettings.Machine).BaseDir + "belsavelMAPI.lic";
            Directory.CreateDirectory(Path.GetDirectoryName(licenceFile));
            File.WriteAllText(licenceFile, "no licence");
            HostedAction(folder).Uninstall(state);

            Assert.Null(Registry.LocalMachine.OpenSubKey(CommandKey));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail\BELSAVELMapi"));
            Assert.False(File.Exists(licenceFile));
        }

        [Fact]
        public void RollbackRemovesTheKeysAndIgnoresMissingOnes()
        {
            MachineRegistry.AddBelsavelMAPIEntrysToHKLM("mapi.dll", "briveZa.exe");
            // The second rollback, with the keys already gone, must not throw.
            HostedAction(DataHome).Rollback(new Hashtable());
            HostedAction(DataHome).Rollback(new Hashtable());

            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\BELSAVELMapi.mailto"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail\BELSAVELMapi"));
        }

        [Fact]
        public void UserRegistrationNeedsTheMachineRegistration()
        {
            // Assert.Throws matches the exact Exception type, so a derived exception would fail
            // here.
            var refused = Assert.Throws<Exception>(() => UserRegistry.RegisterMAPIDllForUser());
            Assert.StartsWith("MAPI kann nicht registriert werden.", refused.Message);
            // The refused call must leave nothing registered for the user.
            Assert.False(UserRegistry.CheckMAPIDllForUserIsRegistered());

            MachineRegistry.AddBelsavelMAPIEntrysToHKLM("mapi.dll", "briveZa.exe");
            UserRegistry.RegisterMAPIDllForUser();

            Assert.True(UserRegistry.CheckMAPIDllForUserIsRegistered());
            // User registration sets the default value of HKCU Clients\Mail to the handler name.
            Assert.Equal("BELSAVELMapi", Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Clients\Mail").GetValue(""));
        }

        [Fact]
        public void RegistrationChecksIgnoreCase()
        {
            Assert.False(UserRegistry.CheckMAPIDllForMachineIsRegistered());
            // Lower and upper case names in the two hives still count as registered.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Clients\Mail").SetValue("", "belsavelmapi");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Clients\Mail").SetValue("", "BELSAVELMAPI");

            Assert.True(UserRegistry.CheckMAPIDllForUserIsRegistered());
            Assert.True(UserRegistry.CheckMAPIDllForMachineIsRegistered());
        }

        public void Dispose()
        {
            MachineRegistry.RemoveBelsavelMAPIEntrysFromHKLM();
            // DeleteValue with false ignores a missing value, and ?. skips the key if it does not
            // exist.
            Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail", true)?.DeleteValue("", false);
            Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Clients\Mail", true)?.DeleteValue("", false);
        }
    }
}
