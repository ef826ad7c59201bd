/*
 * Tests WelriTo's documentation URL lookup and UpdateChecker's version check and download against
 * StaticSite, a local web server whose pages and status codes each test fills in by path. Both
 * classes keep their base URLs in static lists, so every test sets them itself before calling.
 * Dispose stops the site after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using BrideRio;
using Xunit;

namespace Tests
{
    public class LibrariesTests : TestEnvironment, IDisposable
    {
        private readonly StaticSite _site = new StaticSite(FreePort());

        [Fact]
        public void WelriToTakesTheFirstSiteThatHasThePage()
        {
            WelriTo.WelriTo.BaseURLs = new List<string> { _site.Prefix + "v2/", _site.Prefix + "all/" };
            _site.Pages["/v2/app/help/2.1.0/de/start.htm"] = "v2";
            _site.Pages["/all/app/help/2.1.0/de/start.htm"] = "all";
            _site.Pages["/all/app/help/2.1.0/de/other.htm"] = "all";

            // The URL is base, app, help, version, language and page; the version may be given as
            // numbers or as text. The first base URL whose site has the page wins, here v2.
            Assert.Equal(_site.Prefix + "v2/app/help/2.1.0/de/start.htm", WelriTo.WelriTo.GetDocuemntationURL("app", 2, 1, 0, "de", "start.htm"));
            Assert.Equal(_site.Prefix + "all/app/help/2.1.0/de/other.htm", WelriTo.WelriTo.GetDocuemntationURL("app", "2.1.0", "de", "other.htm"));
            // A page found on no site gives an empty string rather than an exception.
            Assert.Equal("", WelriTo.WelriTo.GetDocuemntationURL("app", "2.1.0", "de", "missing.htm"));

            // A 500 on the first site makes the lookup throw instead of going on to the second
            // site, which has the page.
            _site.Statuses["/v2/app/help/2.1.0/de/other.htm"] = 500;
            Assert.Throws<WebException>(() => WelriTo.WelriTo.GetDocuemntationURL("app", "2.1.0", "de", "other.htm"));

            // Whitespace as the app name gives ArgumentException, while an empty version, a null
            // language and a whitespace page give ArgumentNullException.
            Assert.Throws<ArgumentException>(() => WelriTo.WelriTo.GetDocuemntationURL(" ", "2.1.0", "de", "start.htm"));
            Assert.Throws<ArgumentNullException>(() => WelriTo.WelriTo.GetDocuemntationURL("app", "", "de", "start.htm"));
            Assert.Throws<ArgumentNullException>(() => WelriTo.WelriTo.GetDocuemntationURL("app", "2.1.0", null, "start.htm"));
            Assert.Throws<ArgumentNullException>(() => WelriTo.WelriTo.GetDocuemntationURL("app", "2.1.0", "de", " "));
        }

        [Fact]
        public void UpdateCheckerComparesVersionsAndFindsTheReadme()
        {
            UpdateChecker.BaseURLs = new List<string> { _site.Prefix };
            // The readme in the UI language, such as readme_de.txt under German, is expected in
            // preference to readme.txt.
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            _site.Pages["/app/version.txt"] = "2.3.4";
            _site.Pages["/app/readme.txt"] = "general";
            _site.Pages["/app/readme_" + language + ".txt"] = "own language";
            _site.Pages["/other/Version.txt"] = "1.0.0";
            _site.Pages["/other/readme.txt"] = "general";

            // Item3 says whether the site's version is newer than the given one. Against 2.3.4,
            // the version 2.3.3 gives true, 2.3.4 and 3.0.0 give false, and 1.9.9 gives true.
            var newer = UpdateChecker.CheckForNewVersionAsync(2, 3, 3, "app").GetAwaiter().GetResult();
            Assert.Equal(Tuple.Create("2.3.4", "own language", true), newer);
            Assert.False(UpdateChecker.CheckForNewVersionAsync(2, 3, 4, "app").GetAwaiter().GetResult().Item3);
            Assert.False(UpdateChecker.CheckForNewVersionAsync(3, 0, 0, "app").GetAwaiter().GetResult().Item3);
            Assert.True(UpdateChecker.CheckForNewVersionAsync(1, 9, 9, "app").GetAwaiter().GetResult().Item3);
            // The other product's Version.txt, with a capital V, is still expected to be found,
            // and with no readme in the UI language the general one comes back.
            Assert.Equal(Tuple.Create("1.0.0", "general", false), UpdateChecker.CheckForNewVersionAsync(1, 0, 0, "other").GetAwaiter().GetResult());
            // A product without any pages gives empty strings and false.
            Assert.Equal(Tuple.Create("", "", false), UpdateChecker.CheckForNewVersionAsync(1, 0, 0, "missing").GetAwaiter().GetResult());
        }

        [Fact]
        public void UpdateCheckerDownloadsTheNamedFileWithProgress()
        {
            UpdateChecker.BaseURLs = new List<string> { _site.Prefix };
            _site.Pages["/app/download.txt"] = "setup-2.3.4.msi";
            _site.Pages["/app/setup-2.3.4.msi"] = new string('x', 200000);
            string savePath = Path.Combine(DataHome, "setup.msi");
            long lastReceived = 0;

            // download.txt names the file to fetch, which DownloadUpdateAsync saves under
            // savePath, reporting bytes received through the callback.
            Assert.Equal("setup-2.3.4.msi", UpdateChecker.GetDownloadFileName("app").GetAwaiter().GetResult());
            UpdateChecker.DownloadUpdateAsync("app", savePath, (received, total) => lastReceived = received).GetAwaiter().GetResult();

            Assert.Equal(200000, new FileInfo(savePath).Length);
            Assert.True(lastReceived > 0);

            _site.Pages["/other/"] = "index";
            _site.Pages["/moved/download.txt"] = "setup-3.0.0.msi";
            string missingPath = Path.Combine(DataHome, "missing.msi");
            // FileNotFoundException is expected both without download.txt and when download.txt
            // names a file the site lacks; the first case also leaves no file at the save path.
            Assert.Throws<FileNotFoundException>(() => UpdateChecker.DownloadUpdateAsync("other", missingPath, (received, total) => { }).GetAwaiter().GetResult());
            Assert.False(File.Exists(missingPath));
            Assert.Throws<FileNotFoundException>(() => UpdateChecker.DownloadUpdateAsync("moved", missingPath, (received, total) => { }).GetAwaiter().GetResult());
        }

        public void Dispose()
        {
            _site.Dispose();
        }
    }
}
