/*
 * Checks three helpers on their own: Config's defaults, integer JSON format and save-load round
 * trip in a scratch folder, ArgumentHelper's parsing of the switch styles a command line may use,
 * and LogHelper's timestamped appending to a file.
 */
using System;
using System.IO;
using briveZa.Helper;
using Newtonsoft.Json.Linq;
using talnoTo;
using talnoTo.Types;
using Xunit;

namespace Tests
{
    public class ProgramPartsTests : TestEnvironment
    {
        [Fact]
        public void ConfigGivesDefaultsWithoutFileAndLoadsSavedSettingsBack()
        {
            string dir = Path.Combine(DataHome, "config-test");
            var config = new Config(dir);
            // No Config.json exists yet in dir, so loading yields the defaults AnyAccount,
            // OpenDraft and a delay hour of 1.
            config.LoadConfig(s => { });
            Assert.Equal(LoginOption.AnyAccount, config.Data.LoginOption);
            Assert.Equal(SendOption.OpenDraft, config.Data.SendOption);
            Assert.Equal(1, config.Data.SendDelayedHour);

            config.Data.SendOption = SendOption.InstandDelayed;
            config.Data.DelayOption = DelayOption.TimeSpan;
            config.Data.SendDelayedMinutes = 15;
            config.Data.FromAdress = "team@example.org";
            // SaveConfig writes Config.json into dir with enums stored as numbers, InstandDelayed
            // as 2.
            config.SaveConfig();

            var json = JObject.Parse(File.ReadAllText(Path.Combine(dir, "Config.json")));
            Assert.Equal(JTokenType.Integer, json["SendOption"].Type);
            Assert.Equal(2, (int)json["SendOption"]);

            // A second instance shows the values come back from the file, not from memory.
            var loaded = new Config(dir);
            loaded.LoadConfig(s => { });
            Assert.Equal(SendOption.InstandDelayed, loaded.Data.SendOption);
            Assert.Equal(DelayOption.TimeSpan, loaded.Data.DelayOption);
            Assert.Equal(15, loaded.Data.SendDelayedMinutes);
            Assert.Equal("team@example.org", loaded.Data.FromAdress);
        }

        [Fact]
        public void ArgumentHelperReadsEveryForm()
        {
            // Covers space, double-dash, colon and equals separators; the repeated -a keeps its
            // first value v, and a switch with no value, such as --b or the trailing -flag, reads
            // as "true".
            var arguments = new ArgumentHelper(new[] { "-a", "v", "--b", "/c:\"Test-:-work\"", "-d=happy", "-a", "w", "-e", "'x'", "-maildata=/tmp/a=b.json", "-flag" });
            Assert.Equal("v", arguments["a"]);
            Assert.Equal("true", arguments["b"]);
            // Only the outer double quotes are removed; the colon and dashes inside the value
            // survive.
            Assert.Equal("Test-:-work", arguments["c"]);
            // Looked up as D although given as -d, so keys ignore case.
            Assert.Equal("happy", arguments["D"]);
            Assert.Equal("x", arguments["e"]);
            // Split only at the first equals sign, and a value beginning with a slash is not taken
            // as a new switch.
            Assert.Equal("/tmp/a=b.json", arguments["maildata"]);
            Assert.Equal("true", arguments["flag"]);
            // Unknown keys give null, not an exception.
            Assert.Null(arguments["missing"]);

            // A mailto URL and a Windows path both contain colons, yet each is kept whole as the
            // value of the preceding switch.
            var mailto = new ArgumentHelper(new[] { "-mailto", "mailto:someone@example.org?subject=Hi", "-log", @"C:\Mail\send.log" });
            Assert.Equal(@"C:\Mail\send.log", mailto["log"]);
            Assert.Equal("mailto:someone@example.org?subject=Hi", mailto["mailto"]);
        }

        [Fact]
        public void LogHelperAppendsTimedLinesAndSkipsAnEmptyPath()
        {
            string path = Path.Combine(DataHome, "logs", "sub", "send.log");
            // The logs and sub folders are not created here, so WriteLog has to create them.
            LogHelper.WriteLog(path, "first");
            LogHelper.WriteLog(path, "second");
            // An empty path is expected to return without writing or throwing.
            LogHelper.WriteLog("", "nothing");

            // Each entry ends with CRLF, so two writes split into three parts, the last one empty.
            string[] lines = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(3, lines.Length);
            // Date, a space, the time with seconds, two spaces, then the message.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}  first$", lines[0]);
            Assert.EndsWith("  second", lines[1]);
            Assert.Equal("", lines[2]);
        }
    }
}
