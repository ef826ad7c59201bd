/*
 * Keeps the program's settings as a ConfigData object stored as JSON in Config.json, under the
 * local application data folder or a base folder given to the constructor. LoadConfig fills Data
 * from the file, or with defaults when the file is absent, logging through the callback;
 * SaveConfig writes Data back. Data stays null until LoadConfig runs.
 */
using System;
using System.IO;

using Newtonsoft.Json;

using talnoTo.Data;

namespace talnoTo
{
    public class Config
    {
        public ConfigData Data { get; private set; }

        private readonly string _BaseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\it@business\ITBMAPI\";
        private readonly string _CfgFileName = "Config.json";
        private readonly string _CfgPath = "";

        public Config()
        {
            _CfgPath = Path.Combine(_BaseDir, _CfgFileName);
        }

        public Config(string baseDir)
        {
            _BaseDir = baseDir;

            _CfgPath = Path.Combine(_BaseDir, _CfgFileName);
        }

        public void LoadConfig(Action<string> logText)
        {
            if (File.Exists(_CfgPath))
            {
                logText($"Config Path '{_CfgPath}' found. Loading Config...");

                var json = File.ReadAllText(_CfgPath);
                Data = JsonConvert.DeserializeObject<ConfigData>(json);

                logText($"Config loaded");
            }
            else
            {
                Data = new ConfigData();

                logText($"Config Path '{_CfgPath}' not found. Using Defaults");
            }
        }

        public void SaveConfig()
        {
            // Creating the folder first lets the first save succeed after defaults were used.
            Directory.CreateDirectory(_BaseDir);

            var json = JsonConvert.SerializeObject(Data);
            File.WriteAllText(_CfgPath, json);
        }
    }
}
