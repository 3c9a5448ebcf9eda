/*
 * Groups five single-character codes; unset fields hold the char default '\0'.
 */
using Xamarin.Forms;

namespace DraviTix.Model
{
    public class EtcCodes
    {
        public char NoUsageCode { get; set; }
        public char CustTypeCode { get; set; }
        public char VipCode { get; set; }
        public char MileagePreCode { get; set; }
        public char TruckByTenCode { get; set; }
    }
}
