/*
 * Maps a start and destination lookup response: status, error and search fields, column and row
 * counts, and a dtResult sequence of StartDestData rows. Each row's properties carry the same
 * Korean names as its JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class StartDestDataRoot
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [JsonProperty("sMessage")]
        public string SMessage { get; set; }

        [JsonProperty("out_ok")]
        public string OutOk { get; set; }

        [JsonProperty("sError")]
        public string SError { get; set; }

        [JsonProperty("sSearchCodeType")]
        public string SSearchCodeType { get; set; }

        [JsonProperty("nCustOrCompCode")]
        public int NCustOrCompCode { get; set; }

        [JsonProperty("nColCount")]
        public int NColCount { get; set; }

        [JsonProperty("nRowCount")]
        public int NRowCount { get; set; }

        /// <summary>
        /// Declared as IEnumerable, so count or index access goes through LINQ; it stays null when
        /// dtResult is absent.
        /// </summary>
        [JsonProperty("dtResult")]
        public IEnumerable<StartDestData> DtResult { get; set; }
    }

    public class StartDestData
    {
        /* 선택 */
        [JsonProperty("선택")]
        public string 선택 { get; set; }

        [JsonProperty("고객명")]
        public string 고객명 { get; set; }

        [JsonProperty("전화번호")]
        public string 전화번호 { get; set; }

        [JsonProperty("부서명")]
        public string 부서명 { get; set; }

        /// <summary>
        /// The JSON key holds a slash, which a C# identifier cannot, so the property drops it and
        /// JsonProperty keeps the mapping.
        /// </summary>
        [JsonProperty("담당/직위")]
        public string 담당직위 { get; set; }

        [JsonProperty("기준동")]
        public string 기준동 { get; set; }

        [JsonProperty("상세위치")]
        public string 상세위치 { get; set; }

        /// <summary>
        /// Both codes are doubles, so using them as string codes needs formatting; ToString on
        /// 12345.0 gives "12345".
        /// </summary>
        [JsonProperty("고객코드")]
        public double 고객코드 { get; set; }

        [JsonProperty("회원사코드")]
        public double 회원사코드 { get; set; }

        [JsonProperty("콜센타코드")]
        public string 콜센타코드 { get; set; }

        [JsonProperty("거래구분")]
        public string 거래구분 { get; set; }

        /// <summary>
        /// A second phone number, kept apart from 전화번호.
        /// </summary>
        [JsonProperty("전화번호2")]
        public string 전화번호2 { get; set; }

        [JsonProperty("사용구분")]
        public string 사용구분 { get; set; }

        [JsonProperty("콜센타명")]
        public string 콜센타명 { get; set; }

        [JsonProperty("거래구분명")]
        public string 거래구분명 { get; set; }

        [JsonProperty("고객명SORT")]
        public string 고객명SORT { get; set; }

        [JsonProperty("메모")]
        public string 메모 { get; set; }
    }
}
