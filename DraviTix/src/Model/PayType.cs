/*
 * Lists the six payment methods as shared instances and returns them either whole or filtered for
 * display. Except removes entries by reference, which works only because GetPayType returns the
 * very instances held in payList.
 */
using System.Collections.Generic;
using System.Linq;

namespace DraviTix.Model
{
    public class PayType
    {
        private static readonly List<PayType> payList = new List<PayType>
        {
            new PayType() { ID = EPayType.Pre,      Name = "선불", Display = "출발지에서 현금결제" },
            new PayType() { ID = EPayType.After,    Name = "착불", Display = "도착지에서 현금결제" },
            new PayType() { ID = EPayType.Trans,    Name = "송금", Display = "계좌이체" },
            new PayType() { ID = EPayType.Credit,   Name = "신용", Display = "월정기 신용거래" },
            new PayType() { ID = EPayType.Mileage,  Name = "마일리지", Display = "마일리지로 결제" },
            new PayType() { ID = EPayType.Card,     Name = "카드" }
        };

        #region Property

        public EPayType ID { get; set; }
        public string Name { get; set; }
        public string Display { get; set; }

        #endregion Property

        #region Method

        /// <summary>
        /// 선택된 결제수단에 맞는 PayType 반환
        /// </summary>
        /// <param name="pay">PayType.EPayType</param>
        /// <returns></returns>
        public static PayType GetPayType(EPayType pay)
        {
            // Searches by ID rather than by position, so list order is free; an ID with no entry
            // yields null.
            return payList.FirstOrDefault(x => x.ID == pay);
        }

        /// <summary>
        /// 결제수단 리스트 반환
        /// </summary>
        /// <param name="isUiMode">UI모드 특별 처리 적용 여부(마일리지 버튼 노출에 따름)</param>
        /// <returns></returns>
        public static List<PayType> GetPayList(bool isUiMode = false)
        {
            // Example: with IsMileageVisible true and MileageType not Discount, only Card is
            // removed and five methods remain; otherwise Mileage is removed too, leaving Pre,
            // After, Trans and Credit.
            if (isUiMode)
            {
                List<PayType> exceptList = new List<PayType>();

                // Card is always left out of the UI list; its entry also has no Display text.
                exceptList.Add(GetPayType(EPayType.Card));

                if (AppShell.Instance.VM.IsMileageVisible == false ||
                    AppShell.Instance.VM.MileageType == EMileageType.Discount)
                {
                    exceptList.Add(GetPayType(EPayType.Mileage));
                }

                return payList.Except(exceptList).ToList();
            }
            else
                return payList;
        }

        #endregion Method
    }
}
