/*
 * Maps a rider-position response: status fields, column and row counts, and a dtResult list with
 * one RiderPosData per row. Key prefixes mirror the property types, s for string and n for int.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class RiderPosDataRoot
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
        public List<RiderPosData> DtResult { get; set; }
    }

    /// <summary>
    /// Coordinates come twice, LON and LAT as doubles and LON_NEW and LAT_NEW as strings that need
    /// parsing before numeric use. DONGCODE is nullable and accepts a JSON null, whereas a null
    /// UCODE, LON or LAT fails deserialization.
    /// </summary>
    public class RiderPosData
    {
        [JsonProperty("UCODE")]
        public double UCODE { get; set; }

        [JsonProperty("USER_ID")]
        public string USERID { get; set; }

        [JsonProperty("USER_NAME")]
        public string USERNAME { get; set; }

        [JsonProperty("DONGCODE")]
        public double? DONGCODE { get; set; }

        [JsonProperty("LON")]
        public double LON { get; set; }

        [JsonProperty("LAT")]
        public double LAT { get; set; }

        [JsonProperty("LON_NEW")]
        public string LONNEW { get; set; }

        [JsonProperty("LAT_NEW")]
        public string LATNEW { get; set; }
    }
}
