/*
 * Maps one row of a customer-code lookup onto typed properties, binding each JSON key to the
 * Korean column name given in its JsonProperty attribute. Codes and amounts arrive as double, and
 * columns that can be empty are double?. Flags, dates and classification codes stay as unparsed
 * strings, so callers must compare or convert them themselves. An instance holds only the values
 * Newtonsoft.Json sets on it and shares no state with the other models.
 */
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    // 고객코드 마스터를 조회, 해당 고객코드가 있으면 
    public class CustCodeData
    {
        /// <summary>
        /// 순번, 고객코드 and 회원사코드 are non-nullable doubles. A missing key leaves 0, and a JSON null
        /// fails deserialization by default, so a row whose codes can be null needs these changed
        /// to double?.
        /// </summary>
        [JsonProperty("순번")]
        public double 순번 { get; set; }

        [JsonProperty("고객코드")]
        public double 고객코드 { get; set; }

        [JsonProperty("회원사코드")]
        public double 회원사코드 { get; set; }

        [JsonProperty("콜센타코드")]
        public string 콜센타코드 { get; set; }

        /// <summary>
        /// Nullable, unlike the code fields above, so a null 거래처번호 deserializes to null instead of
        /// failing. Test HasValue before using it.
        /// </summary>
        [JsonProperty("거래처번호")]
        public double? 거래처번호 { get; set; }

        [JsonProperty("거래처명")]
        public string 거래처명 { get; set; }

        [JsonProperty("고객구분")]
        public string 고객구분 { get; set; }

        [JsonProperty("고객명")]
        public string 고객명 { get; set; }

        [JsonProperty("전화번호")]
        public string 전화번호 { get; set; }

        [JsonProperty("부서명")]
        public string 부서명 { get; set; }

        [JsonProperty("담당직위")]
        public string 담당직위 { get; set; }

        [JsonProperty("등급")]
        public string 등급 { get; set; }

        [JsonProperty("문자사절")] // Y/N
        public string 문자사절 { get; set; }

        [JsonProperty("TTS사절")]  // Y/N
        public string TTS사절 { get; set; }

        [JsonProperty("동이름")]
        public string 동이름 { get; set; }

        [JsonProperty("기준동명")]
        public string 기준동명 { get; set; }

        [JsonProperty("상세위치")]
        public string 상세위치 { get; set; }

        /// <summary>
        /// The discount type is kept as a string code, so a comparison must use the string form
        /// ("1", not 1). 할인액 below is double? and may be null even when a type is set.
        /// </summary>
        [JsonProperty("할인액구분")]   // 할인구분 1.등록금액, 2. 할인액1(정률), 3.할인액2 (정액)
        public string 할인액구분 { get; set; }

        [JsonProperty("할인액")]
        public double? 할인액 { get; set; }

        [JsonProperty("거래구분")]
        public string 거래구분 { get; set; }

        /// <summary>
        /// 현마일리지 is non-nullable, while 마일리지 and 기본마일리지 further down are double?. A JSON null is
        /// accepted only for those two.
        /// </summary>
        [JsonProperty("현마일리지")]
        public double 현마일리지 { get; set; }

        [JsonProperty("적요")]
        public string 적요 { get; set; }

        [JsonProperty("등록구분")]
        public string 등록구분 { get; set; }

        [JsonProperty("등록일자")]
        public string 등록일자 { get; set; }

        [JsonProperty("등록자")]
        public string 등록자 { get; set; }

        /// <summary>
        /// LON and LAT are double here, but CustMainClass and CustTelData hold coordinates as int.
        /// Copying between them needs an explicit cast, which truncates any fraction (127.9 becomes
        /// 127).
        /// </summary>
        [JsonProperty("LON")]
        public double LON { get; set; }

        [JsonProperty("LAT")]
        public double LAT { get; set; }

        [JsonProperty("군구코드")]
        public string 군구코드 { get; set; }

        [JsonProperty("동코드")]
        public string 동코드 { get; set; }

        [JsonProperty("메모")]
        public string 메모 { get; set; }

        [JsonProperty("할인액타입")]
        public string 할인액타입 { get; set; }

        [JsonProperty("영업기사")]
        public string 영업기사 { get; set; }

        [JsonProperty("마일리지")]
        public double? 마일리지 { get; set; }

        [JsonProperty("마일리지구분")]  // 마일리지 구분 1. 기본마일리지, 2. 인성마일리지
        public string 마일리지구분 { get; set; }

        [JsonProperty("고객아이디")]
        public string 고객아이디 { get; set; }

        [JsonProperty("고객비번")]
        public string 고객비번 { get; set; }

        [JsonProperty("협력사")]
        public string 협력사 { get; set; }

        [JsonProperty("요금구분")]
        public string 요금구분 { get; set; }

        [JsonProperty("전화번호2")]
        public string 전화번호2 { get; set; }

        [JsonProperty("시도명")]
        public string 시도명 { get; set; }

        [JsonProperty("군구명")]
        public string 군구명 { get; set; }

        [JsonProperty("리명")]
        public string 리명 { get; set; }

        [JsonProperty("사용여부")]
        public string 사용여부 { get; set; }

        [JsonProperty("팩스번호")]
        public string 팩스번호 { get; set; }

        [JsonProperty("이메일")]
        public string 이메일 { get; set; }

        [JsonProperty("기타1")]
        public string 기타1 { get; set; }

        [JsonProperty("기본마일리지")]
        public double? 기본마일리지 { get; set; }

        [JsonProperty("좌표수정")]
        public string 좌표수정 { get; set; }

        [JsonProperty("해피콜")]
        public string 해피콜 { get; set; }

        [JsonProperty("잔액구분")]
        public string 잔액구분 { get; set; }

        [JsonProperty("자동공유구분")]
        public string 자동공유구분 { get; set; }

        [JsonProperty("퀵화물고객구분")]
        public string 퀵화물고객구분 { get; set; }

        /// <summary>
        /// 적립금 arrives as text, while 포인트 at the end is a double. Summing or comparing the two
        /// needs a parse of 적립금 first.
        /// </summary>
        [JsonProperty("적립금")]
        public string 적립금 { get; set; }

        [JsonProperty("고객ID")]
        public string 고객ID { get; set; }

        [JsonProperty("운송사구분")]
        public string 운송사구분 { get; set; }

        [JsonProperty("인터넷조회시작일")]
        public string 인터넷조회시작일 { get; set; }

        [JsonProperty("포인트")]
        public double 포인트 { get; set; }
    }
}
