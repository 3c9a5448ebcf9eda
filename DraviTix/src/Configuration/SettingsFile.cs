using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace DraviTix.Configuration
{
    /// <summary>
    /// Reads the settings file shared with the stand-ins: the path in DRAVITIX_SETTINGS, else
    /// settings.json beside the program. A missing file reads as empty, so every value keeps its
    /// default.
    /// </summary>
    public static class SettingsFile
    {
        static JObject root;

        /// <summary>
        /// The named top-level section, or null when it is absent.
        /// </summary>
        public static JToken Section(string name)
        {
            if (root == null)
            {
                string path = Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppContext.BaseDirectory, "settings.json");
                root = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            }
            return root[name];
        }

        /// <summary>
        /// Replaces the first matching literal prefix of "hosts" in the url by its replacement;
        /// an url with no matching prefix is returned as it is.
        /// </summary>
        public static string MapHost(string url)
        {
            if (url != null && Section("hosts") is JObject hosts)
            {
                foreach (var host in hosts.Properties())
                {
                    if (url.StartsWith(host.Name, StringComparison.Ordinal))
                        return (string)host.Value + url.Substring(host.Name.Length);
                }
            }
            return url;
        }
    }
}
