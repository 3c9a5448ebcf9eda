/*
 * Mirrors CompInfoDataRoot for a separate response: CompInfoVeryDetailDataRoot is the envelope,
 * and DtResult yields CompInfoVeryDetailData rows whose JSON keys and CLR types match CompInfoData
 * one for one. The two row classes are distinct types with no conversion between them, so code
 * that holds one cannot pass it where the other is expected. A key added to one class must be
 * added to the other by hand to keep them aligned.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// The status fields are plain values with no validation. A failed call can still carry a null
    /// or empty DtResult, so read SStatus or NStatus and check DtResult before using any rows.
    /// </summary>
    public class CompInfoVeryDetailDataRoot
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
        /// <summary>
        /// OutOk is kept as text, and this class attaches no meaning to its values.
        /// </summary>
        [JsonProperty("out_ok")]
        public string OutOk { get; set; }
        /// <summary>
        /// Stays null when dtResult is absent. NRowCount is not checked against the number of rows
        /// read.
        /// </summary>
        [JsonProperty("dtResult")]
        public IEnumerable<CompInfoVeryDetailData> DtResult { get; set; }
    }


    public class CompInfoVeryDetailData
    {
        /// <summary>
        /// COMP_NO and MCODE are Double, so an integer in the JSON arrives as a double and needs a
        /// cast for integer use; for example, 1234 becomes 1234.0.
        /// </summary>
        [JsonProperty("COMP_NO")] public Double COMP_NO { get; set; }
        [JsonProperty("MCODE")] public Double MCODE { get; set; }
        [JsonProperty("CCCODE")] public string CCCODE { get; set; }
        [JsonProperty("COMP_NAME")] public string COMP_NAME { get; set; }
        [JsonProperty("TELNO")] public string TELNO { get; set; }
        /// <summary>
        /// FAXNO, CHARGE_MAN and the address fields are Object, so a null or empty value passes
        /// without error. Test for null before calling ToString.
        /// </summary>
        [JsonProperty("FAXNO")] public Object FAXNO { get; set; }
        [JsonProperty("OWNER")] public string OWNER { get; set; }
        [JsonProperty("CHARGE_MAN")] public Object CHARGE_MAN { get; set; }
        [JsonProperty("DISCOUNT_GBN")] public string DISCOUNT_GBN { get; set; }
        [JsonProperty("DISCOUNT")] public Double DISCOUNT { get; set; }
        [JsonProperty("CREDIT")] public string CREDIT { get; set; }
        [JsonProperty("DONGNAME")] public Object DONGNAME { get; set; }
        [JsonProperty("BAS_DONG")] public Object BAS_DONG { get; set; }
        [JsonProperty("LOCATION")] public Object LOCATION { get; set; }
        [JsonProperty("MEMO")] public Object MEMO { get; set; }
        [JsonProperty("ISRT_DATE")] public string ISRT_DATE { get; set; }
        [JsonProperty("ISRT_USER_NAME")] public string ISRT_USER_NAME { get; set; }
        /// <summary>
        /// A null LON or LAT makes deserialization throw, while an absent key yields 0.0, which
        /// looks like a real coordinate.
        /// </summary>
        [JsonProperty("LON")] public Double LON { get; set; }
        [JsonProperty("LAT")] public Double LAT { get; set; }
        [JsonProperty("GUNGUCODE")] public Object GUNGUCODE { get; set; }
        [JsonProperty("DONGCODE")] public Object DONGCODE { get; set; }
        [JsonProperty("SALESMAN")] public Object SALESMAN { get; set; }
        [JsonProperty("SIDONAME")] public Object SIDONAME { get; set; }
        [JsonProperty("GUNGUNAME")] public Object GUNGUNAME { get; set; }
        [JsonProperty("RINAME")] public Object RINAME { get; set; }
        [JsonProperty("ADDR")] public Object ADDR { get; set; }
        [JsonProperty("SUP_CD")] public Object SUP_CD { get; set; }
        [JsonProperty("SUP_UPTEA")] public Object SUP_UPTEA { get; set; }
        [JsonProperty("SUP_JONG")] public Object SUP_JONG { get; set; }
        [JsonProperty("REMARK")] public Object REMARK { get; set; }
        [JsonProperty("EXACT_CODE")] public Object EXACT_CODE { get; set; }
        /// <summary>
        /// The MOTO and TRUCK amount pairs match CompInfoData exactly. The *_GBN strings beside
        /// them are passed through without interpretation.
        /// </summary>
        [JsonProperty("MOTOBASIC_AMT")] public Double MOTOBASIC_AMT { get; set; }
        [JsonProperty("TRUCKBASIC_AMT")] public Double TRUCKBASIC_AMT { get; set; }
        [JsonProperty("MOTODC_AMT")] public Double MOTODC_AMT { get; set; }
        [JsonProperty("MOTODC_GBN")] public string MOTODC_GBN { get; set; }
        [JsonProperty("TRUCKDC_AMT")] public Double TRUCKDC_AMT { get; set; }
        [JsonProperty("TRUCKDC_GBN")] public string TRUCKDC_GBN { get; set; }
        [JsonProperty("COUPON_GBN")] public string COUPON_GBN { get; set; }
        [JsonProperty("VAT_GBN")] public string VAT_GBN { get; set; }
        [JsonProperty("MOTOCOUPON_AMT")] public Object MOTOCOUPON_AMT { get; set; }
        [JsonProperty("TRUCKCOUPON_AMT")] public Object TRUCKCOUPON_AMT { get; set; }
        [JsonProperty("CHARGE_NAME")] public Object CHARGE_NAME { get; set; }
        [JsonProperty("DEPT_NAME")] public Object DEPT_NAME { get; set; }
        [JsonProperty("MOBILE_NO")] public Object MOBILE_NO { get; set; }
        [JsonProperty("MAIL_ADD")] public Object MAIL_ADD { get; set; }
        [JsonProperty("SUP_NO_GBN")] public string SUP_NO_GBN { get; set; }
        [JsonProperty("BANKBOOK_GBN")] public string BANKBOOK_GBN { get; set; }
        [JsonProperty("MAIL_BAL_GBN")] public string MAIL_BAL_GBN { get; set; }
        [JsonProperty("SMS_BAL_GBN")] public string SMS_BAL_GBN { get; set; }
        [JsonProperty("RE_SMS_GBN")] public string RE_SMS_GBN { get; set; }
        [JsonProperty("DIS_GBN")] public string DIS_GBN { get; set; }
        /// <summary>
        /// DIS_BASIC_AMT, LIMIT_AMT and REMAIN_AMT are Double, so a null from the server fails
        /// deserialization for the whole response.
        /// </summary>
        [JsonProperty("DIS_BASIC_AMT")] public Double DIS_BASIC_AMT { get; set; }
        [JsonProperty("LIMIT_AMT")] public Double LIMIT_AMT { get; set; }
        /// <summary>
        /// LIMIT_DD is kept as text, not parsed as a number or a date.
        /// </summary>
        [JsonProperty("LIMIT_DD")] public string LIMIT_DD { get; set; }
        [JsonProperty("JUSUN_GBN")] public string JUSUN_GBN { get; set; }
        [JsonProperty("JONG_SAUPNO")] public Object JONG_SAUPNO { get; set; }
        [JsonProperty("REMAIN_AMT")] public Double REMAIN_AMT { get; set; }
        [JsonProperty("TAX_COMP_NAME")] public string TAX_COMP_NAME { get; set; }
        [JsonProperty("TAX_GBN")] public string TAX_GBN { get; set; }
        [JsonProperty("DEAL_ITEM")] public string DEAL_ITEM { get; set; }
        [JsonProperty("DEAL_DONGNAME")] public Object DEAL_DONGNAME { get; set; }
        /// <summary>
        /// String flags such as JUSUN_MEG_GBN and CALLAMT_GBN are copied as received; this class
        /// places no limit on their values.
        /// </summary>
        [JsonProperty("JUSUN_MEG_GBN")] public string JUSUN_MEG_GBN { get; set; }
        [JsonProperty("CALLAMT_GBN")] public string CALLAMT_GBN { get; set; }
        [JsonProperty("LINE_NAME")] public string LINE_NAME { get; set; }
    }
}
