// Stand-in for the company database behind the REST API, the hub and the call centre: customers,
// sub-members, companies, start/dest lists, orders, riders and the mileage ledger, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.SignalR;

namespace DraviTix.Server
{
    /// <summary>One order: its row under the read-side (OrderInfoData) names plus the dispatch trail.</summary>
    public class Order
    {
        public Dictionary<string, object> Row;
        public DateTime Rcpt;
        public DateTime? Alloc;
        public DateTime? Pickup;
        public DateTime? Finish;
        /// <summary>Run-delay alert interval in minutes (0 = off), first read from 오더메모 "INTnn".</summary>
        public int Interval;
        public int SumAlloc;
        public int SumRun;
        public string LastRunDriver;
        /// <summary>Rider-to-start distance (m) when the rider took the order.</summary>
        public double AllocDist;

        public double Seq => Store.D(Row, "오더번호");
        public string S(string key) => Row.TryGetValue(key, out object v) ? v?.ToString() : null;
        public double D(string key) => Store.D(Row, key);
    }

    /// <summary>A rider: position in degrees×360000 and the messages sent to the terminal.</summary>
    public class Rider
    {
        public int Code;
        public string Name;
        public string Tel;
        public string CarNo;
        public double Lon;
        public double Lat;
        public List<string> Inbox = new List<string>();
    }

    /// <summary>A company account (거래처) with its monthly credit limit.</summary>
    public class Company
    {
        public int Code;
        public string Name;
        public double Limit;
        public string LimitDay = "31";
    }

    public static class Store
    {
        public static readonly object Lock = new object();
        public const int MCODE = 6435;
        public const string CCCODE = "10928";
        public const int GuestCode = 92806900;
        public const int BlockCode = 95385669;

        public static IHubContext<CcHub> Hub;
        public static readonly Dictionary<int, Dictionary<string, object>> Customers = new Dictionary<int, Dictionary<string, object>>();
        public static readonly List<Dictionary<string, object>> Subs = new List<Dictionary<string, object>>();
        public static readonly Dictionary<int, List<int>> StartDest = new Dictionary<int, List<int>>();
        public static readonly Dictionary<int, Company> Companies = new Dictionary<int, Company>();
        public static readonly Dictionary<double, Order> Orders = new Dictionary<double, Order>();
        public static readonly Dictionary<int, Rider> Riders = new Dictionary<int, Rider>();
        public static readonly List<Dictionary<string, object>> MileageLedger = new List<Dictionary<string, object>>();
        static int nextCust = 30000001;
        static int nextSub = 1;
        static double nextSeq = 300000001;

        static Store()
        {
            var guest = NewCustomer(GuestCode);
            guest["고객명"] = "[비회원고객]";
            guest["고객아이디"] = $"m{GuestCode}";
            var block = NewCustomer(BlockCode);
            block["고객명"] = "전화번호 차단목록";
            block["고객아이디"] = $"m{BlockCode}";
        }

        /// <summary>A customer record with the columns the database fills by default.</summary>
        public static Dictionary<string, object> NewCustomer(int code = 0)
        {
            if (code == 0)
            {
                code = nextCust++;
            }
            var c = new Dictionary<string, object>
            {
                ["순번"] = 0, ["고객코드"] = code, ["회원사코드"] = MCODE, ["콜센타코드"] = CCCODE, ["거래처번호"] = 0,
                ["고객구분"] = "1", ["등급"] = "0", ["문자사절"] = "Y", ["TTS사절"] = "N", ["할인액구분"] = "1", ["할인액"] = 0,
                ["거래구분"] = "1", ["현마일리지"] = 0, ["등록구분"] = "7", ["등록일자"] = DateTime.Now.ToString("yyyy-MM-dd"),
                ["LON"] = 0, ["LAT"] = 0, ["군구코드"] = "0", ["동코드"] = "0", ["영업기사"] = "0", ["마일리지"] = 0,
                ["마일리지구분"] = "1", ["사용여부"] = "Y", ["기본마일리지"] = 0, ["잔액구분"] = "Y", ["자동공유구분"] = "Y",
                ["퀵화물고객구분"] = "1", ["포인트"] = 0
            };
            Customers[code] = c;
            return c;
        }

        /// <summary>The customer row as GetMainInfo reads it, with the company name joined in.</summary>
        public static Dictionary<string, object> CustomerView(Dictionary<string, object> c)
        {
            var v = new Dictionary<string, object>(c);
            v["거래처명"] = Companies.TryGetValue((int)D(c, "거래처번호"), out Company comp) ? comp.Name : null;
            return v;
        }

        /// <summary>The company of a customer code, 0 when it has none.</summary>
        public static int CompOf(int custCode) => Customers.TryGetValue(custCode, out var c) ? (int)D(c, "거래처번호") : 0;

        public static int NewSubNumber() => nextSub++;

        public static double NewSeq() => nextSeq++;

        /// <summary>A number held in a row, 0 when missing or not numeric.</summary>
        public static double D(Dictionary<string, object> row, string key)
        {
            return row.TryGetValue(key, out object v) ? D(v) : 0;
        }

        public static double D(object v)
        {
            if (v == null)
            {
                return 0;
            }
            if (v is IConvertible && !(v is string))
            {
                return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            }
            double.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
            return d;
        }

        public static string S(Dictionary<string, object> row, string key) => row.TryGetValue(key, out object v) ? v?.ToString() : null;

        /// <summary>Great-circle distance in metres between two points in degrees.</summary>
        public static double Dist(double lon1, double lat1, double lon2, double lat2)
        {
            double r = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2)
                + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 6371000 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        /// <summary>Road distance in metres between two points in degrees×360000 (straight line × 1.3).</summary>
        public static double RoadDist(double lon1, double lat1, double lon2, double lat2)
        {
            return Math.Round(Dist(lon1 / 360000, lat1 / 360000, lon2 / 360000, lat2 / 360000) * 1.3);
        }

        /// <summary>Sends a hub message to the customer logged in with this phone number.</summary>
        public static void Push(string tel, string method, string json)
        {
            if (!string.IsNullOrEmpty(tel))
            {
                Console.WriteLine($"[hub] {method} -> {tel}");
                _ = Hub.Clients.Group("L:" + tel).SendAsync(method, json);
            }
        }
    }
}
