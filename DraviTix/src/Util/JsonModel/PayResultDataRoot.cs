/*
 * Response envelope Newtonsoft fills with a numeric code, a message and a nested PayResultData
 * payload.
 */
namespace DraviTix.Util.JsonModel
{
    using Newtonsoft.Json;

    public class PayResultDataRoot
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("response")]
        public PayResultData Response { get; set; }
    }


}
