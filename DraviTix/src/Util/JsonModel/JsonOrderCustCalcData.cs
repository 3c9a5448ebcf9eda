/*
 * Describes the JSON reply for customer order settlement rows. OrderCustCalcRoot carries the same
 * status and count envelope as the other root types in this namespace, and its dtResult array is
 * read into a list of OrderCustCalcData. Every row property is bound to its JSON key by an
 * explicit JsonProperty attribute whose text equals the property name. The key and the C# name can
 * therefore be changed apart from each other only by editing the attribute.
 */
using System;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
	public class OrderCustCalcRoot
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

        /// <summary>
        /// Only this list's element type sets this root apart from the other roots. A JSON null or
        /// a missing dtResult leaves the property null, so callers must check it before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("dtResult")]
        public List<OrderCustCalcData> DtResult { get; set; }
    }

	public class OrderCustCalcData
	{
		/// <summary>
		/// Numeric codes are held as double, so a JSON number with a fraction or a very large value
		/// still reads. A JSON null here fails deserialization, because double is not nullable.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("오더번호")]
		public double 오더번호 { get; set; }
		[Newtonsoft.Json.JsonProperty("회원사코드")]
		public double 회원사코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("콜센타코드")]
		public string 콜센타코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("고객코드")]
		public double 고객코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("고객명")]
		public string 고객명 { get; set; }
		[Newtonsoft.Json.JsonProperty("부서명")]
		public string 부서명 { get; set; }
		[Newtonsoft.Json.JsonProperty("기사회원사코드")]
		public double 기사회원사코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("기사콜센타코드")]
		public string 기사콜센타코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("기사코드")]
		public double 기사코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("기사번호")]
		public string 기사번호 { get; set; }
		/// <summary>
		/// The blank line below does not detach this attribute; it still applies to the 기사명
		/// property.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("기사명")]

		public string 기사명 { get; set; }
		[Newtonsoft.Json.JsonProperty("오더일자")]
		public string 오더일자 { get; set; }
		/// <summary>
		/// Unlike 오더일자, which stays a string, this value is parsed into a DateTime. The JSON text
		/// must be a date Newtonsoft.Json can read, and a null or unreadable value throws during
		/// deserialization.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("주문일시")]
		public DateTime 주문일시 { get; set; }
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
		[Newtonsoft.Json.JsonProperty("차중량")]
		public string 차중량 { get; set; }

		[Newtonsoft.Json.JsonProperty("형태코드")]
		public string 형태코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("구분코드")]
		public string 구분코드 { get; set; }
		[Newtonsoft.Json.JsonProperty("구분")]
		public string 구분 { get; set; }
		[Newtonsoft.Json.JsonProperty("요금")]
		public double 요금 { get; set; }
		[Newtonsoft.Json.JsonProperty("탁송료")]
		public double 탁송료 { get; set; }
		[Newtonsoft.Json.JsonProperty("영수증")]
		public string 영수증 { get; set; }
		[Newtonsoft.Json.JsonProperty("일자")]
		public string 일자 { get; set; }
		[Newtonsoft.Json.JsonProperty("메모")]
		public string 메모 { get; set; }
		[Newtonsoft.Json.JsonProperty("전화번호")]
		public string 전화번호 { get; set; }
		
		/// <summary>
		/// The amount fields from here on are separate keys. Nothing in this class computes 총금액
		/// from 기본요금, 추가요금 and 할인요금, so it holds whatever the reply sends.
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
        [Newtonsoft.Json.JsonProperty("영수")]
        public string 영수 { get; set; }
        [Newtonsoft.Json.JsonProperty("트럭구분")]
        public string 트럭구분 { get; set; }

        [Newtonsoft.Json.JsonProperty("처리비")]
        public double 처리비 { get; set; }

        [Newtonsoft.Json.JsonProperty("접수자명")]
        public string 접수자명 { get; set; }
        [Newtonsoft.Json.JsonProperty("고객담당자")]
        public string 고객담당자 { get; set; }
        [Newtonsoft.Json.JsonProperty("차량번호")]
        public string 차량번호 { get; set; }
        [Newtonsoft.Json.JsonProperty("차량톤수")]
        public string 차량톤수 { get; set; }
        [Newtonsoft.Json.JsonProperty("차종")]
        public string 차종 { get; set; }

        [Newtonsoft.Json.JsonProperty("주선기사명")]
        public string 주선기사명 { get; set; }

        [Newtonsoft.Json.JsonProperty("오더차종")]
        public string 오더차종 { get; set; }

        [Newtonsoft.Json.JsonProperty("오더톤수")]
        public string 오더톤수 { get; set; }

        [Newtonsoft.Json.JsonProperty("담당자")]
        public string 담당자 { get; set; }


    }
}
