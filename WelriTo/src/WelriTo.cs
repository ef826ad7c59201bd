/*
 * Finds a documentation page by joining each base address with project, version, language and file
 * name, then requesting each candidate over HTTP and returning the first that answers. The numeric
 * overloads build a "major.minor.build" string and pass it to the string overload. A 404 response
 * moves on to the next base, while other web errors stop the search. An empty string means no base
 * had the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace WelriTo {
    public static class WelriTo {
        /// <summary>
        /// Bases are tried in list order, so an earlier entry wins when several host the same page.
        /// </summary>
        public static List<string> BaseURLs { get; set; } = new List<string> { "https://docs.vendor.example/app/2/", "https://docs.vendor.example/app/" };

        public static string GetDocuemntationURL(string projectName, string version, string language, string fileName) {
            //Make sure we have what we need
            if (string.IsNullOrWhiteSpace(projectName)) {
                throw new ArgumentException("Invalid Project Name '" + projectName + "'");
            }

            if (string.IsNullOrWhiteSpace(version)) {
                throw new ArgumentNullException("version");
            }

            if (string.IsNullOrWhiteSpace(language)) {
                throw new ArgumentNullException("language");
            }

            if (string.IsNullOrWhiteSpace(fileName)) {
                throw new ArgumentNullException("fileName");
            }

            //Building the URL
            foreach (string baseURL in BaseURLs) {
                // For base B, project "Foo", version "1.2.3", language "en" and file "a.htm", this
                // gives B + "Foo/help/1.2.3/en/a.htm", so each base must end with a slash.
                string strUrl = baseURL + projectName + @"/help/" + version + @"/" + language + @"/" + fileName;

                if (URLExists(strUrl)) {
                    return strUrl;
                }
            }

            //Not found
            return "";

        }

        public static string GetDocuemntationURL(string projectName, FileVersionInfo version, string language, string fileName) {

            string versionString = string.Format("{0}.{1}.{2}", version.ProductMajorPart, version.ProductMinorPart, version.ProductBuildPart);

            return GetDocuemntationURL(projectName, versionString, language, fileName);
        }

        public static string GetDocuemntationURL(string projectName, int productMajorPart, int productMinorPart, int productBuildPart, string language, string fileName) {

            string versionString = string.Format("{0}.{1}.{2}", productMajorPart, productMinorPart, productBuildPart);

            return GetDocuemntationURL(projectName, versionString, language, fileName);
        }

        private static bool URLExists(string url) {

            using (WebClient client = new WebClient()) {
                client.Headers.Add("User-Agent: Other");
                try {

                    // The whole page is downloaded only to prove it exists, and the content is
                    // discarded.
                    client.DownloadString(url);

                    return true;
                }
                catch (WebException e) {
                    HttpWebResponse response = e.Response as HttpWebResponse;

                    // Errors without an HTTP response, such as timeouts, and any status other than
                    // 404 fall through and are rethrown.
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound) {
                        return false;
                    }

                    throw e;
                }
            }

        }

    }
}
