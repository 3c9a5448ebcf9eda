/*
 * Describes one order record as a flat set of JSON-mapped properties for Newtonsoft.Json to fill
 * on read or emit on write. Every property carries a JsonProperty attribute whose string is the
 * exact key matched in the payload, so a C# property can be renamed without affecting binding but
 * the attribute string cannot. Numeric values are held as double, two of them nullable, and the
 * rest as string, so no value is parsed or checked beyond the serializer's own type conversion.
 * The class has no methods or shared state, and one instance corresponds to one JSON object.
 */
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// Keys absent from the JSON leave their property at its default: null for strings and for the
    /// two double? members, 0 for plain doubles, so a reader cannot tell a missing numeric key from
    /// a real zero.
    /// </summary>
    public class OrderInfoData
    {
        /// <summary>
        /// Held as a double, so integer values stay exact only up to 2^53 (9,007,199,254,740,992);
        /// integer use needs a cast such as (long)오더번호, and the default ToString of 12345.0 prints
        /// 12345.
        /// </summary>
        [JsonProperty("오더번호")]
        public double 오더번호 { get; set; }

        [JsonProperty("회원사코드")]
        public double 회원사코드 { get; set; }

        [JsonProperty("콜센타코드")]
        public string 콜센타코드 { get; set; }

        /// <summary>
        /// On serialization each property is written under its attribute key in declaration order,
        /// and a null string is written as a JSON null under default settings.
        /// </summary>
        [JsonProperty("오더구분")]
        public string 오더구분 { get; set; }

        /// <summary>
        /// Date and time values here and in other string members such as 접수일시 and 수정일시 are kept as
        /// the raw text received, with no parsing; ordinal string comparison matches time order
        /// only when both values share the same fixed-width format.
        /// </summary>
        [JsonProperty("오더일자")]
        public string 오더일자 { get; set; }

        [JsonProperty("접수일시")]
        public string 접수일시 { get; set; }

        [JsonProperty("사용자코드")]
        public double 사용자코드 { get; set; }

        [JsonProperty("사용자명")]
        public string 사용자명 { get; set; }

        [JsonProperty("상태")]
        public string 상태 { get; set; }

        [JsonProperty("고객코드")]
        public double 고객코드 { get; set; }

        [JsonProperty("고객명")]
        public string 고객명 { get; set; }

        [JsonProperty("전화번호")]
        public string 전화번호 { get; set; }

        [JsonProperty("출발지부서명")]
        public string 출발지부서명 { get; set; }

        [JsonProperty("출발지담당직위")]
        public string 출발지담당직위 { get; set; }

        [JsonProperty("출발지전화번호")]
        public string 출발지전화번호 { get; set; }

        [JsonProperty("오더HEAD")]
        public string 오더HEAD { get; set; }

        [JsonProperty("오더TAIL")]
        public string 오더TAIL { get; set; }

        [JsonProperty("출발지고객")]
        public string 출발지고객 { get; set; }

        [JsonProperty("출발지동명")]
        public string 출발지동명 { get; set; }

        [JsonProperty("출발지위치")]
        public string 출발지위치 { get; set; }

        /// <summary>
        /// The LON/LAT pair is bound from two separate keys; if only one is present the other stays
        /// 0, so both should be checked together before use.
        /// </summary>
        [JsonProperty("출발지LON")]
        public double 출발지LON { get; set; }

        [JsonProperty("출발지LAT")]
        public double 출발지LAT { get; set; }

        [JsonProperty("출발지동코드")]
        public string 출발지동코드 { get; set; }

        [JsonProperty("도착지전화번호")]
        public string 도착지전화번호 { get; set; }

        [JsonProperty("도착지고객")]
        public string 도착지고객 { get; set; }

        [JsonProperty("도착지동명")]
        public string 도착지동명 { get; set; }

        [JsonProperty("도착지위치")]
        public string 도착지위치 { get; set; }

        [JsonProperty("도착지LON")]
        public double 도착지LON { get; set; }

        [JsonProperty("도착지LAT")]
        public double 도착지LAT { get; set; }

        [JsonProperty("도착지동코드")]
        public string 도착지동코드 { get; set; }

        [JsonProperty("메모")]
        public string 메모 { get; set; }

        [JsonProperty("SMS번호")]
        public string SMS번호 { get; set; }

        [JsonProperty("문자사절")]
        public string 문자사절 { get; set; }

        [JsonProperty("출발시간")]
        public string 출발시간 { get; set; }

        [JsonProperty("도착시간")]
        public string 도착시간 { get; set; }

        [JsonProperty("출발역")]
        public string 출발역 { get; set; }

        [JsonProperty("도착역")]
        public string 도착역 { get; set; }

        [JsonProperty("도착동명")]
        public string 도착동명 { get; set; }

        [JsonProperty("도착군구코드")]
        public string 도착군구코드 { get; set; }

        [JsonProperty("도착거래처명")]
        public string 도착거래처명 { get; set; }

        [JsonProperty("도착전화번호")]
        public string 도착전화번호 { get; set; }

        [JsonProperty("기차번호")]
        public string 기차번호 { get; set; }

        [JsonProperty("송장번호")]
        public string 송장번호 { get; set; }

        [JsonProperty("박스갯수")]
        public string 박스갯수 { get; set; }

        [JsonProperty("최대길이")]
        public string 최대길이 { get; set; }

        [JsonProperty("높이")]
        public string 높이 { get; set; }

        [JsonProperty("무게")]
        public string 무게 { get; set; }

        [JsonProperty("추가메모")]
        public string 추가메모 { get; set; }

        [JsonProperty("예약구분")]
        public string 예약구분 { get; set; }

        [JsonProperty("픽업일시")]
        public string 픽업일시 { get; set; }

        /// <summary>
        /// Charge members are doubles, so sums such as 기본요금 + 추가요금 - 할인금액 are binary floating
        /// point: whole values like 15000 + 3000 - 2000 = 16000 stay exact, while fractional
        /// amounts can pick up rounding error.
        /// </summary>
        [JsonProperty("기본요금")]
        public double 기본요금 { get; set; }

        [JsonProperty("추가요금")]
        public double 추가요금 { get; set; }

        [JsonProperty("할인금액")]
        public double 할인금액 { get; set; }

        [JsonProperty("탁송료")]
        public double 탁송료 { get; set; }

        [JsonProperty("기사금액")]
        public double 기사금액 { get; set; }

        [JsonProperty("기사처리비")]
        public double 기사처리비 { get; set; }

        [JsonProperty("탁송구분")]
        public string 탁송구분 { get; set; }

        [JsonProperty("배송구분")]
        public string 배송구분 { get; set; }

        [JsonProperty("차량종류")]
        public string 차량종류 { get; set; }

        [JsonProperty("요금구분")]
        public string 요금구분 { get; set; }

        [JsonProperty("긴급구분")]
        public string 긴급구분 { get; set; }

        /// <summary>
        /// One of only two double? members, with 기사회원사코드: a JSON null or missing key yields null
        /// here, whereas a JSON null under any plain double key makes Newtonsoft throw a
        /// JsonSerializationException under default settings.
        /// </summary>
        [JsonProperty("기사코드")]
        public double? 기사코드 { get; set; }

        [JsonProperty("기사ID")]
        public string 기사ID { get; set; }

        [JsonProperty("기사전화")]
        public string 기사전화 { get; set; }

        /// <summary>
        /// Nullable for the same reason as 기사코드; reading .Value while it is null throws
        /// InvalidOperationException, so check HasValue first.
        /// </summary>
        [JsonProperty("기사회원사코드")]
        public double? 기사회원사코드 { get; set; }

        [JsonProperty("기사콜센타코드")]
        public string 기사콜센타코드 { get; set; }

        [JsonProperty("기사소속명")]
        public string 기사소속명 { get; set; }

        [JsonProperty("수정자명")]
        public string 수정자명 { get; set; }

        [JsonProperty("수정일시")]
        public string 수정일시 { get; set; }

        /// <summary>
        /// Unlike most 구분 members, which are strings, this one is a double, so the JSON must carry
        /// a value Newtonsoft can convert to a number, and comparisons are numeric (1.0 == 1).
        /// </summary>
        [JsonProperty("당일오더구분")]
        public double 당일오더구분 { get; set; }

        [JsonProperty("예약해제시간")]
        public double 예약해제시간 { get; set; }

        [JsonProperty("배차거리")]
        public double 배차거리 { get; set; }

        [JsonProperty("공유여부")]
        public string 공유여부 { get; set; }

        [JsonProperty("차중량")]
        public string 차중량 { get; set; }

        [JsonProperty("물품종류")]
        public string 물품종류 { get; set; }

        [JsonProperty("고객부서명")]
        public string 고객부서명 { get; set; }

        [JsonProperty("고객담당자")]
        public string 고객담당자 { get; set; }

        [JsonProperty("출발지고객코드")]
        public double 출발지고객코드 { get; set; }

        [JsonProperty("도착지고객코드")]
        public double 도착지고객코드 { get; set; }

        [JsonProperty("출발사인일시")]
        public string 출발사인일시 { get; set; }

        [JsonProperty("출발사인여부")]
        public string 출발사인여부 { get; set; }

        [JsonProperty("도착사인여부")]
        public string 도착사인여부 { get; set; }

        [JsonProperty("요금타입")]
        public string 요금타입 { get; set; }

        [JsonProperty("도착지부서")]
        public string 도착지부서 { get; set; }

        [JsonProperty("도착지담당자")]
        public string 도착지담당자 { get; set; }

        [JsonProperty("출발지시도")]
        public string 출발지시도 { get; set; }

        [JsonProperty("출발지군구")]
        public string 출발지군구 { get; set; }

        [JsonProperty("출발지리")]
        public string 출발지리 { get; set; }

        [JsonProperty("도착지시도")]
        public string 도착지시도 { get; set; }

        [JsonProperty("도착지군구")]
        public string 도착지군구 { get; set; }

        [JsonProperty("도착지리")]
        public string 도착지리 { get; set; }

        [JsonProperty("기사그룹")]
        public string 기사그룹 { get; set; }

        [JsonProperty("수수료무")]
        public string 수수료무 { get; set; }

        [JsonProperty("기사타입")]
        public string 기사타입 { get; set; }

        [JsonProperty("당일택배")]
        public string 당일택배 { get; set; }

        [JsonProperty("결제구분")]
        public string 결제구분 { get; set; }

        [JsonProperty("결제일시")]
        public string 결제일시 { get; set; }

        [JsonProperty("구간요금사용구분")]
        public string 구간요금사용구분 { get; set; }

        [JsonProperty("상태OLD")]
        public string 상태OLD { get; set; }

        [JsonProperty("세금계산서구분")]
        public string 세금계산서구분 { get; set; }

        [JsonProperty("지정여부")]
        public string 지정여부 { get; set; }

        [JsonProperty("마일리지사용구분")]
        public string 마일리지사용구분 { get; set; }

        [JsonProperty("화물차량종류")]
        public string 화물차량종류 { get; set; }

        [JsonProperty("화물메모")]
        public string 화물메모 { get; set; }

        [JsonProperty("화물종류")]
        public string 화물종류 { get; set; }

        [JsonProperty("시스템구분")]
        public string 시스템구분 { get; set; }

        [JsonProperty("트럭구분")]
        public string 트럭구분 { get; set; }

        [JsonProperty("계산서발행구분")]
        public string 계산서발행구분 { get; set; }

        /// <summary>
        /// Bound from its own key; nothing in this class ties it to the individual charge members,
        /// so it is not recomputed when they change.
        /// </summary>
        [JsonProperty("전체금액")]
        public double 전체금액 { get; set; }

        [JsonProperty("콜센타전화번호")]
        public string 콜센타전화번호 { get; set; }

        [JsonProperty("자동대기")]
        public string 자동대기 { get; set; }

        [JsonProperty("전화번호2")]
        public string 전화번호2 { get; set; }

        [JsonProperty("출발지전화번호2")]
        public string 출발지전화번호2 { get; set; }

        [JsonProperty("도착지전화번호2")]
        public string 도착지전화번호2 { get; set; }

        /// <summary>
        /// C# identifiers cannot start with a digit, so the property is named 공유2차 while the
        /// attribute keeps the key 2차공유; renaming the property is harmless, but editing the
        /// attribute breaks binding.
        /// </summary>
        [JsonProperty("2차공유")]
        public string 공유2차 { get; set; }

        [JsonProperty("오더처리율")]
        public double 오더처리율 { get; set; }

        [JsonProperty("고객전화구분")]
        public string 고객전화구분 { get; set; }

        [JsonProperty("출발지전화구분")]
        public string 출발지전화구분 { get; set; }

        [JsonProperty("도착지전화구분")]
        public string 도착지전화구분 { get; set; }

        [JsonProperty("오더메모")]
        public string 오더메모 { get; set; }

        [JsonProperty("허용중량")]
        public string 허용중량 { get; set; }

        [JsonProperty("차량번호")]
        public string 차량번호 { get; set; }

        [JsonProperty("차량톤수")]
        public string 차량톤수 { get; set; }

        [JsonProperty("차종")]
        public string 차종 { get; set; }

        [JsonProperty("차량제원")]
        public string 차량제원 { get; set; }

        [JsonProperty("주선사기사ID")]
        public string 주선사기사ID { get; set; }

        [JsonProperty("담당자전화")]
        public string 담당자전화 { get; set; }

        [JsonProperty("화물긴급구분")]
        public string 화물긴급구분 { get; set; }

        [JsonProperty("인수증정산일수")]
        public double 인수증정산일수 { get; set; }

        [JsonProperty("외부차량여부")]
        public string 외부차량여부 { get; set; }

        [JsonProperty("배차일보오더번호")]
        public double 배차일보오더번호 { get; set; }

        [JsonProperty("배차일보번호")]
        public double 배차일보번호 { get; set; }

        [JsonProperty("출도착거리")]
        public double 출도착거리 { get; set; }

        [JsonProperty("기사사업자번호")]
        public string 기사사업자번호 { get; set; }

        [JsonProperty("인수증구분")]
        public string 인수증구분 { get; set; }

        [JsonProperty("인수증필수")]
        public string 인수증필수 { get; set; }

        [JsonProperty("센타전화구분")]
        public string 센타전화구분 { get; set; }

        /// <summary>
        /// Any JSON key without a matching attribute or property name is ignored on read under
        /// default settings, so a new payload field needs a new property here to be kept.
        /// </summary>
        [JsonProperty("직접입력구분")]
        public string 직접입력구분 { get; set; }
    }
}
