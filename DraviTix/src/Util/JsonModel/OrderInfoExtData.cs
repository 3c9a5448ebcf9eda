/*
 * Models a response envelope whose dtResult array holds rows of OrderInfoExtData for
 * Newtonsoft.Json to deserialize. Status, message and row and column counts sit beside the rows;
 * nothing here checks nRowCount against the list length, so iterating DtResult itself is the
 * reliable way to reach every row. Each row maps underscore keys such as START_LON onto property
 * names without underscores through JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class OrderInfoExtRoot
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
        /// Null when dtResult is absent or JSON null, and an empty list for an empty array, so both
        /// cases must be handled before indexing.
        /// </summary>
        [JsonProperty("dtResult")]
        public List<OrderInfoExtData> DtResult { get; set; }
    }

    public class OrderInfoExtData
    {

        [JsonProperty("출발지")]
        public string 출발지 { get; set; }

        [JsonProperty("START_LON")]
        public double STARTLON { get; set; }

        [JsonProperty("START_LAT")]
        public double STARTLAT { get; set; }

        [JsonProperty("도착지")]
        public string 도착지 { get; set; }

        [JsonProperty("DEST_LON")]
        public double DESTLON { get; set; }

        [JsonProperty("DEST_LAT")]
        public double DESTLAT { get; set; }

        /// <summary>
        /// A plain double here, so a JSON null under RIDER_UCODE fails deserialization of the whole
        /// response instead of yielding null.
        /// </summary>
        [JsonProperty("RIDER_UCODE")]
        public double RIDERUCODE { get; set; }

        [JsonProperty("기사ID")]
        public string 기사ID { get; set; }

        [JsonProperty("기사이름")]
        public string 기사이름 { get; set; }

        [JsonProperty("기사연락처")]
        public string 기사연락처 { get; set; }

        [JsonProperty("RIDER_CCCODE")]
        public string RIDERCCCODE { get; set; }

        [JsonProperty("기사소속")]
        public string 기사소속 { get; set; }

        [JsonProperty("사무실전화")]
        public string 사무실전화 { get; set; }

        [JsonProperty("배차시간")]
        public string 배차시간 { get; set; }

        [JsonProperty("픽업시간")]
        public string 픽업시간 { get; set; }

        [JsonProperty("경과시간")]
        public string 경과시간 { get; set; }

        [JsonProperty("DRIVER_TYPE")]
        public string DRIVERTYPE { get; set; }

        [JsonProperty("MESSAGE")]
        public string MESSAGE { get; set; }

        [JsonProperty("MCODE")]
        public string MCODE { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft stores whatever the JSON holds, whether a primitive value, a
        /// JObject, a JArray or null, and readers must check the runtime type before use; the same
        /// holds for CODE.
        /// </summary>
        [JsonProperty("CODE_GRP")]
        public object CODEGRP { get; set; }

        [JsonProperty("CODE")]
        public object CODE { get; set; }

        [JsonProperty("REG_NO")]
        public string REGNO { get; set; }
    }
}
