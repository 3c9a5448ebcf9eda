/*
 * Lists the four item-size options, from XSmall to Big, as shared instances with a name, display
 * label, description and icon. It also maps each EItemType value to its instance by list position.
 */
using System.Collections.Generic;

namespace DraviTix.Model
{
    public class ItemType
    {
        #region Static

        /// <summary>
        /// GetItemType returns entries by index, so this order must match its switch; XSmall
        /// carries an empty Name, while the other three have non-empty names.
        /// </summary>
        private static readonly List<ItemType> itemList = new List<ItemType>
        {
            new ItemType() { ID = EItemType.XSmall,   Name = "",      Display = "초소형",    Discription = "(작은 사이즈)", Icon = "ic_item_xsmall"},
            new ItemType() { ID = EItemType.Small,    Name = "소박스",   Display = "소형", Discription = "(A4박스 1개)", Icon = "ic_item_small" },
            new ItemType() { ID = EItemType.Middle,   Name = "중박스", Display = "중형", Discription = "(A4박스 2개)", Icon = "ic_item_medium" },
            new ItemType() { ID = EItemType.Big,      Name = "대박스",    Display = "대형",    Discription = "(A4박스 3개이상)", Icon = "ic_item_big" }
        };

        #endregion Static

        #region Property

        public EItemType ID { get; set; }
        public string Name { get; set; }
        public string Display { get; set; }
        public string Discription { get; set; }
        public string Icon { get; set; }

        #endregion Property

        #region Method

        /// <summary>
        /// 선택된 ItemType 반환
        /// </summary>
        /// <param name="item">ItemType.EItemType</param>
        /// <returns></returns>
        public static ItemType GetItemType(EItemType item)
        {
            switch (item)
            {
                case EItemType.XSmall:
                    return itemList[0];

                case EItemType.Small:
                    return itemList[1];

                case EItemType.Middle:
                    return itemList[2];

                case EItemType.Big:
                    return itemList[3];
            }

            // Values not matched by any case fall through to null.
            return null;
        }

        /// <summary>
        /// Returns the shared static list itself.
        /// </summary>
        public static List<ItemType> GetList() => itemList;

        #endregion Method
    }
}
