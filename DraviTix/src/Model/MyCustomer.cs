/*
 * Holds a customer entry deriving from BaseViewModel. IsBookmarked, MainText, SubText, ChargeName
 * and TelNumber store their values through SetValue, while CustCode, CustName, DeptName, Dong and
 * AddressDetail are plain auto-properties whose setters skip it, so anything SetValue adds applies
 * only to the first five.
 */
using DraviTix.ViewModel;

namespace DraviTix.Model
{
    public class MyCustomer : BaseViewModel
    {
        private bool _isBookmarked;
        private string _mainText;
        private string _subText;
        private string _chargeName;
        private string _telNumber;

        public bool IsBookmarked
        {
            get => _isBookmarked;
            set => SetValue(ref _isBookmarked, value);
        }

        public string MainText
        {
            get => _mainText;
            set => SetValue(ref _mainText, value);
        }

        public string SubText
        {
            get => _subText;
            set => SetValue(ref _subText, value);
        }

        public string ChargeName
        {
            get => _chargeName;
            set => SetValue(ref _chargeName, value);
        }

        public string TelNumber
        {
            get => _telNumber;
            set => SetValue(ref _telNumber, value);
        }


        public string CustCode { get; set; }
        public string CustName { get; set; }
        public string DeptName { get; set; }        
        public string Dong { get; set; }
        public string AddressDetail { get; set; }
    }
}
