/*
 * Exercises MainWindowViewModel against the real per-user config file and token cache paths. Each
 * test seeds files, builds a fresh view model and checks what it writes back or reports, and
 * Dispose deletes both files so no test sees another's leftovers. The first test reads Config.json
 * after every property set, showing that each setter saves by itself rather than waiting for a
 * separate save call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using briveZa.Data;
using briveZa.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class MainWindowViewModelTests : TestEnvironment, IDisposable
    {
        /// <summary>
        /// Config.json is read straight from this location after each setter, so it has to match
        /// where the view model saves its settings.
        /// </summary>
        private static string ConfigPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\it@business\ITBMAPI\Config.json";
        }

        /// <summary>
        /// Token cache location that the logout test seeds and Dispose removes.
        /// </summary>
        private static string CachePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ExampleVendor\ITBMAPI\.msalcache.bin3";
        }

        private static JObject SavedConfig()
        {
            return JObject.Parse(File.ReadAllText(ConfigPath()));
        }

        [Fact]
        public void EachOptionIsSavedAtOnceAndTheRadioGettersStayExclusive()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath()));
            // A stored LoginOption of 0 is the starting point; with SupportsWAM false the
            // constructor is expected to leave UseAnyAccount selected and write 2 back at once.
            File.WriteAllText(ConfigPath(), "{\"LoginOption\":0}");
            var viewModel = new MainWindowViewModel();
            Assert.False(viewModel.SupportsWAM);
            Assert.True(viewModel.UseAnyAccount);
            Assert.False(viewModel.UseSignedInWindowsAccount);
            Assert.Equal(2, (int)SavedConfig()["LoginOption"]);

            // Delayed plus TimeSpan gives SendOption 2 and DelayOption 1; the later Instant =
            // false must not change that, so clearing a radio neither selects nor saves anything.
            viewModel.SendOptionDelayed = true;
            viewModel.SendOptionDelayedTimeSpan = true;
            viewModel.SendOptionInstant = false;
            Assert.Equal(2, (int)SavedConfig()["SendOption"]);
            Assert.Equal(1, (int)SavedConfig()["DelayOption"]);
            // The radio getters follow the single saved option, so only one send option and one
            // delay combination read true.
            Assert.False(viewModel.SendOptionDraft || viewModel.SendOptionInstant || viewModel.SendOptionDelayedClockTime);
            Assert.True(viewModel.SendOptionDelayedAndSendOptionDelayedTimeSpan);
            Assert.False(viewModel.SendOptionDelayedAndSendOptionDelayedClockTime);

            // Selecting Instant replaces the saved value with 1, and both delayed getters drop to
            // false.
            viewModel.SendOptionInstant = true;
            Assert.Equal(1, (int)SavedConfig()["SendOption"]);
            Assert.False(viewModel.SendOptionDelayed || viewModel.SendOptionDelayedAndSendOptionDelayedTimeSpan);

            viewModel.SendDelayedHour = 3;
            viewModel.SendDelayedMinutes = 45;
            viewModel.SendDelayedClockTime = new DateTime(2000, 1, 1, 8, 15, 0);
            viewModel.UseCustomFromAddress = true;
            viewModel.FromAdress = "team@example.org";
            // One read after all five setters is enough because each setter has already saved.
            JObject saved = SavedConfig();
            Assert.Equal(3, (int)saved["SendDelayedHour"]);
            Assert.Equal(45, (int)saved["SendDelayedMinutes"]);
            Assert.Equal(new DateTime(2000, 1, 1, 8, 15, 0), (DateTime)saved["SendDelayedClockTime"]);
            Assert.True((bool)saved["UseCustomFromAddress"]);
            Assert.Equal("team@example.org", (string)saved["FromAdress"]);
        }

        [Fact]
        public void WithoutActivationTheLogSaysSoOnceAndRegistrationIsBlocked()
        {
            // Shared licence singleton, set before construction so the view model sees an
            // unactivated product.
            BELSAVELMapiLicense.Instance.IsActivated = false;
            var viewModel = new MainWindowViewModel();
            // Captured after construction so the check below isolates what the activation getter
            // adds to the log.
            string before = viewModel.LogText;

            Assert.False(viewModel.IsProductActivated);
            // Read twice on purpose: the two log lines must appear only once, so the getter
            // reports the missing activation a single time.
            Assert.False(viewModel.IsProductActivated);
            Assert.False(viewModel.RegisterUserMapiDllCommand.CanExecute(null));
            Assert.Equal(before + "Produkt ist nicht aktivert" + Environment.NewLine + "Klicken Sie auf 'Produkt aktivieren'" + Environment.NewLine, viewModel.LogText);

            // Assigning LogText appends the value plus a newline instead of replacing the text.
            viewModel.LogText = "eins";
            viewModel.LogText = "zwei";
            Assert.EndsWith("eins" + Environment.NewLine + "zwei" + Environment.NewLine, viewModel.LogText);
        }

        [Fact]
        public void AFailedLogoutReachesTheErrorCallback()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath()));
            // Puts a three-byte file at the cache path before logout runs.
            File.WriteAllBytes(CachePath(), new byte[] { 1, 2, 3 });
            var error = new TaskCompletionSource<string>();
            // TrySetResult keeps the first message and ignores any later callback instead of
            // throwing.
            var viewModel = new MainWindowViewModel { ErrorMessageCallback = s => error.TrySetResult(s) };

            viewModel.Logout();

            // Wait returns false after ten seconds, so a logout that never reports fails the test
            // rather than hanging it.
            Assert.True(error.Task.Wait(10000));
        }

        /// <summary>
        /// xUnit calls this after every test in the class, removing both files for the next one.
        /// </summary>
        public void Dispose()
        {
            File.Delete(ConfigPath());
            File.Delete(CachePath());
        }
    }
}
