// Stand-in for the company's fare engines: the distance/time fare quote (GetVirtualFeeDetail) and
// the cargo-truck fee service. Plain formulas over the road distance; no fixed answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace DraviTix.Server
{
    public static class Fares
    {
        /// <summary>Rounds a fare up to the next 1,000 won.</summary>
        static int Up1000(double fee) => (int)(Math.Ceiling(fee / 1000) * 1000);

        /// <summary>
        /// The time band of a pick-up time: weekends are 휴일, 21:00–06:00 is 야간, 06:00–08:00 is 조조.
        /// </summary>
        public static string Band(DateTime t)
        {
            if (t.DayOfWeek == DayOfWeek.Saturday || t.DayOfWeek == DayOfWeek.Sunday)
            {
                return "휴일";
            }
            if (t.Hour >= 21 || t.Hour < 6)
            {
                return "야간";
            }
            return t.Hour < 8 ? "조조" : "없음";
        }

        /// <summary>Congestion surcharge weight: 6.25% for each of today's orders still without a rider, at most 50%.</summary>
        public static double Congestion()
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            lock (Store.Lock)
            {
                int waiting = Store.Orders.Values.Count(o => o.S("오더일자") == today && (o.S("상태") == "10" || o.S("상태") == "20"));
                return Math.Min(0.5, waiting * 0.0625);
            }
        }

        /// <summary>The GetVirtualFeeDetail answer for the two coordinates (degrees×360000) and options.</summary>
        public static Dictionary<string, object> Quote(HttpRequest req)
        {
            double dist = Store.RoadDist(req.N("nStartLon"), req.N("nStartLat"), req.N("nDestLon"), req.N("nDestLat"));
            double km = dist / 1000;
            if (!DateTime.TryParse(req.Q("sTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
            {
                time = DateTime.Now;
            }
            string band = Band(time);
            double night = band == "야간" ? 0.2 : 0, jojo = band == "조조" ? 0.1 : 0, holiday = band == "휴일" ? 0.1 : 0;
            double ret = req.Q("bReturn") == "True" ? 0.5 : 0, fast = req.Q("bFast") == "True" ? 0.3 : 0, env = Congestion();
            double weight = 1 + night + jojo + holiday + ret + fast + env;
            int basic = req.N("nBasicFee") > 0 ? (int)req.N("nBasicFee") : 7000;
            int overload = req.Q("bOverLoad") == "True" ? 5000 : 0;
            // Base fare, then a per-km rate past the first 5 km, by vehicle.
            Func<double, double, int> fee = (b, perKm) => Up1000((b + Math.Max(0, km - 5) * perKm) * weight);
            return new Dictionary<string, object>
            {
                ["sStatus"] = "OK", ["nStatus"] = 200, ["dtTime"] = time.ToString("yyyy-MM-ddTHH:mm:ss"), ["nBasicFee"] = basic,
                ["dDist"] = dist, ["nAutoFeeByDist"] = Up1000(basic + Math.Max(0, km - 5) * 800),
                ["Flag"] = band == "없음" ? 0 : band == "조조" ? 1 : band == "야간" ? 2 : 3, ["sFlag"] = band,
                ["dEnvFeeWeight"] = env, ["dHolidayFeeWeight"] = holiday, ["dJoJoFeeWeight"] = jojo, ["dNightFeeWeight"] = night,
                ["dReturnFeeWeight"] = ret, ["dFastFeeWeight"] = fast, ["nOverLoadPlusFee"] = overload, ["nAutoPlusFee"] = overload,
                ["nAutoFee"] = fee(basic, 800) + overload, ["nDamasFee"] = fee(20000, 1000), ["nLaboFee"] = fee(25000, 1100),
                ["nVanFee"] = fee(25000, 1100), ["n1tTruckFee"] = fee(35000, 1300)
            };
        }

        /// <summary>
        /// The cargo fee for a distance (km), a weight such as "2.5t" and a body type name: a base by
        /// tonnage plus a per-km rate, with 20% for refrigerated and 10% for wing/lift bodies.
        /// </summary>
        public static Dictionary<string, object> Cargo(double km, string weight, string type)
        {
            if (!double.TryParse((weight ?? "").TrimEnd('t', 'T'), NumberStyles.Float, CultureInfo.InvariantCulture, out double ton) || ton <= 0)
            {
                ton = 1;
            }
            int fee = Up1000(30000 + ton * 10000 + km * (600 + ton * 150));
            double rate = type == "냉동탑" || type == "냉장탑" ? 0.2 : (type ?? "").Contains("윙") || (type ?? "").Contains("리프트") ? 0.1 : 0;
            int plus = Up1000(fee * rate);
            return new Dictionary<string, object>
            {
                ["distance"] = km, ["vehicleWeight"] = weight, ["vehicleType"] = type, ["fee"] = fee, ["feePlus"] = plus, ["feeTotal"] = fee + plus
            };
        }
    }
}
