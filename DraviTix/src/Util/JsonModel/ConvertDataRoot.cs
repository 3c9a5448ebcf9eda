/*
 * Binds a conversion result for Json.NET: ConvertDataRoot carries success flags, typed result
 * slots and an exception field. ListConvertCustCode yields ConvertData rows, each holding numeric
 * codes and a registration string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class ConvertDataRoot
    {
        [JsonProperty("bOK")]
        public bool BOK { get; set; }
        /// <summary>
        /// Exception is Object, so any JSON shape or null fits; it is not a .NET Exception
        /// instance.
        /// </summary>
        [JsonProperty("exception")]
        public Object Exception { get; set; }
        [JsonProperty("bResult")]
        public bool BResult { get; set; }
        [JsonProperty("nResult")]
        public int NResult { get; set; }
        [JsonProperty("dResult")]
        public int DResult { get; set; }
        [JsonProperty("sResult")]
        public string SResult { get; set; }
        [JsonProperty("nResultArr")]
        public Object NResultArr { get; set; }
        [JsonProperty("dResultArr")]
        public Object DResultArr { get; set; }
        [JsonProperty("sResultArr")]
        public Object SResultArr { get; set; }
        [JsonProperty("listConvertCustCode")]
        public IEnumerable<ConvertData> ListConvertCustCode { get; set; }
    }


    public class ConvertData
    {
        /// <summary>
        /// Each int code defaults to 0 when its key is missing, which cannot be told apart from a
        /// zero that was actually sent.
        /// </summary>
        [JsonProperty("nTernNum")] public int NTernNum { get; set; }
        [JsonProperty("nKimsCode")] public int NKimsCode { get; set; }
        [JsonProperty("nKoreaCode")] public int NKoreaCode { get; set; }
        [JsonProperty("nWooriCode")] public int NWooriCode { get; set; }
        [JsonProperty("chCustGbn")] public string ChCustGbn { get; set; }
        [JsonProperty("sRegDate")] public string SRegDate { get; set; }
    }
}
