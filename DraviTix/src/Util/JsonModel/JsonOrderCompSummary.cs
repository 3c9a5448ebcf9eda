/*
 * Describes the JSON reply that carries per-account order summary rows. OrderCompSummaryDataRoot
 * holds the reply's status and count fields, and its dtResult array is read into a list of
 * OrderCompSummaryData, one object per row. Newtonsoft.Json fills both types through their public
 * setters.
 */
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class OrderCompSummaryDataRoot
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
        public List<OrderCompSummaryData> DtResult { get; set; }
    }

    /// <summary>
    /// The row properties carry no JsonProperty attribute, so Newtonsoft.Json binds each JSON key
    /// to the property of the same name. Renaming a property here silently stops that key from
    /// being read.
    /// </summary>
    public class OrderCompSummaryData
    {
        public double 거래처코드 { get; set; }

        public string 거래처명 { get; set; }

        public string 할인 { get; set; }

        public double 건수 { get; set; }

        public double 요금 { get; set; }

        public double 탁송료 { get; set; }

        public double 할인액 { get; set; }

        public double 정산금액 { get; set; }

        /// <summary>
        /// This is typed object, so the value is taken in whatever JSON form it arrives, including
        /// null. The double fields, by contrast, cannot take a JSON null.
        /// </summary>
        public object 공급받는자등록번호 { get; set; }

        public string 공급받는자성명 { get; set; }

        public object 공급받는자주소 { get; set; }

        public object 공급받는자업태 { get; set; }

        public object 공급받는자종목 { get; set; }

        public string 공급자상호 { get; set; }

        public string 공급자성명 { get; set; }

        public string 공급자등록번호 { get; set; }

        public string 공급자주소 { get; set; }

        public string 공급자업태 { get; set; }

        public string 공급자종목 { get; set; }

        public double 회원사코드 { get; set; }

        public string 콜센타코드 { get; set; }

        public double 수수료 { get; set; }

        public object 팩스번호 { get; set; }

        public string 마스킹공급받는자성명 { get; set; }

        public string 마스킹공급받는자주소 { get; set; }

        public string 마스킹공급자성명 { get; set; }

        public string 마스킹공급자주소 { get; set; }

        public object 마스킹팩스번호 { get; set; }

        public double 부가세 { get; set; }

    }
}
