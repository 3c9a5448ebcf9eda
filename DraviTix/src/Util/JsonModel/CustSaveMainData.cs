/*
 * Reads a save response: status text, an integer success flag, the out_ok output value, and the
 * resulting customer code as a string.
 */
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class CustSaveMainData
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [JsonProperty("out_ok")]
        public string OutOk { get; set; }

        [JsonProperty("sCustCode")]
        public string SCustCode { get; set; }
    }
}
