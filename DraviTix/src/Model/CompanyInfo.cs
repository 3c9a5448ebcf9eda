/*
 * Holds a company's code, name and credit code as plain strings.
 */
namespace DraviTix.Model
{
    public class CompanyInfo
    {
        public string CompCode { get; set; }
        public string CompName { get; set; }
        public string CreditCode { get; set; }
    }
}
