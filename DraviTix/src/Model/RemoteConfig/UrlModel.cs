/*
 * Maps a remote-config block of seven endpoint strings from JSON by their snake_case keys; each is
 * stored as given, and any key absent from the JSON leaves its property null.
 */
using Newtonsoft.Json;

namespace DraviTix.Model.RemoteConfig
{
    public class UrlModel
    {
        [JsonProperty("korea_network")]
        public string KoreaNetwork { get; set; }

        [JsonProperty("woori_network")]
        public string WooriNetwork { get; set; }

        [JsonProperty("signalr_hub")]
        public string SignalRHub { get; set; }

        [JsonProperty("db_mapping")]
        public string DbMapping { get; set; }

        [JsonProperty("iamport_token")]
        public string IamportToken { get; set; }

        [JsonProperty("cargo_fee")]
        public string CargoFee { get; set; }

        [JsonProperty("call_rider")]
        public string CallRider { get; set; }
    }
}
