/*
 * A flat record of public fields for a customer, with several entries preset so that a new
 * instance already carries them. These are 고객구분 and 거래구분 "1", 문자사절, 잔액구분 and 자동공유구분 "Y", 할인액구분 and
 * 마일리지구분 1, 등록구분 "7", and 퀵화물고객구분 "1". Coordinates, codes and mileage are int, and 할인액 is decimal,
 * unlike the double-based read models.
 */
namespace DraviTix.Util.JsonModel
{
    public class CustMainClass
    {
        public string 저장구분;
        public int 고객코드;
        public int 회원사코드;
        public string 콜센타코드;
        public int 거래처번호;
        public string 고객명;
        public string 고객구분 = "1"; // 1 고정 
        public string 전화번호;
        public string 부서명;
        public string 담당직위;
        public int 등급;
        public string 문자사절 = "Y"; // Y 고정
        public string TTS사절;
        public string 동이름;
        public string 기준동명;
        public string 상세위치;
        public int 할인액구분 = 1;    // 1 고정
        public decimal 할인액;
        public string 거래구분 = "1"; // 1 고정
        public string 적요;
        public string 등록구분 = "7"; // 7 고정
        public string 등록자;
        /// <summary>
        /// int coordinates hold no fraction. A double coordinate copied in from CustCodeData needs
        /// an explicit cast.
        /// </summary>
        public int LON;
        public int LAT;
        public int 군구코드;
        public int 동코드;
        public string 메모;
        public string 할인액타입;
        public int 영업기사;
        public int 마일리지;
        public int 마일리지구분 = 1; // 1 고정
        public string 협력사;
        public string 요금구분;
        public string 전화번호2;
        public string 시도명;
        public string 군구명;
        public string 리명;
        public string 사용여부;
        public string 팩스번호;
        public string 이메일;
        public string 고객아이디;
        public string 고객비번;
        public string 기타1;
        public int 기본마일리지;
        public string 좌표수정;
        public string 해피콜;
        public string 잔액구분 = "Y"; // Y 고정
        public string 자동공유구분 = "Y"; // Y 고정
        public string 퀵화물고객구분 = "1"; // 1 고정
        public string 인터넷조회시작일;
        public string 수정자명;
    }
}
