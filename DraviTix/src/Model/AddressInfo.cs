/*
 * Holds one address as Jibun and Road strings, a latitude and longitude pair, and four region
 * names from Sido down to Ri.
 */
namespace DraviTix.Model
{
    public class AddressInfo
    {
        public string AddressJibun { get; set; }
        public string AddressRoad { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public string Sido { get; set; }   //시도
        public string GunGu { get; set; }  //군구
        public string Dong { get; set; }   //동
        public string Ri { get; set; }     //리
    }
}
