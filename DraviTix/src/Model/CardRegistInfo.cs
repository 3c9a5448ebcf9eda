/*
 * Carries the fields entered to register a payment card for one customer, all as strings, with the
 * last four digits held apart from CardNumber.
 */
namespace DraviTix.Model
{
    public class CardRegistInfo
    {
        public string CustCode { get; set; }        //고객코드
        public string CardNumber { get; set; }      //카드번호
        public string Expiry { get; set; }          //유효기간(년월)
        public string BirthDay { get; set; }        //생년월일(사업자번호)
        public string Password { get; set; }        //비밀번호2앞자리
        public string CardAlias { get; set; }       //카드별칭
        public string CardEndNumber { get; set; }   //카드 끝4자리
    }
}
