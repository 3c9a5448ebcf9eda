/*
 * Describes one customer location: who to contact there, map coordinates as a GoogleMaps Position,
 * region codes, and the address with its detail line.
 */
using Xamarin.Forms.GoogleMaps;

namespace DraviTix.Model
{
    public class LocationInfo
    {
        public string CustCode { get; set; }
        public string CustName { get; set; }  //고객명
        public string DeptName { get; set; }  //부서명
        public string ChargeName { get; set; }  //계약자명
        public string TelNumber { get; set; }  //전화번호
        public Position Position { get; set; }  //좌표
        public string[] SiGuDongRi { get; set; }  //행정구역 코드
        public string Address { get; set; }  //지번or도로명주소
        public string AddressExt { get; set; }  //상세위치
    }
}
