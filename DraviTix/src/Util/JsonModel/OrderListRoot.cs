/*
 * Wraps a list response in the same envelope shape as OrderInfoExtRoot, with DtResult holding
 * OrderListData rows and left null when dtResult is missing or JSON null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class OrderListRoot
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [JsonProperty("sMessage")]
        public string SMessage { get; set; }

        [JsonProperty("nColCount")]
        public int NColCount { get; set; }

        [JsonProperty("nRowCount")]
        public int NRowCount { get; set; }

        [JsonProperty("out_ok")]
        public string OutOk { get; set; }

        [JsonProperty("dtResult")]
        public List<OrderListData> DtResult { get; set; }
    }
}
