/*
 * Plain data classes that Newtonsoft.Json fills from order-related JSON responses; they hold no
 * logic. OrderTodayRoot is the envelope: its scalar fields carry status, message and row and
 * column counts, and DtResult holds one OrderTodayData per result row. OrderResponseData is a
 * separate, flatter shape whose properties carry no JsonProperty names. The mapping lives in the
 * attributes, so a C# property can be renamed without affecting binding, but editing an attribute
 * string stops that key from reaching its property.
 */
namespace DraviTix.Util.JsonModel
{
    using System;
    using System.Collections.Generic;

    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// With no JsonProperty attributes, Newtonsoft matches JSON keys to these property names,
    /// ignoring case when reading. Code and Data are int, so a non-numeric value under either key
    /// makes deserialization throw.
    /// </summary>
    public class OrderResponseData
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int Code { get; set; }
        public int Data { get; set; }
    }

    /// <summary>
    /// Nothing here checks that NRowCount equals DtResult.Count, so code relying on one should not
    /// assume the other agrees.
    /// </summary>
    public class OrderTodayRoot
    {

        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        /// <summary>
        /// Read independently of sStatus; no code here ties the text status and the numeric status
        /// together.
        /// </summary>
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
        /// No initializer, so a missing key or a JSON null leaves this null, while an empty array
        /// gives an empty list; callers must handle both.
        /// </summary>
        [JsonProperty("dtResult")]
        public List<OrderTodayData> DtResult { get; set; }
    }

    /// <summary>
    /// Each JsonProperty string names the response key with its underscores, while the C# names
    /// drop them. Numeric columns are double even where they look like codes, so a JSON integer
    /// such as 1024 arrives as 1024.0 and needs a cast before use as an integer.
    /// </summary>
    public class OrderTodayData
    {
        [JsonProperty("SEQNO")]
        public double SEQNO { get; set; }

        [JsonProperty("MCODE")]
        public double MCODE { get; set; }

        [JsonProperty("CCCODE")]
        public string CCCODE { get; set; }

        [JsonProperty("B_CCNAME")]
        public string BCCNAME { get; set; }

        [JsonProperty("STATUS")]
        public string STATUS { get; set; }

        [JsonProperty("CCODE")]
        public double CCODE { get; set; }

        [JsonProperty("CNAME")]
        public string CNAME { get; set; }

        [JsonProperty("TELNO")]
        public string TELNO { get; set; }

        [JsonProperty("ORDERDATE")]
        public string ORDERDATE { get; set; }

        /// <summary>
        /// The only DateTime in the row, so Newtonsoft parses this key's text into a date; a JSON
        /// null or unparseable text makes deserialization throw, unlike ORDERDATE and the other
        /// date-like keys, which stay raw strings.
        /// </summary>
        [JsonProperty("ORDER_TIME")]
        public DateTime ORDERTIME { get; set; }

        [JsonProperty("ALLOC_DATE")]
        public string ALLOCDATE { get; set; }

        [JsonProperty("COMP_DATE")]
        public string COMPDATE { get; set; }

        [JsonProperty("START_DONGNAME")]
        public string STARTDONGNAME { get; set; }

        [JsonProperty("DEST_DONGNAME")]
        public string DESTDONGNAME { get; set; }

        [JsonProperty("DOC")]
        public string DOC { get; set; }

        [JsonProperty("KIND")]
        public string KIND { get; set; }

        [JsonProperty("PAY_GBN")]
        public string PAYGBN { get; set; }

        [JsonProperty("FAST")]
        public string FAST { get; set; }

        /// <summary>
        /// Amounts are doubles, so totals computed from them can differ from decimal arithmetic in
        /// the last digits.
        /// </summary>
        [JsonProperty("CTOTAL")]
        public double CTOTAL { get; set; }

        [JsonProperty("CALL_AMT")]
        public double CALLAMT { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or missing key leaves it null; a non-nullable double column
        /// such as UCODE would instead throw on a JSON null.
        /// </summary>
        [JsonProperty("RIDER_UCODE")]
        public double? RIDERUCODE { get; set; }

        [JsonProperty("C_USER_NAME")]
        public string CUSERNAME { get; set; }

        [JsonProperty("RIDER_CCCODE")]
        public string RIDERCCCODE { get; set; }

        [JsonProperty("D_CCNAME")]
        public string DCCNAME { get; set; }

        [JsonProperty("UCODE")]
        public double UCODE { get; set; }

        [JsonProperty("E_USER_NAME")]
        public string EUSERNAME { get; set; }

        [JsonProperty("MEMO")]
        public string MEMO { get; set; }

        [JsonProperty("RESERVE")]
        public string RESERVE { get; set; }

        /// <summary>
        /// Typed as object, so it receives whatever the JSON holds: a .NET primitive for a scalar,
        /// a JObject or JArray for nested data, or null. Callers must check the runtime type before
        /// using it.
        /// </summary>
        [JsonProperty("PICKUP_DATE")]
        public object PICKUPDATE { get; set; }

        [JsonProperty("TIMEDIFF")]
        public double TIMEDIFF { get; set; }

        /// <summary>
        /// As non-nullable doubles, this pair defaults to 0 when its keys are absent, which cannot
        /// be told apart from a real zero coordinate.
        /// </summary>
        [JsonProperty("START_LON")]
        public double STARTLON { get; set; }

        [JsonProperty("START_LAT")]
        public double STARTLAT { get; set; }

        [JsonProperty("ORDER_DATE_GBN")]
        public string ORDERDATEGBN { get; set; }

        [JsonProperty("CONN_GBN")]
        public string CONNGBN { get; set; }

        [JsonProperty("SHARE_GBN")]
        public string SHAREGBN { get; set; }

        [JsonProperty("ORDER_GBN")]
        public string ORDERGBN { get; set; }

        [JsonProperty("H_DEPT_NAME")]
        public string HDEPTNAME { get; set; }

        [JsonProperty("H_CHARGE_NAME")]
        public string HCHARGENAME { get; set; }

        [JsonProperty("SSTART")]
        public string SSTART { get; set; }

        [JsonProperty("SDEST")]
        public string SDEST { get; set; }

        [JsonProperty("START_SIGN_TIME")]
        public string STARTSIGNTIME { get; set; }

        [JsonProperty("START_SIGN_NAME")]
        public string STARTSIGNNAME { get; set; }

        [JsonProperty("DEST_SIGN_NAME")]
        public string DESTSIGNNAME { get; set; }

        [JsonProperty("START_SIDONAME")]
        public string STARTSIDONAME { get; set; }

        [JsonProperty("DEST_SIDONAME")]
        public string DESTSIDONAME { get; set; }

        [JsonProperty("USER_GROUP")]
        public object USERGROUP { get; set; }

        [JsonProperty("CBASIC")]
        public double CBASIC { get; set; }

        [JsonProperty("CADD")]
        public double CADD { get; set; }

        [JsonProperty("CDIS")]
        public double CDIS { get; set; }

        [JsonProperty("CCON")]
        public double CCON { get; set; }

        [JsonProperty("DELIVER_GBN")]
        public string DELIVERGBN { get; set; }

        [JsonProperty("MONEY_GBN")]
        public object MONEYGBN { get; set; }

        [JsonProperty("CENTER_ALLOC_GBN")]
        public string CENTERALLOCGBN { get; set; }

        [JsonProperty("KIND_ETC")]
        public string KINDETC { get; set; }

        [JsonProperty("SHARE_AMT_GBN")]
        public string SHAREAMTGBN { get; set; }


        /// <summary>
        /// Nullable like RIDERUCODE, so a JSON null stays null instead of failing.
        /// </summary>
        [JsonProperty("RIDER_MCODE")]
        public double? RIDERMCODE { get; set; }

        [JsonProperty("SYSTEM_GBN")]
        public string SYSTEMGBN { get; set; }

        [JsonProperty("SF_GET_COMP_NAME")]
        public object SFGETCOMPNAME { get; set; }

        [JsonProperty("TRUCK_GBN")]
        public string TRUCKGBN { get; set; }

        [JsonProperty("TAX_GBN")]
        public string TAXGBN { get; set; }

        [JsonProperty("F_MEMO")]
        public string FMEMO { get; set; }

        [JsonProperty("CUTOTAL")]
        public double CUTOTAL { get; set; }

        [JsonProperty("SF_GET_DISTANCE")]
        public double SFGETDISTANCE { get; set; }

        [JsonProperty("SUB_SHARE_GBN")]
        public string SUBSHAREGBN { get; set; }

        [JsonProperty("CCCODE_TELNO")]
        public string CCCODETELNO { get; set; }

        /// <summary>
        /// Same default-to-zero behaviour on a missing key as START_LON and START_LAT.
        /// </summary>
        [JsonProperty("DEST_LON")]
        public double DESTLON { get; set; }

        [JsonProperty("DEST_LAT")]
        public double DESTLAT { get; set; }

        [JsonProperty("ISRT_TIME")]
        public string ISRTTIME { get; set; }

        [JsonProperty("SHARE_GBN2")]
        public string SHAREGBN2 { get; set; }

        [JsonProperty("SUB_SHARE_GBN2")]
        public object SUBSHAREGBN2 { get; set; }

        /// <summary>
        /// The keys ending in 2 are bound separately from their unsuffixed partners and do not
        /// share their types: DOC is a string but DOC2 is object, TAX_GBN is a string but TAX_GBN2
        /// is object, so code reading both must handle each on its own.
        /// </summary>
        [JsonProperty("DOC2")]
        public object DOC2 { get; set; }

        [JsonProperty("FAST2")]
        public object FAST2 { get; set; }

        [JsonProperty("PAY_GBN2")]
        public string PAYGBN2 { get; set; }

        [JsonProperty("CAR_TYPE")]
        public string CARTYPE { get; set; }

        [JsonProperty("OPTION")]
        public string OPTION { get; set; }

        [JsonProperty("LOADTM")]
        public object LOADTM { get; set; }

        [JsonProperty("TRUCK_MEMO")]
        public string TRUCKMEMO { get; set; }

        [JsonProperty("KIND2")]
        public string KIND2 { get; set; }

        [JsonProperty("MONEY_GBN2")]
        public object MONEYGBN2 { get; set; }

        [JsonProperty("TRUCK_GBN2")]
        public string TRUCKGBN2 { get; set; }

        [JsonProperty("TAX_GBN2")]
        public object TAXGBN2 { get; set; }

        [JsonProperty("STATUS2")]
        public string STATUS2 { get; set; }

        /// <summary>
        /// Kept as text, unlike ORDERTIME, which is parsed into a DateTime; comparing the two needs
        /// explicit parsing of this value.
        /// </summary>
        [JsonProperty("ORDER_TIME2")]
        public string ORDERTIME2 { get; set; }

        /// <summary>
        /// These doubles throw on a JSON null just as CBASIC and the other unsuffixed amounts do,
        /// since none of them is nullable.
        /// </summary>
        [JsonProperty("CBASIC2")]
        public double CBASIC2 { get; set; }

        [JsonProperty("CADD2")]
        public double CADD2 { get; set; }

        [JsonProperty("CDIS2")]
        public double CDIS2 { get; set; }

        [JsonProperty("CCON2")]
        public double CCON2 { get; set; }

        [JsonProperty("CTOTAL2")]
        public double CTOTAL2 { get; set; }

        [JsonProperty("CUTOTAL2")]
        public double CUTOTAL2 { get; set; }

        [JsonProperty("CALL_AMT2")]
        public double CALLAMT2 { get; set; }

        [JsonProperty("USER_GROUP_NM")]
        public object USERGROUPNM { get; set; }

        [JsonProperty("STATUS_SORT_GBN")]
        public double STATUSSORTGBN { get; set; }

        [JsonProperty("SUP_CD")]
        public object SUPCD { get; set; }

        [JsonProperty("ORDER_MEMO")]
        public string ORDERMEMO { get; set; }

        [JsonProperty("RIDER_TEL")]
        public string RIDERTEL { get; set; }

        [JsonProperty("CAR_NO")]
        public string CARNO { get; set; }

        [JsonProperty("TRUCK_DATA")]
        public string TRUCKDATA { get; set; }

        [JsonProperty("RIDER_CARKIND")]
        public string RIDERCARKIND { get; set; }

        [JsonProperty("CAR_WEIGHT")]
        public string CARWEIGHT { get; set; }

        /// <summary>
        /// Another object column; its runtime type depends on the JSON token, as with PICKUPDATE.
        /// </summary>
        [JsonProperty("RIDER_SUP_CD")]
        public object RIDERSUPCD { get; set; }

        [JsonProperty("AGENT_ISRT_TIME")]
        public object AGENTISRTTIME { get; set; }

        [JsonProperty("DEST_TELNO")]
        public string DESTTELNO { get; set; }

        [JsonProperty("PROCESS_TIME")]
        public string PROCESSTIME { get; set; }

        [JsonProperty("RIDER_ID")]
        public string RIDERID { get; set; }

        [JsonProperty("RIDER_NAME")]
        public string RIDERNAME { get; set; }

        [JsonProperty("RIDER_MOBILE")]
        public string RIDERMOBILE { get; set; }

        [JsonProperty("RIDER_CID")]
        public string RIDERCID { get; set; }

        [JsonProperty("RIDER_CC_TELNO")]
        public string RIDERCCTELNO { get; set; }

        [JsonProperty("DRIVER_TYPE")]
        public string DRIVERTYPE { get; set; }

        [JsonProperty("PAYDD")]
        public object PAYDD { get; set; }

        [JsonProperty("JUSUN_GBN")]
        public string JUSUNGBN { get; set; }

        [JsonProperty("NO")]
        public string NO { get; set; }

        [JsonProperty("INSU_GBN")]
        public string INSUGBN { get; set; }
    }



}
