/*
 * Describes one order settlement row as sent in JSON, with each property bound to its key by an
 * explicit JsonProperty attribute naming the same text. Its shape overlaps OrderCustCalcData but
 * is not the same. It adds 거래처코드, splits the order time into a DateTime 주문일자 and a string 주문시간,
 * and uses different key names for several similar fields. Reading one row type from the other's
 * JSON therefore leaves the unmatched fields at their defaults.
 */
using System;

namespace DraviTix.Util.JsonModel
{
    public class OrderCompCalcData
    {
        [Newtonsoft.Json.JsonProperty("오더번호")]
        public double 오더번호 { get; set; }

        [Newtonsoft.Json.JsonProperty("회원사코드")]
        public double 회원사코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("콜센타코드")]
        public string 콜센타코드 { get; set; }

        /// <summary>
        /// This key is present here but not in OrderCustCalcData. Like the other codes it is a
        /// double, so a JSON null for it makes deserialization throw.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("거래처코드")]
        public double 거래처코드 { get; set; }
        [Newtonsoft.Json.JsonProperty("고객코드")]
        public double 고객코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("고객명")]
        public string 고객명 { get; set; }

        [Newtonsoft.Json.JsonProperty("부서")]
        public string 부서 { get; set; }

        [Newtonsoft.Json.JsonProperty("담당")]
        public string 담당 { get; set; }

        [Newtonsoft.Json.JsonProperty("기사회원사코드")]
        public double 기사회원사코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("기사콜센타코드")]
        public string 기사콜센타코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("기사코드")]
        public double 기사코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("기사ID")]
        public string 기사ID { get; set; }

        [Newtonsoft.Json.JsonProperty("기사명")]
        public string 기사명 { get; set; }

        /// <summary>
        /// Parsed into a DateTime, while the time of day arrives separately as the 주문시간 string. A
        /// JSON null, or a string that is not a readable date, throws during deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("주문일자")]
        public DateTime 주문일자 { get; set; }

        [Newtonsoft.Json.JsonProperty("주문시간")]
        public string 주문시간 { get; set; }

        [Newtonsoft.Json.JsonProperty("출발지")]
        public string 출발지 { get; set; }

        [Newtonsoft.Json.JsonProperty("출발동")]
        public string 출발동 { get; set; }

        [Newtonsoft.Json.JsonProperty("도착지")]
        public string 도착지 { get; set; }
        [Newtonsoft.Json.JsonProperty("도착동")]
        public string 도착동 { get; set; }

        [Newtonsoft.Json.JsonProperty("차량코드")]
        public string 차량코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("차량")]
        public string 차량 { get; set; }

        /// <summary>
        /// Keyed 중량 here where OrderCustCalcData uses 차중량. Keep the key text matching what the
        /// reply sends, since a mismatched key is skipped and leaves the property null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("중량")]
        public string 중량 { get; set; }

        [Newtonsoft.Json.JsonProperty("형태코드")]
        public string 형태코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("형태")]
        public string 형태 { get; set; }

        [Newtonsoft.Json.JsonProperty("구분코드")]
        public string 구분코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("구분")]
        public string 구분 { get; set; }

        /// <summary>
        /// Like 형태코드/형태 and 구분코드/구분, these two keys arrive separately, and nothing in this class
        /// keeps a pair consistent with each other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("왕복코드")]
        public string 왕복코드 { get; set; }

        [Newtonsoft.Json.JsonProperty("왕복")]
        public string 왕복 { get; set; }

        [Newtonsoft.Json.JsonProperty("요금")]
        public double 요금 { get; set; }

        [Newtonsoft.Json.JsonProperty("탁송료")]
        public double 탁송료 { get; set; }

        [Newtonsoft.Json.JsonProperty("영수증")]
        public string 영수증 { get; set; }

        [Newtonsoft.Json.JsonProperty("일자")]
        public string 일자 { get; set; }

        [Newtonsoft.Json.JsonProperty("적요")]
        public string 적요 { get; set; }

        [Newtonsoft.Json.JsonProperty("전화번호")]
        public string 전화번호 { get; set; }

        [Newtonsoft.Json.JsonProperty("출발지부서")]
        public string 출발지부서 { get; set; }

        [Newtonsoft.Json.JsonProperty("출발지담당")]
        public string 출발지담당 { get; set; }

        [Newtonsoft.Json.JsonProperty("출")]
        public string 출 { get; set; }

        [Newtonsoft.Json.JsonProperty("착")]
        public string 착 { get; set; }

        /// <summary>
        /// The amounts below are independent keys; 총금액 is not derived here from the other three.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("기본요금")]
        public double 기본요금 { get; set; }

        [Newtonsoft.Json.JsonProperty("추가요금")]
        public double 추가요금 { get; set; }

        [Newtonsoft.Json.JsonProperty("할인요금")]
        public double 할인요금 { get; set; }

        [Newtonsoft.Json.JsonProperty("총금액")]
        public double 총금액 { get; set; }

        [Newtonsoft.Json.JsonProperty("라이더")]
        public string 라이더 { get; set; }

        /// <summary>
        /// Keyed 승인 where OrderCustCalcData has 영수. The two row types also differ in 적요 versus 메모
        /// and 기사ID versus 기사번호.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("승인")]
        public string 승인 { get; set; }

        [Newtonsoft.Json.JsonProperty("트럭구분")]
        public string 트럭구분 { get; set; }

        [Newtonsoft.Json.JsonProperty("차량번호")]
        public string 차량번호 { get; set; }

        [Newtonsoft.Json.JsonProperty("차량톤수")]
        public string 차량톤수 { get; set; }

        [Newtonsoft.Json.JsonProperty("차종")]
        public string 차종 { get; set; }

        [Newtonsoft.Json.JsonProperty("오더톤수")]
        public string 오더톤수 { get; set; }

        [Newtonsoft.Json.JsonProperty("오더차종")]
        public string 오더차종 { get; set; }

        [Newtonsoft.Json.JsonProperty("주선기사명")]
        public string 주선기사명 { get; set; }

        [Newtonsoft.Json.JsonProperty("접수자명")]
        public string 접수자명 { get; set; }

    }
}
