using System.Collections.Generic;

using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// Fare calculation reply. Trust DtResult only when SStatus is "None" and NStatus is 1;
    /// otherwise SMessage carries the reason.
    /// </summary>
    public class OrderCompCalcRoot
    {
        // 전송결과상태 : 처리결과가 오류인지 확인하기 위한 "Error"가 반환되는 경우 실패, "None"이 반환되는 경우는  성공
        [JsonProperty("sStatus")]
        public string SStatus { get; set; }

        // 성공여부 : "1" 이면 성공 아니면 실패
        [JsonProperty("nStatus")]
        public int NStatus { get; set; }

        // 에러 및 경고 Message (SQL Error, Access 에러, 기타 적합하지 않은 정보 알림 등.... )
        [JsonProperty("sMessage")]
        public string SMessage { get; set; }

        // 총컬럼 개수(int)
        [JsonProperty("nColCount")]
        public int NColCount { get; set; }

        // 총줄 개수(int)
        [JsonProperty("nRowCount")]
        public int NRowCount { get; set; }

        // Store Procedure 사용시 그 결과를 출력해주는 Out Paramter 
        [JsonProperty("out_ok")]
        public string OutOk { get; set; }

        // 조회정보
        [JsonProperty("dtResult")]
        public List<OrderCompCalcData> DtResult { get; set; }
    }
}
