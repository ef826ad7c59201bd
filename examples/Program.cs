// Starts the libraries' jobs and does the setup host's part for lorraRia's InstallerAction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using BrideRio;
using lorraRia;
using NorlaRa;

namespace Examples
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The first argument picks the command, and each command also needs an exact argument
            // count; anything else prints the usage to standard error and returns 2, while a
            // finished command returns 0.
            string command = args.Length > 0 ? args[0] : "";
            if (command == "docs" && args.Length == 6)
            {
                // The base URL list is replaced by a list holding only the given URL before the
                // lookup.
                WelriTo.WelriTo.BaseURLs = new List<string> { args[1] };
                Console.WriteLine(WelriTo.WelriTo.GetDocuemntationURL(args[2], args[3], args[4], args[5]));
            }
            else if (command == "update" && (args.Length == 4 || args.Length == 5))
            {
                UpdateChecker.BaseURLs = new List<string> { args[1] };
                // The version must have at least three dot-separated integers: 2.4.1 gives major
                // 2, minor 4 and build 1, while 2.4 throws IndexOutOfRangeException and a
                // non-number throws FormatException.
                int[] version = Array.ConvertAll(args[3].Split('.'), int.Parse);
                var result = UpdateChecker.CheckForNewVersionAsync(version[0], version[1], version[2], args[2]).GetAwaiter().GetResult();
                Console.WriteLine("Version: " + result.Item1 + ", newer: " + result.Item3);
                Console.WriteLine(result.Item2);
                if (args.Length == 5)
                {
                    // With a fifth argument the update is also downloaded to that path, and each
                    // progress report is printed as received / total.
                    UpdateChecker.DownloadUpdateAsync(args[2], args[4], (received, total) => Console.WriteLine(received + " / " + total)).GetAwaiter().GetResult();
                }
            }
            else if ((command == "install" || command == "uninstall") && args.Length == 2)
            {
                // The setup host's part is to give InstallerAction a fresh InstallContext whose
                // assemblypath parameter points at lorraRia.dll in the given folder, made absolute
                // first.
                var action = new InstallerAction { Context = new InstallContext() };
                action.Context.Parameters["assemblypath"] = Path.Combine(Path.GetFullPath(args[1]), "lorraRia.dll");
                // Install and Commit share one state dictionary, so Commit sees what Install
                // stored; uninstall starts from an empty state.
                var state = new Hashtable();
                if (command == "install")
                {
                    action.Install(state);
                    action.Commit(state);
                }
                else
                {
                    action.Uninstall(state);
                }
                Console.WriteLine(command + " done");
            }
            else if (command == "activate" && args.Length == 3)
            {
                HttpsCommunicator.BaseURL = args[1];
                Console.WriteLine(new NorlaRaControl(null).ShowActivationWindow(args[2]));
            }
            else if (command == "about" && args.Length == 3)
            {
                Console.WriteLine(new NorlaRaControl(null).ShowAboutDialog(args[1], args[2]));
            }
            else
            {
                Console.Error.WriteLine("usage: Examples.exe docs <base url> <project> <version> <language> <file>");
                Console.Error.WriteLine("       Examples.exe update <base url> <project> <major.minor.build> [<save path>]");
                Console.Error.WriteLine("       Examples.exe install|uninstall <folder>");
                Console.Error.WriteLine("       Examples.exe activate <licence server url> <product>");
                Console.Error.WriteLine("       Examples.exe about <name> <version>");
                return 2;
            }
            return 0;
        }
    }
}
