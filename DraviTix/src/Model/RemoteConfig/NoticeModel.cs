/*
 * Maps a remote notice's title and content from JSON; missing keys leave null.
 */
using Newtonsoft.Json;

namespace DraviTix.Model.RemoteConfig
{
    public class NoticeModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
