/*
 * Shapes a JSON list response for Json.NET: CompListDataRoot holds the status, message and column
 * and row counts, and DtResult holds one CompListData per row. Each property is bound to its JSON
 * key through JsonProperty, so CLR names can differ from the keys, as COMP_NO does from COMPNO.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// Status comes in two forms, SStatus as text and NStatus as a number. Nothing here ties them
    /// together or checks NRowCount against DtResult.Count, so a caller that reads one cannot
    /// assume the others agree.
    /// </summary>
    public class CompListDataRoot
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
        /// <summary>
        /// Stays null when the dtResult key is absent or null, so check it before iterating; an
        /// empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("dtResult")]
        public List<CompListData> DtResult { get; set; }
    }


    public class CompListData
    {
        [JsonProperty("COMP_NO")] public double COMPNO { get; set; }
        [JsonProperty("MCODE")] public double MCODE { get; set; }
        [JsonProperty("CCCODE")] public string CCCODE { get; set; }
        [JsonProperty("COMP_NAME")] public string COMPNAME { get; set; }
        [JsonProperty("TELNO")] public string TELNO { get; set; }
        [JsonProperty("FAXNO")] public string FAXNO { get; set; }
        [JsonProperty("OWNER")] public string OWNER { get; set; }
        [JsonProperty("CHARGE_MAN")] public string CHARGEMAN { get; set; }
        [JsonProperty("DISCOUNT_GBN")] public string DISCOUNTGBN { get; set; }
        /// <summary>
        /// DISCOUNT is the only nullable number in this row: a JSON null leaves it null. A null for
        /// COMP_NO, MCODE, LON, LAT or REMAIN_AMT makes Json.NET throw, because double cannot hold
        /// null.
        /// </summary>
        [JsonProperty("DISCOUNT")] public Nullable<double> DISCOUNT { get; set; }
        [JsonProperty("CREDIT")] public string CREDIT { get; set; }
        [JsonProperty("LON")] public double LON { get; set; }
        [JsonProperty("LAT")] public double LAT { get; set; }
        [JsonProperty("GUNGUCODE")] public string GUNGUCODE { get; set; }
        [JsonProperty("DONGCODE")] public string DONGCODE { get; set; }
        [JsonProperty("BAS_DONG")] public string BASDONG { get; set; }
        [JsonProperty("LOCATION")] public string LOCATION { get; set; }
        [JsonProperty("MEMO")] public string MEMO { get; set; }
        [JsonProperty("ISRT_DATE")] public string ISRTDATE { get; set; }
        [JsonProperty("ISRT_USER_NAME")] public string ISRTUSERNAME { get; set; }
        [JsonProperty("EXACT_CODE")] public string EXACTCODE { get; set; }
        [JsonProperty("CREDIT_NM")] public string CREDITNM { get; set; }
        [JsonProperty("REMAIN_AMT")] public double REMAINAMT { get; set; }
        [JsonProperty("DC_GBN")] public string DCGBN { get; set; }
        [JsonProperty("DC_GBN_NAME")] public string DCGBNNAME { get; set; }
        [JsonProperty("VAT_GBN")] public string VATGBN { get; set; }
        [JsonProperty("VAT_GBN_NAME")] public string VATGBNNAME { get; set; }
        [JsonProperty("EXACT_CODE_NAME")] public string EXACTCODENAME { get; set; }
    }
}
