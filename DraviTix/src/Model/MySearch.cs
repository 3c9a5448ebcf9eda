/*
 * Holds one place search result: main and sub display text, the place's name and phone, and the
 * same address, coordinate and Sido-to-Ri fields that AddressInfo carries.
 */
namespace DraviTix.Model
{
    public class MySearch
    {
        public string MainText { get; set; }
        public string SubText { get; set; }

        public string PlaceName { get; set; }
        public string PlaceTel { get; set; }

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
