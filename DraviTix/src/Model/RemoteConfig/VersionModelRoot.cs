/*
 * Maps per-platform version data from JSON, holding one VersionModel for Android and one for iOS.
 */
using Newtonsoft.Json;

namespace DraviTix.Model.RemoteConfig
{
    public class VersionModelRoot
    {
        [JsonProperty("android")]
        public VersionModel Android { get; set; }

        [JsonProperty("ios")]
        public VersionModel Ios { get; set; }
    }

    /// <summary>
    /// All four values are strings, so comparing versions needs parsing first; plain string order
    /// would rank "10" below "9".
    /// </summary>
    public class VersionModel
    {
        [JsonProperty("minimum_build")]
        public string MinimumBuild { get; set; }
        
        [JsonProperty("minimum_version")]
        public string MinimumVersion { get; set; }

        [JsonProperty("store_build")]
        public string StoreBuild { get; set; }

        [JsonProperty("store_version")]
        public string StoreVersion { get; set; }
    }
}
