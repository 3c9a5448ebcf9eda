/*
 * Turns the string codes stored on orders into display labels, car-type enum values and icon
 * names. Five fixed lookup tables, keyed by group name, feed one private lookup, and each label
 * extension passes that lookup its own group. CodeToECarType and CarTypeToIcon work on the enum
 * instead of the tables, so chaining them turns a car code into an icon resource name.
 */
using Common_QuickStd;
using System.Collections.Generic;

namespace DraviTix.Util
{
    public static class CodeExtensions
    {
        /// <summary>
        /// Outer key is the group name, inner key the code as text. Codes are sparse (order states
        /// jump from 12 to 20, 30, 40 and 90), so every lookup is by exact string and never by
        /// position.
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, string>> codeValues = new Dictionary<string, Dictionary<string, string>>
        {
            { "carType",
                new Dictionary<string, string>() {
                    { "1", "오토" },
                    { "2", "다마스" },
                    { "3", "트럭" },
                    { "4", "밴" },
                    { "5", "라보" },
                    { "6", "지하철" },}
            },
            { "orderState",
                new Dictionary<string, string>() {
                    { "10", "접수" },
                    { "11", "배차" },
                    { "12", "운행" },
                    { "20", "대기" },
                    { "30", "완료" },
                    { "40", "취소" },
                    { "90", "예약" },}
            },
            { "docType",
                new Dictionary<string, string>() {
                    { "1", "편도" },
                    { "3", "왕복" },
                    { "5", "경유" },
                    { "7", "긴급" },}
            },
            { "payType",
                new Dictionary<string, string>() {
                    { "1", "선불" },
                    { "2", "착불" },
                    { "3", "신용" },
                    { "4", "송금" },
                    { "5", "수금" },
                    { "6", "카드" },}
            },
            { "expeditedType",
                new Dictionary<string, string>() {
                    { "1", "일반" },
                    { "3", "급송" },
                    { "5", "조조" },
                    { "7", "야간" },}
            },
        };

        static string GetCodeValue(string group, string code)
        {
            // The null check comes first because TryGetValue throws on a null key. A code missing
            // from the group yields an empty string, as does null. An unknown group name would
            // throw KeyNotFoundException, so callers pass only the five literal names.
            return code != null && codeValues[group].TryGetValue(code, out string value) ? value : string.Empty;
        }

        public static string CodeToOrderState (this string code)
        {
            return GetCodeValue("orderState", code);
        }

        public static string CodeToCarName(this string code)
        {
            return GetCodeValue("carType", code);
        }

        public static ECarType CodeToECarType(this string sCode)
        {
            // Any integer text is cast without checking that the enum defines it, so "3" becomes
            // (ECarType)3 whether or not a member has that value.
            if (int.TryParse(sCode, out int iECarType))
            {
                return (ECarType)iECarType;
            }

            // Null, empty or non-numeric input falls back to Auto.
            return ECarType.Auto;

        }

        public static string CarTypeToIcon(this ECarType carType)
        {
            // Auto and every value other than Damas, Truck, Van and Labo share the bike icon, so
            // an unrecognised code still gets an icon instead of an empty name.
            return carType == ECarType.Auto ?

                     "ic_category_bike" :
                     carType == ECarType.Damas ?
                      "ic_category_damas" :
                       carType == ECarType.Truck ?
                        "ic_category_truck" :
                         carType == ECarType.Van ?
                            "ic_category_van" :
                             carType == ECarType.Labo ?
                             "ic_category_labo" :
                             "ic_category_bike";
        }

        public static string CodeToDoc(this string code)
        {
            return GetCodeValue("docType", code);
        }

        public static string CodeToPayType(this string code)
        {
            return GetCodeValue("payType", code);
        }

        public static string CodeToSfast(this string code)
        {
            return GetCodeValue("expeditedType", code);
        }
    }
}
