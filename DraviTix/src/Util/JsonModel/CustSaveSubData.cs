/*
 * Reads a status reply carrying text and integer status plus message and error strings, each bound
 * to its camel-case JSON key.
 */
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class CustSaveSubData
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [JsonProperty("sMessage")]
        public string SMessage { get; set; }

        [JsonProperty("sError")]
        public string SError { get; set; }
    }
}
