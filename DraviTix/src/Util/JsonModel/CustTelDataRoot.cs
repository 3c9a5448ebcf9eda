/*
 * Deserializes a customer-by-phone lookup into a root with status fields, an item count and a list
 * of CustTelData rows. Each row binds camel-case keys prefixed s or n to matching properties, and
 * strings and ints are used throughout. NItemCount is taken as sent and is not checked against
 * ListClass, which stays null when "listClass" is absent.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    public class CustTelDataRoot
    {
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        [JsonProperty("nItemCount")]
        public int NItemCount { get; set; }

        [JsonProperty("listClass")]
        public List<CustTelData> ListClass { get; set; }
    }

    public class CustTelData
    {
        [JsonProperty("s소속")]
        public string S소속 { get; set; }

        [JsonProperty("n종속순번")]
        public int N종속순번 { get; set; }

        [JsonProperty("s등록일자")]
        public string S등록일자 { get; set; }

        [JsonProperty("n거래처코드")]
        public int N거래처코드 { get; set; }

        [JsonProperty("n고객코드")]
        public int N고객코드 { get; set; }

        [JsonProperty("n회원사코드")]
        public int N회원사코드 { get; set; }

        [JsonProperty("s콜센타코드")]
        public string S콜센타코드 { get; set; }

        [JsonProperty("s고객명")]
        public string S고객명 { get; set; }

        [JsonProperty("s전화번호")]
        public string S전화번호 { get; set; }

        /// <summary>
        /// S전화번호2, S메모 and S고객아이디 have no JsonProperty attribute. They bind by property name,
        /// case-insensitively, so a key "s전화번호2" fills S전화번호2.
        /// </summary>
        public string S전화번호2 { get; set; }

        [JsonProperty("s부서명")]
        public string S부서명 { get; set; }

        [JsonProperty("s담당직위")]
        public string S담당직위 { get; set; }

        [JsonProperty("s기준동명")]
        public string S기준동명 { get; set; }

        [JsonProperty("s상세위치")]
        public string S상세위치 { get; set; }

        /// <summary>
        /// NLON and NLAT are ints, so a JSON coordinate with a fractional part cannot fill them as
        /// it does the double LON and LAT in CustCodeData.
        /// </summary>
        [JsonProperty("nLON")]
        public int NLON { get; set; }

        [JsonProperty("nLAT")]
        public int NLAT { get; set; }

        [JsonProperty("n마일리지")]
        public int N마일리지 { get; set; }

        /// <summary>
        /// The property is S거래구분 but it reads the JSON key "s요금구분". Code that sets or reads the
        /// value must use the JSON name on the wire.
        /// </summary>
        [JsonProperty("s요금구분")]
        public string S거래구분 { get; set; }

        [JsonProperty("s시도명")]
        public string S시도명 { get; set; }

        [JsonProperty("s군구명")]
        public string S군구명 { get; set; }

        [JsonProperty("s동명")]
        public string S동명 { get; set; }

        [JsonProperty("s리명")]
        public string S리명 { get; set; }

        [JsonProperty("s사용여부")]
        public string S사용여부 { get; set; }

        [JsonProperty("s기타1")]
        public string S기타1 { get; set; }

        [JsonProperty("s메인적요")]
        public string S메인적요 { get; set; }

        [JsonProperty("s종속적요")]
        public string S종속적요 { get; set; }

        public string S메모 { get; set; }

        public string S고객아이디 { get; set; }
    }
}
