/*
 * Pairs a contact-flow ID with a rider's name and phone and the start and destination Dong.
 */
namespace DraviTix.Model
{
    public class ConnectRiderInfo
    {
        public string ContactFlowId { get; set; }
        public string RiderName { get; set; }
        public string RiderPhone { get; set; }

        public string StartDong { get; set; }
        public string DestDong { get; set; }
    }
}
