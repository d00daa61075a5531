using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace evritra.mivenor.service.common.webservices
{
    /// <summary>
    /// The program's settings file, settings.json beside the program: sections of named values.
    /// The service addresses stand in its section "WebServices".
    /// </summary>
    public static class Configurations
    {
        private static string filePath = Path.Combine(AppContext.BaseDirectory, "settings.json");
        private static JObject settings;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                settings = null;
            }
        }

        public static string GetConfig(string key)
        {
            return GetConfig("WebServices", key);
        }

        /// <summary>
        /// Null when the file, the section or the key is missing.
        /// </summary>
        public static string GetConfig(string section, string key)
        {
            if (settings == null)
            {
                settings = File.Exists(filePath) ? JObject.Parse(File.ReadAllText(filePath)) : new JObject();
            }
            return (string)settings[section]?[key];
        }
    }
}
