/*
 * Binds a response whose httpStatus key, not nStatus, fills NStatus, and whose obj array becomes
 * the Data strings.
 */
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class CompDeptData
    {
        [JsonProperty("httpStatus")]
        public int NStatus { get; set; }
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }
        [JsonProperty("sMessage")]
        public string SMessage { get; set; }
        [JsonProperty("obj")]
        public string[] Data { get; set; }
    }
}
