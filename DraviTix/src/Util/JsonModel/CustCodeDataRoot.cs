/*
 * Binds a code list response: the usual status envelope plus an sError string, with DtResult
 * holding CustCodeData rows.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class CustCodeDataRoot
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
        public List<CustCodeData> DtResult { get; set; }
        /// <summary>
        /// SError is the one field beyond the CompListDataRoot envelope; it is null when the key is
        /// absent.
        /// </summary>
        [JsonProperty("sError")]
        public string SError { get; set; }
    }
}
