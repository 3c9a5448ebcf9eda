/*
 * Supplies the fixed choices for a minutes picker, each pairing a numeric value with its label,
 * and builds the list once in the static constructor.
 */
using System.Collections.Generic;

namespace DraviTix.Model
{
    //팝업 피커 데이터
    public class PopupPickerData
    {
        public static List<PopupPickerData> TimePickerData { get; private set; }

        /// <summary>
        /// Runs once before TimePickerData is first read, so the list exists on every access.
        /// </summary>
        static PopupPickerData()
        {
            // NValue matches the number in each label except 0, which pairs with the opt-out
            // label; the steps are uneven, e.g. 3 is followed by 5.
            TimePickerData = new List<PopupPickerData>
            {
                new PopupPickerData() { NValue = 0, SValue = "수신안함" },
                new PopupPickerData() { NValue = 1, SValue = "1분" },
                new PopupPickerData() { NValue = 2, SValue = "2분" },
                new PopupPickerData() { NValue = 3, SValue = "3분" },
                new PopupPickerData() { NValue = 5, SValue = "5분" },
                new PopupPickerData() { NValue = 10, SValue = "10분" },
                new PopupPickerData() { NValue = 15, SValue = "15분" },
                new PopupPickerData() { NValue = 20, SValue = "20분" },
                new PopupPickerData() { NValue = 30, SValue = "30분" }
            };
        }

        public int NValue { get; set; }
        public string SValue { get; set; }
    }
}
