/*
 * Appends timestamped lines to a log file, creating its folder first, under a static lock so
 * threads of this program write one entry at a time.
 */
using System;
using System.IO;


namespace briveZa.Helper
{
    public class LogHelper
    {
        private static object _fileLock = new object();

        public static void WriteLog(string filePath, string logText)
        {
            // A null, empty or blank path turns logging off silently.
            if (!String.IsNullOrWhiteSpace(filePath))
            {
                lock (_fileLock)
                {
                    filePath = System.IO.Path.GetFullPath(filePath);

                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));

                    string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss  ");
                    File.AppendAllText(filePath, time + logText + "\r\n");
                }
            }
        }

        public LogHelper()
        {

        }

    }
}
