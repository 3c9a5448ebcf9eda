/*
 * Describes the JSON reply whose dtResult array is read into a list of OrderInfoData rows. The
 * list is wrapped in the same sStatus, nStatus, sMessage, nColCount, nRowCount and out_ok envelope
 * used by the other root types here.
 */
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class OrderInfoRoot
    {
        [Newtonsoft.Json.JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [Newtonsoft.Json.JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [Newtonsoft.Json.JsonProperty("sMessage")]
        public string SMessage { get; set; }

        [Newtonsoft.Json.JsonProperty("nColCount")]
        public int NColCount { get; set; }

        [Newtonsoft.Json.JsonProperty("nRowCount")]
        public int NRowCount { get; set; }

        [Newtonsoft.Json.JsonProperty("out_ok")]
        public string OutOk { get; set; }

        [Newtonsoft.Json.JsonProperty("dtResult")]
        public List<OrderInfoData> DtResult { get; set; }
    }
}
