/*
 * Pairs an EFeeType identifier with a display name and an integer fee amount.
 */
namespace DraviTix.Model
{
    public class FeeType
    {
        #region Property

        public EFeeType Id { get; set; }
        public string Name { get; set; }
        public int Fee { get; set; }

        #endregion Property
    }
}
