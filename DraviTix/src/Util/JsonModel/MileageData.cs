/*
 * Holds three response shapes for mileage. MileageRoot carries status fields and a dtResult list
 * of MileageData deduction rows. MileageSynetec is a separate reply whose code, message, balance
 * and type are all strings.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class MileageRoot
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
        public List<MileageData> DtResult { get; set; }
    }

    public class MileageData
    {
        /// <summary>
        /// 차감일자 is a DateTime, so its JSON value must parse as a date or deserialization fails.
        /// </summary>
        [JsonProperty("차감일자")]
        public DateTime 차감일자 { get; set; }

        [JsonProperty("고객코드")]
        public double 고객코드 { get; set; }

        [JsonProperty("고객명")]
        public string 고객명 { get; set; }

        [JsonProperty("전화번호")]
        public string 전화번호 { get; set; }

        [JsonProperty("차감자ID")]
        public string 차감자ID { get; set; }

        [JsonProperty("차감자")]
        public string 차감자 { get; set; }

        /// <summary>
        /// 차감마일리지 is a non-nullable double. A null deduction amount in a row fails deserialization
        /// rather than reading as 0.
        /// </summary>
        [JsonProperty("차감마일리지")]
        public double 차감마일리지 { get; set; }

        [JsonProperty("메모")]
        public string 메모 { get; set; }
    }

    public class MileageSynetec
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// Mileage is text. Convert it, e.g. "1500" to 1500, before any arithmetic, and guard
        /// against empty values.
        /// </summary>
        [JsonProperty("mileage")]
        public string Mileage { get; set; }

        [JsonProperty("mileage_type")]
        public string MileageType { get; set; }
    }
}
