using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DraviTix.Configuration
{
    /// <summary>
    /// Request tokens and headers of the company, Kakao and Iamport APIs, read from settings
    /// "defined" (the server stand-in checks the same values).
    /// </summary>
    public static class Defined
    {
        public static readonly string SYNETEC_TOKEN = (string)SettingsFile.Section("defined")?["SYNETEC_TOKEN"];
        public static readonly Dictionary<string, string> SYNETEC_HEADER = Header("SYNETEC_HEADER");
        public static readonly Dictionary<string, string> KAKAO_HEADER = Header("KAKAO_HEADER");
        public static readonly Dictionary<string, string> IAMPORT_HEADER = Header("IAMPORT_HEADER");

        static Dictionary<string, string> Header(string key)
        {
            return SettingsFile.Section("defined")?[key]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>();
        }
    }
}
