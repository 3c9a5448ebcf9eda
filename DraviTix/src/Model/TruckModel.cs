/*
 * Holds the truck body types as code and name pairs in a public static list.
 */
using System.Collections.Generic;

namespace DraviTix.Model
{
    public class TruckModel
    {
        /// <summary>
        /// Codes are strings, so leading zeros such as "06" are kept; entries are not in code
        /// order, and the field is public and writable, so any code can replace or edit the list.
        /// </summary>
        public static List<TruckModel> List = new List<TruckModel>
        {
            new TruckModel() {TypeCode = "10", TypeName = "차종무관"},
            new TruckModel() {TypeCode = "15", TypeName = "카고"},
            new TruckModel() {TypeCode = "06", TypeName = "탑차"},
            new TruckModel() {TypeCode = "02", TypeName = "윙바디"},
            new TruckModel() {TypeCode = "07", TypeName = "호루"},
            new TruckModel() {TypeCode = "11", TypeName = "리프트카고"},
            new TruckModel() {TypeCode = "14", TypeName = "리프트윙"},
            new TruckModel() {TypeCode = "18", TypeName = "냉동탑"},
            new TruckModel() {TypeCode = "19", TypeName = "냉장탑"},
            new TruckModel() {TypeCode = "05", TypeName = "플축윙"},
            new TruckModel() {TypeCode = "01", TypeName = "플축카고"},
            new TruckModel() {TypeCode = "32", TypeName = "기타"}
        };

        public string TypeCode { get; set; }
        public string TypeName { get; set; }
    }
}
