/*
 * Checks a project's update folder on one or more web servers for a newer release, reads its
 * notes, and downloads its installer. The public methods build one project URL per entry in
 * BaseURLs and pass them to DownloadFileTaskAsync. That method tries each server and file name in
 * order and moves on only after a 404. A version check reads a dotted number from version.txt and
 * compares it with the caller's version, then fetches a readme in the UI language if one exists.
 * Every method sets the process-wide TLS protocol before it uses its own WebClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace BrideRio {
    public static class UpdateChecker {
        /// <summary>
        /// Each entry is joined directly to the project name and "/", so it must end with a slash.
        /// The list order sets which server is tried first, and every call reads the list at its
        /// start.
        /// </summary>
        public static List<string> BaseURLs { get; set; } = new List<string>{
            "https://updates.example/app/2/",
            "https://updates.example/app/"
        };

        /// <summary>
        /// Only the product major, minor and build parts are compared; the private part is ignored.
        /// </summary>
        public async static Task<Tuple<string, string, bool>> CheckForNewVersionAsync(System.Diagnostics.FileVersionInfo currentVersion, string projectName) {
            return await CheckForNewVersionAsync(
                currentVersion.ProductMajorPart,
                currentVersion.ProductMinorPart,
                currentVersion.ProductBuildPart,
                projectName
            );
        }

        public async static Task<Tuple<string, string, bool>> CheckForNewVersionAsync(int productMajorPart, int productMinorPart, int productBuildPart, string projectName) {
            if (string.IsNullOrWhiteSpace(projectName)) {
                throw new ArgumentException("Invalid Project Name '" + projectName + "'");
            }

            // Only the unique name is kept. The empty file that GetTempFileName creates is removed
            // at once, and the download recreates it.
            string tmpPath = Path.GetTempFileName();
            File.Delete(tmpPath);

            List<string> projURLs = new List<string>();
            foreach(var baseURL in BaseURLs) {
                projURLs.Add(baseURL + projectName + "/");
            }

            bool isNewer = false;
            string readme = "";
            // This assignment changes ServicePointManager for the whole process, not just this
            // client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                  SecurityProtocolType.Tls11 |
                  SecurityProtocolType.Tls12;
            using(WebClient cl = new WebClient()) {
                cl.Headers.Add("User-Agent: Other");
                bool success;

                // The lower-case name is tried first on each server, then the capitalised one,
                // before the next server is tried.
                success = await DownloadFileTaskAsync(cl, tmpPath, projURLs, "version.txt", "Version.txt");

                if (success) {
                    var versionInfo = GetVersionInfoFromTextFile(tmpPath);
                    int remoteMajorPart = versionInfo.Item1;
                    int remoteMinorPart = versionInfo.Item2;
                    int remoteBuildPart = versionInfo.Item3;
                    string remVersionText = versionInfo.Item4;

                    // The parts are compared in order, major then minor then build. For example,
                    // current 1.4.2 against remote 1.5.0 is newer because the minor part is
                    // greater. Remote 1.4.2 is not newer because all parts are equal.
                    if (remoteMajorPart > productMajorPart) {
                        isNewer = true;
                    } else if (remoteMajorPart == productMajorPart) {
                        if (remoteMinorPart > productMinorPart) {
                            isNewer = true;
                        } else if (remoteMinorPart == productMinorPart) {
                            if (remoteBuildPart > productBuildPart) {
                                isNewer = true;
                            }
                        }
                    }

                    // With a German UI culture this gives "de", so readme_de.txt, Readme_de.txt,
                    // readme.txt and Readme.txt are tried on the first server before any on the
                    // second.
                    var twoLetterLC = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

                    // The version file has already been parsed, so the same temp path is reused
                    // and overwritten.
                    success = await DownloadFileTaskAsync(cl, tmpPath, projURLs, $"readme_{twoLetterLC}.txt", $"Readme_{twoLetterLC}.txt", "readme.txt", "Readme.txt");

                    if (success) {
                        readme = File.ReadAllText(tmpPath);
                        File.Delete(tmpPath);

                        return new Tuple<string, string, bool>(remVersionText, readme, isNewer);
                    } else {
                        // Download Readme failed
                        File.Delete(tmpPath);
                        // A version file without any readme still makes the check report no
                        // version and no update.
                        return new Tuple<string, string, bool>("", "", false);
                    }
                } else {
                    // Download VERSION.txt failed
                    File.Delete(tmpPath);
                    return new Tuple<string, string, bool>("", "", false);
                }
            }
        }

        public async static Task DownloadUpdateAsync(string projectName, string savePath, Action<long, long> progress) {
            string tmpPath = Path.GetTempFileName();
            List<string> projURLs = new List<string>();
            foreach(var baseURL in BaseURLs) {
                projURLs.Add(baseURL + projectName + "/");
            }

            // The handler is attached only after download.txt has been fetched, so progress
            // reflects the real file alone.
            DownloadProgressChangedEventHandler progressHandler = delegate (object s, DownloadProgressChangedEventArgs e) {
                progress(e.BytesReceived, e.TotalBytesToReceive);
            };
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                  SecurityProtocolType.Tls11 |
                  SecurityProtocolType.Tls12;
            using(WebClient cl = new WebClient()) {
                cl.Headers.Add("User-Agent: Other");

                string realDownloadFileName;
                try {
                    // download.txt holds the name of the actual file to fetch. The finally block
                    // removes the temp file whether or not the download succeeds.
                    if (!await DownloadFileTaskAsync(cl, tmpPath, projURLs, "download.txt", "Download.txt")) {
                        throw new FileNotFoundException("Download.txt not found for project '" + projectName + "'", "download.txt");
                    }
                    realDownloadFileName = File.ReadAllText(tmpPath);
                } finally {
                    File.Delete(tmpPath);
                }

                cl.DownloadProgressChanged += progressHandler;
                if (!await DownloadFileTaskAsync(cl, savePath, projURLs, realDownloadFileName)) {
                    throw new FileNotFoundException(realDownloadFileName + " not found for project '" + projectName + "'", realDownloadFileName);
                }
            }
        }

        /// <summary>
        /// Does the same lookup as the first half of DownloadUpdateAsync and returns the file's raw
        /// text without downloading that file.
        /// </summary>
        public async static Task<string> GetDownloadFileName(string projectName) {
            List<string> projURLs = new List<string>();
            foreach(var baseURL in BaseURLs) {
                projURLs.Add(baseURL + projectName + "/");
            }

            string tmpPath = Path.GetTempFileName();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                  SecurityProtocolType.Tls11 |
                  SecurityProtocolType.Tls12;
            using(WebClient cl = new WebClient()) {
                cl.Headers.Add("User-Agent: Other");

                string realDownloadFileName;
                try {
                    if (!await DownloadFileTaskAsync(cl, tmpPath, projURLs, "download.txt", "Download.txt")) {
                        throw new FileNotFoundException("Download.txt not found for project '" + projectName + "'", "download.txt");
                    }
                    realDownloadFileName = File.ReadAllText(tmpPath);
                } finally {
                    File.Delete(tmpPath);
                }

                return realDownloadFileName;
            }
        }

        /// <summary>
        /// The text must have at least three dot-separated integers; extra parts are ignored. A
        /// non-numeric part throws, and fewer than three parts fail at the index. The fourth item
        /// is the unparsed text.
        /// </summary>
        private static Tuple<int, int, int, string> GetVersionInfoFromTextFile(string path) {
            List<int> res = new List<int>();
            var inString = File.ReadAllText(path);
            inString.Split('.').ToList().ForEach(d => {
                res.Add(Convert.ToInt32(d));
            });
            return new Tuple<int, int, int, string>(res[0], res[1], res[2], inString);
        }

        /// <summary>
        /// Servers form the outer loop and file names the inner one, so the first server's last
        /// fallback name is tried before the second server's first name. The client is shared, so
        /// headers and handlers carry over.
        /// </summary>
        private async static Task<bool> DownloadFileTaskAsync(WebClient cl, string dowloadToPath, List<string> baseURLs, params string[] fileNamesToTry) {
            foreach(var burl in baseURLs) {
                foreach(var fileName in fileNamesToTry) {
                    try {
                        await cl.DownloadFileTaskAsync(new Uri(burl + fileName), dowloadToPath);
                        return true;
                    } catch(WebException we) {
                        // Only an HTTP 404 moves on to the next candidate. Other status codes and
                        // failures with no HTTP response are rethrown.
                        if (we.Response is HttpWebResponse && ((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.NotFound) {
                            continue;
                        }
                        throw we;
                    }
                }
            }
            // This is reached only when every combination returned 404.
            return false;
        }
    }
}
