/*
 * Defines the five vehicle categories as shared instances with a label and icon name, plus static
 * fee tables keyed by the same enum. Lookups return those same instances, so reference comparisons
 * between results hold. For enum values they do not list, the fee methods fall back to the Auto
 * figures, while GetCarType returns null.
 */
using System.Collections.Generic;

namespace DraviTix.Model
{
    public class CarType
    {
        /// <summary>
        /// GetCarType picks entries by fixed index, so inserting or reordering items here changes
        /// which instance each enum value returns.
        /// </summary>
        private static readonly List<CarType> carList = new List<CarType>
        {
            new CarType() { ID = ECarType.Auto,   Display = "오토바이", Icon = "ic_category_bike"},
            new CarType() { ID = ECarType.Damas,  Display = "다마스", Icon = "ic_category_damas" },
            new CarType() { ID = ECarType.Labo,   Display = "라보", Icon = "ic_category_labo" },
            new CarType() { ID = ECarType.Van,    Display = "밴", Icon = "ic_category_van" },
            new CarType() { ID = ECarType.Truck,  Display = "트럭", Icon = "ic_category_truck" }
        };

        #region Property

        public ECarType ID { get; set; }
        public string Display { get; set; }
        public string Icon { get; set; }

        #endregion Property

        #region Method

        /// <summary>
        /// 선택된 CarType 반환
        /// </summary>
        /// <param name="car">CarType.ECarType</param>
        /// <returns></returns>
        public static CarType GetCarType(ECarType car)
        {
            switch (car)
            {
                case ECarType.Auto:
                    return carList[0];

                case ECarType.Damas:
                    return carList[1];

                case ECarType.Labo:
                    return carList[2];

                case ECarType.Van:
                    return carList[3];

                case ECarType.Truck:
                    return carList[4];

                // Any value outside the five listed, such as an undefined cast integer, yields
                // null, so callers must check before reading Display or Icon.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the static list itself, not a copy, so an Add or Remove by a caller changes what
        /// every later call and GetCarType's indexes see.
        /// </summary>
        public static List<CarType> GetList() => carList;

        /// <summary>
        /// For each listed type the default lies between GetMinFee and GetMaxFee, e.g. Damas 20000
        /// within 15000 to 300000.
        /// </summary>
        public static int GetDefaultFee(ECarType carType)
        {
            switch (carType)
            {
                case ECarType.Auto:
                    return 7000;

                case ECarType.Damas:
                    return 20000;

                case ECarType.Labo:
                    return 25000;

                case ECarType.Van:
                    return 25000;

                case ECarType.Truck:
                    return 35000;

                default:
                    return 7000;
            }
        }

        public static int GetMinFee(ECarType carType)
        {
            switch (carType)
            {
                case ECarType.Auto:
                    return 6000;

                case ECarType.Damas:
                    return 15000;

                case ECarType.Labo:
                    return 20000;

                case ECarType.Van:
                    return 20000;

                case ECarType.Truck:
                    return 30000;

                default:
                    return 6000;
            }
        }

        /// <summary>
        /// Upper bound paired with GetMinFee; Labo and Van share 500000, while Truck allows up to
        /// 1000000.
        /// </summary>
        public static int GetMaxFee(ECarType carType)
        {
            switch (carType)
            {
                case ECarType.Auto:
                    return 300000;

                case ECarType.Damas:
                    return 300000;

                case ECarType.Labo:
                    return 500000;

                case ECarType.Van:
                    return 500000;

                case ECarType.Truck:
                    return 1000000;

                default:
                    return 300000;
            }
        }

        //제어비 단위 구함
        public static int GetControlFeeUnit(ECarType carType)
        {
            // Only Auto uses the 1000 step; every other type, including unlisted values, gets
            // 5000.
            if (carType == ECarType.Auto)
            {
                return 1000;
            }
            else
            {
                return 5000;
            }
        }

        /// <summary>
        /// Picks a step from the fee first and the vehicle second, testing thresholds from the
        /// highest down. A fee of 100000 or more gives 10000 for any type, and 50000 to 99999 gives
        /// 5000. Below that, Auto gets 1000 under 10000 and 2000 from 10000 up, while other types
        /// get 5000. Example: Auto at 8000 gives 1000, Auto at 30000 gives 2000, Truck at 30000
        /// gives 5000.
        /// </summary>
        public static int GetRunDelayFeeUnit(ECarType carType, int fee)
        {
            if (fee >= 100000)
            {
                return 10000;
            }
            else if (fee >= 50000)
            {
                return 5000;
            }
            else
            {
                if (carType == ECarType.Auto)
                {
                    if (fee < 10000)
                    {
                        return 1000;
                    }
                    else
                    {
                        return 2000;
                    }
                }
                else
                {
                    return 5000;
                }
            }
        }

        #endregion Method
    }
}
