/*
 * Maps one order row from JSON onto properties through Newtonsoft.Json attributes, mostly
 * Korean-named or uppercase keys, and adds two values the client sets after loading. The mapped
 * properties are plain auto-properties and raise no change notification. Only 진행률 and 예상소요시간 raise
 * PropertyChanged, and only when the new value differs from the stored one, so bound views update
 * live for those two alone.
 */
using DraviTix.Util;
using System;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// 오더리스트
    /// </summary>
    public class OrderListData: System.ComponentModel.INotifyPropertyChanged
    {
        #region 원본 오더리스트 반환
        /// <summary>
        /// Backing field for 진행률; it holds 0 until set, since the JSON mapping never fills it.
        /// </summary>
        private double progress;
        /// <summary>
        /// Backing field for 예상소요시간; it holds null until set.
        /// </summary>
        private string predictTime;

         /// <summary>
         /// A non-nullable double, so a JSON null here makes Newtonsoft.Json throw during
         /// deserialization, while a missing key leaves 0.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("SEQNO")] public double SEQNO { get; set; }

         [Newtonsoft.Json.JsonProperty("상태")] public string 상태 { get; set; }

         [Newtonsoft.Json.JsonProperty("CNAME")] public string CNAME { get; set; }

         [Newtonsoft.Json.JsonProperty("출발위치")] public string 출발위치 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지전화")] public string 출발지전화 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발동")] public string 출발동 { get; set; }

         /// <summary>
         /// The attribute keeps the underscored JSON key, so the C# property can be renamed without
         /// changing which key it reads.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("START_LOCATION")] public string STARTLOCATION { get; set; }

         [Newtonsoft.Json.JsonProperty("도착위치")] public string 도착위치 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지전화")] public string 도착지전화 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착동")] public string 도착동 { get; set; }

         [Newtonsoft.Json.JsonProperty("DEST_LOCATION")] public string DESTLOCATION { get; set; }

         [Newtonsoft.Json.JsonProperty("ORDER_DATE")] public string ORDERDATE { get; set; }

         /// <summary>
         /// Unlike 배차, 픽업 and 완료, this is a non-nullable DateTime: a null value throws, and a
         /// missing key leaves DateTime.MinValue.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("접수시간")] public DateTime 접수시간 { get; set; }

         [Newtonsoft.Json.JsonProperty("기사")] public string 기사 { get; set; }

         [Newtonsoft.Json.JsonProperty("접수처")] public string 접수처 { get; set; }

         /// <summary>
         /// 배차, 픽업 and 완료 are nullable, so null or absent values deserialize to null rather than
         /// failing.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("배차")] public DateTime? 배차 { get; set; }

         [Newtonsoft.Json.JsonProperty("픽업")] public DateTime? 픽업 { get; set; }

         [Newtonsoft.Json.JsonProperty("완료")] public DateTime? 완료 { get; set; }

         [Newtonsoft.Json.JsonProperty("접수자")] public string 접수자 { get; set; }

         /// <summary>
         /// The key is matched as this exact text, spaces removed and punctuation kept; the
         /// property name CASE exists only on the C# side.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("CASEWHENA.ORDER_DATE>:B4THEN'1'ELSE'4'END")] public string CASE { get; set; }

         [Newtonsoft.Json.JsonProperty("적요")] public string 적요 { get; set; }

         [Newtonsoft.Json.JsonProperty("요금")] public double 요금 { get; set; }

         [Newtonsoft.Json.JsonProperty("추가")] public double 추가 { get; set; }

         /// <summary>
         /// 할인 is the only nullable amount among 요금, 추가, 할인 and 탁송, so it alone accepts null.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("할인")] public double? 할인 { get; set; }

         [Newtonsoft.Json.JsonProperty("탁송")] public double 탁송 { get; set; }

         [Newtonsoft.Json.JsonProperty("기사요금")] public double 기사요금 { get; set; }

         /// <summary>
         /// Coordinates are plain doubles, so a missing key yields 0, not null.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("START_LON")] public double STARTLON { get; set; }

         [Newtonsoft.Json.JsonProperty("START_LAT")] public double STARTLAT { get; set; }

         [Newtonsoft.Json.JsonProperty("START_DONGCODE")] public string STARTDONGCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("DEST_LON")] public double DESTLON { get; set; }

         [Newtonsoft.Json.JsonProperty("DEST_LAT")] public double DESTLAT { get; set; }

         [Newtonsoft.Json.JsonProperty("DEST_DONGCODE")] public string DESTDONGCODE { get; set; }

         /// <summary>
         /// RIDERUCODE is nullable, so a null value deserializes without error.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("RIDER_UCODE")] public double? RIDERUCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("처리비")] public double 처리비 { get; set; }

         [Newtonsoft.Json.JsonProperty("차량")] public string 차량 { get; set; }

         /// <summary>
         /// These codes are doubles, unlike the string codes RIDERCCCODE and CCCODE, so the JSON
         /// must carry numbers or numeric strings here.
         /// </summary>
         [Newtonsoft.Json.JsonProperty("START_CCODE")] public double STARTCCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("DEST_CCODE")] public double DESTCCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_CCCODE")] public string RIDERCCCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("CCCODE")] public string CCCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("CCODE")] public double CCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("TELNO")] public string TELNO { get; set; }

         [Newtonsoft.Json.JsonProperty("형태")] public string 형태 { get; set; }

         [Newtonsoft.Json.JsonProperty("TGBN")] public string TGBN { get; set; }

         [Newtonsoft.Json.JsonProperty("요금구분")] public string 요금구분 { get; set; }

         [Newtonsoft.Json.JsonProperty("차량명")] public string 차량명 { get; set; }

         [Newtonsoft.Json.JsonProperty("ORDER_GBN")] public string ORDERGBN { get; set; }

         [Newtonsoft.Json.JsonProperty("TRUCK_GBN")] public string TRUCKGBN { get; set; }

         [Newtonsoft.Json.JsonProperty("MCODE")] public double MCODE { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_ID")] public string RIDERID { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_NAME")] public string RIDERNAME { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_MOBILE")] public string RIDERMOBILE { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_CID")] public string RIDERCID { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_CC_TELNO")] public string RIDERCCTELNO { get; set; }

         [Newtonsoft.Json.JsonProperty("D_CCNAME")] public string DCCNAME { get; set; }

         [Newtonsoft.Json.JsonProperty("CAR_NO")] public string CARNO { get; set; }

         [Newtonsoft.Json.JsonProperty("RIDER_CARKIND")] public string RIDERCARKIND { get; set; }

         [Newtonsoft.Json.JsonProperty("CAR_WEIGHT")] public string CARWEIGHT { get; set; }

         [Newtonsoft.Json.JsonProperty("DRIVER_TYPE")] public string DRIVERTYPE { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지시도")] public string 출발지시도 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지군구")] public string 출발지군구 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지리")] public string 출발지리 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지시도")] public string 도착지시도 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지군구")] public string 도착지군구 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지리")] public string 도착지리 { get; set; }

         [Newtonsoft.Json.JsonProperty("차종")] public string 차종 { get; set; }

         [Newtonsoft.Json.JsonProperty("KIND_ETC")] public string KINDETC { get; set; }

         [Newtonsoft.Json.JsonProperty("CAR_TYPE")] public string CARTYPE { get; set; }

         [Newtonsoft.Json.JsonProperty("오더메모")] public string 오더메모 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지부서")] public string 출발지부서 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지담당")] public string 출발지담당 { get; set; }

         [Newtonsoft.Json.JsonProperty("출발지전화2")] public string 출발지전화2 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지부서")] public string 도착지부서 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지담당")] public string 도착지담당 { get; set; }

         [Newtonsoft.Json.JsonProperty("도착지전화2")] public string 도착지전화2 { get; set; }
        #endregion

        #region 추가
        /// <summary>
        /// Has no JsonProperty attribute, yet Newtonsoft.Json still maps public properties by name,
        /// so a 진행률 key in the JSON would set it through this setter.
        /// </summary>
        public double 진행률 { get 
            {
                return progress;
            }
            set
            {
                // Raising only on change avoids redundant refreshes: setting 0.5 twice in a row
                // raises the event once.
                if(progress != value)
                {
                    progress = value;
                    // The string must match the property name exactly, or bindings will not
                    // refresh; with no subscriber the null-conditional skips the call.
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("진행률"));
                }
            }
        }
        /// <summary>
        /// Has no JsonProperty attribute; it is matched by name like 진행률 and is filled by the
        /// client after loading.
        /// </summary>
        public string 예상소요시간
        {
            get
            {
                return predictTime;
            }
            set
            {
                // The string != operator compares contents, so assigning a new string with the
                // same text raises nothing.
                if (predictTime != value)
                {
                    predictTime = value;
                    // The name passed here must stay in step with the property name if it is
                    // renamed.
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("예상소요시간"));
                }
            }
        }

        /// <summary>
        /// 필드 값이 변경될 때 발생하는 이벤트.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
