/*
 * Holds a country code with its Korean and English names.
 */
namespace DraviTix.Util.JsonModel
{
    public class CountryCodeData
    {
        public string KoreanName { get; set; }
        public string EnglishName { get; set; }
        public string Code { get; set; }
    }
}
