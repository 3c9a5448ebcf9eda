// Stand-in for the order tables of the company database: stores the app's "save" DataTable row
// under the read-side names and builds the list, calc and status views the app reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common_QuickStd;
using Newtonsoft.Json.Linq;

namespace DraviTix.Server
{
    public static class Orders
    {
        /// <summary>Write-side column (MySynetec "save" table) → read-side name (OrderInfoData), where they differ.</summary>
        static readonly Dictionary<string, string> Rename = new Dictionary<string, string>
        {
            ["헤더"] = "오더HEAD", ["테일"] = "오더TAIL", ["고객전화번호"] = "전화번호", ["고객전화번호2"] = "전화번호2",
            ["오더부서명"] = "고객부서명", ["오더담당명"] = "고객담당자", ["고객부서"] = "출발지부서명", ["고객담당자"] = "출발지담당직위",
            ["출발지동"] = "출발지동명", ["도착지동"] = "도착지동명", ["탁송도착역"] = "도착역", ["탁송도착동"] = "도착동명",
            ["탁송도착군구코드"] = "도착군구코드", ["탁송도착거래처"] = "도착거래처명", ["탁송도착전화번호"] = "도착전화번호",
            ["SMS"] = "SMS번호", ["연계"] = "탁송구분", ["지정구분"] = "지정여부", ["수수료없음"] = "수수료무",
            ["거리요금사용"] = "구간요금사용구분", ["공유구분"] = "공유여부", ["자동대기구분"] = "자동대기", ["차량타입"] = "화물차량종류",
            ["계산서발행여부"] = "계산서발행구분", ["할인요금"] = "할인금액", ["합계금액"] = "전체금액", ["열차번호"] = "기차번호",
            ["박스수량"] = "박스갯수", ["높이합계"] = "높이", ["2차공유구분"] = "2차공유", ["마일리지구분"] = "마일리지사용구분",
            ["기사이름"] = "주선사기사ID", ["예약시간"] = "픽업일시", ["해제시간"] = "예약해제시간"
        };

        /// <summary>Read-side names typed double in OrderInfoData: sent as numbers, never null.</summary>
        public static readonly string[] NumKeys =
        {
            "오더번호", "회원사코드", "사용자코드", "고객코드", "출발지LON", "출발지LAT", "도착지LON", "도착지LAT", "기본요금", "추가요금",
            "할인금액", "탁송료", "기사금액", "기사처리비", "당일오더구분", "예약해제시간", "배차거리", "출발지고객코드", "도착지고객코드",
            "전체금액", "오더처리율", "인수증정산일수", "배차일보오더번호", "배차일보번호", "출도착거리"
        };

        static readonly Dictionary<string, string> PayNames = new Dictionary<string, string>
        {
            ["1"] = "선불", ["2"] = "착불", ["3"] = "신용", ["4"] = "송금", ["5"] = "수금", ["6"] = "카드"
        };

        static readonly Dictionary<string, string> CarNames = new Dictionary<string, string>
        {
            ["1"] = "오토", ["2"] = "다마스", ["3"] = "트럭", ["4"] = "밴", ["5"] = "라보", ["6"] = "지하철"
        };

        /// <summary>
        /// Copies one "save" row onto an order under the read-side names. Empty strings are stored
        /// as null, as the database does; the columns the server owns are filled here.
        /// </summary>
        public static void Apply(Order o, JObject src)
        {
            foreach (var p in src.Properties())
            {
                // The server keeps the previous status and the receipt time itself.
                if (p.Name == "등록구분" || p.Name == "오더시간" || p.Name == "접수일시" || p.Name == "이전상태")
                {
                    continue;
                }
                string key = Rename.TryGetValue(p.Name, out string read) ? read : p.Name;
                string value = p.Value.Type == JTokenType.Null ? null : p.Value.ToString();
                if (value == "")
                {
                    value = null;
                }
                if (key == "주선사기사ID" && value != null && !value.StartsWith("["))
                {
                    value = "[" + value + "]";
                }
                if (key == "상태" && o.S("상태") != null && o.S("상태") != value)
                {
                    o.Row["상태OLD"] = o.S("상태");
                }
                o.Row[key] = NumKeys.Contains(key) ? (object)Store.D(value) : value;
            }
            double rider = Store.D(o.Row, "기사코드");
            o.Row["기사코드"] = rider > 0 ? (object)rider : null;
            o.Row["기사회원사코드"] = rider > 0 ? (object)Store.D(o.Row, "기사회원사코드") : null;
            // A row the app itself sets to dispatched (a split order) counts as dispatched from now.
            if ((o.S("상태") == "11" || o.S("상태") == "12") && o.Alloc == null)
            {
                o.Alloc = DateTime.Now;
            }
            o.Row["회원사코드"] = (double)Store.MCODE;
            o.Row["콜센타코드"] = Store.CCCODE;
            o.Row["접수일시"] = o.Rcpt.ToString("yyyy-MM-dd HH:mm:ss");
            o.Row["오더일자"] = o.Rcpt.ToString("yyyyMMdd");
            o.Row["수정일시"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>The run-delay interval packed in 오더메모 as "INTnn", 0 when absent.</summary>
        public static int IntervalOf(string memo)
        {
            var m = Regex.Match(memo ?? "", @"INT(\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        /// <summary>The row as GetOrderInfoBySeqNo answers it: every double column a number.</summary>
        public static Dictionary<string, object> InfoRow(Order o)
        {
            var row = new Dictionary<string, object>(o.Row);
            foreach (string key in NumKeys)
            {
                row[key] = Store.D(o.Row, key);
            }
            return row;
        }

        /// <summary>Orders of the given customer codes; today only (cancelled ones leave the today table) or a date range.</summary>
        public static IEnumerable<Order> Of(IEnumerable<int> custCodes, string from = null, string to = null)
        {
            var codes = new HashSet<int>(custCodes);
            string today = DateTime.Now.ToString("yyyyMMdd");
            return Store.Orders.Values.Where(o => codes.Contains((int)o.D("고객코드"))
                && (from == null
                    ? o.S("오더일자") == today && o.S("상태") != "40"
                    : string.CompareOrdinal(o.S("오더일자"), from) >= 0 && string.CompareOrdinal(o.S("오더일자"), to) <= 0))
                .OrderBy(o => o.Seq);
        }

        /// <summary>Customer codes of the company that the customer belongs to (just the customer without one).</summary>
        public static IEnumerable<int> CompanyMembers(int custCode)
        {
            int comp = Store.CompOf(custCode);
            return comp == 0 ? new[] { custCode } : Store.Customers.Values.Where(c => (int)Store.D(c, "거래처번호") == comp).Select(c => (int)Store.D(c, "고객코드"));
        }

        static string Iso(DateTime? t) => t?.ToString("yyyy-MM-ddTHH:mm:ss");

        static string RiderName(Order o)
        {
            var m = Regex.Match(o.S("주선사기사ID") ?? "", @"\[(.+)\]");
            return m.Success ? m.Groups[1].Value : o.S("주선사기사ID");
        }

        /// <summary>A row of the order lists (OrderListData names).</summary>
        public static Dictionary<string, object> ListRow(Order o, string tgbn)
        {
            double rider = o.D("기사코드");
            return new Dictionary<string, object>
            {
                ["SEQNO"] = o.Seq, ["상태"] = o.S("상태"), ["CNAME"] = o.S("고객명"), ["CCODE"] = o.D("고객코드"), ["TELNO"] = o.S("전화번호"),
                ["MCODE"] = o.D("회원사코드"), ["CCCODE"] = o.S("콜센타코드"), ["ORDER_DATE"] = o.S("접수일시"), ["접수시간"] = Iso(o.Rcpt),
                ["배차"] = Iso(o.Alloc), ["픽업"] = Iso(o.Pickup), ["완료"] = Iso(o.Finish), ["접수처"] = "앱", ["접수자"] = o.S("사용자명"),
                ["CASEWHENA.ORDER_DATE>:B4THEN'1'ELSE'4'END"] = tgbn, ["TGBN"] = tgbn,
                ["출발위치"] = o.S("출발지위치"), ["START_LOCATION"] = o.S("출발지위치"), ["출발동"] = o.S("출발지동명"), ["출발지전화"] = o.S("출발지전화번호"),
                ["도착위치"] = o.S("도착지위치"), ["DEST_LOCATION"] = o.S("도착지위치"), ["도착동"] = o.S("도착지동명"), ["도착지전화"] = o.S("도착지전화번호"),
                ["START_LON"] = o.D("출발지LON"), ["START_LAT"] = o.D("출발지LAT"), ["START_DONGCODE"] = o.S("출발지동코드"), ["START_CCODE"] = o.D("출발지고객코드"),
                ["DEST_LON"] = o.D("도착지LON"), ["DEST_LAT"] = o.D("도착지LAT"), ["DEST_DONGCODE"] = o.S("도착지동코드"), ["DEST_CCODE"] = o.D("도착지고객코드"),
                ["적요"] = o.S("메모"), ["요금"] = o.D("기본요금"), ["추가"] = o.D("추가요금"), ["할인"] = o.D("할인금액"), ["탁송"] = o.D("탁송료"),
                ["기사요금"] = o.D("기사금액"), ["처리비"] = o.D("기사처리비"),
                ["요금구분"] = PayNames.TryGetValue(o.S("요금구분") ?? "", out string pay) ? pay : o.S("요금구분"), ["형태"] = o.S("긴급구분"),
                ["차량"] = o.S("차량종류"), ["차량명"] = CarNames.TryGetValue(o.S("차량종류") ?? "", out string car) ? car : null,
                ["KIND_ETC"] = o.S("차중량"), ["CAR_WEIGHT"] = o.S("차중량"), ["CAR_TYPE"] = o.S("화물차량종류"), ["차종"] = o.S("차종"),
                ["ORDER_GBN"] = o.S("오더구분"), ["TRUCK_GBN"] = o.S("트럭구분"), ["오더메모"] = o.S("오더메모"),
                ["기사"] = RiderName(o), ["RIDER_UCODE"] = rider > 0 ? (object)rider : null, ["RIDER_ID"] = o.S("기사ID"), ["RIDER_NAME"] = RiderName(o),
                ["RIDER_MOBILE"] = o.S("기사전화"), ["RIDER_CCCODE"] = o.S("기사콜센타코드"), ["CAR_NO"] = o.S("차량번호"), ["DRIVER_TYPE"] = o.S("기사타입"),
                ["출발지시도"] = o.S("출발지시도"), ["출발지군구"] = o.S("출발지군구"), ["출발지리"] = o.S("출발지리"),
                ["도착지시도"] = o.S("도착지시도"), ["도착지군구"] = o.S("도착지군구"), ["도착지리"] = o.S("도착지리"),
                ["출발지부서"] = o.S("출발지부서명"), ["출발지담당"] = o.S("출발지담당직위"), ["출발지전화2"] = o.S("출발지전화번호2"),
                ["도착지부서"] = o.S("도착지부서"), ["도착지담당"] = o.S("도착지담당자"), ["도착지전화2"] = o.S("도착지전화번호2")
            };
        }

        /// <summary>A settlement row (OrderCustCalcData names, plus the company-calc names).</summary>
        public static Dictionary<string, object> CalcRow(Order o, bool company)
        {
            double fare = o.D("기본요금") + o.D("추가요금") - o.D("할인금액");
            var row = new Dictionary<string, object>
            {
                ["오더번호"] = o.Seq, ["회원사코드"] = o.D("회원사코드"), ["콜센타코드"] = o.S("콜센타코드"), ["고객코드"] = o.D("고객코드"),
                ["고객명"] = o.S("고객명"), ["기사회원사코드"] = o.D("기사회원사코드"), ["기사콜센타코드"] = o.S("기사콜센타코드"),
                ["기사코드"] = o.D("기사코드"), ["기사명"] = RiderName(o), ["출발지"] = o.S("출발지고객"), ["출발동"] = o.S("출발지동명"),
                ["도착지"] = o.S("도착지고객"), ["도착동"] = o.S("도착지동명"), ["차량코드"] = o.S("차량종류"), ["형태코드"] = o.S("긴급구분"),
                ["구분코드"] = o.S("요금구분"), ["구분"] = PayNames.TryGetValue(o.S("요금구분") ?? "", out string pay) ? pay : null,
                ["요금"] = fare, ["탁송료"] = o.D("탁송료"), ["전화번호"] = o.S("전화번호"), ["기본요금"] = o.D("기본요금"),
                ["추가요금"] = o.D("추가요금"), ["할인요금"] = o.D("할인금액"), ["총금액"] = o.D("전체금액"), ["처리비"] = o.D("기사처리비"),
                ["트럭구분"] = o.S("트럭구분"), ["차량번호"] = o.S("차량번호"), ["차량톤수"] = o.S("차량톤수"), ["오더차종"] = o.S("화물차량종류"),
                ["오더톤수"] = o.S("차중량"), ["주선기사명"] = RiderName(o), ["라이더"] = RiderName(o)
            };
            string car = CarNames.TryGetValue(o.S("차량종류") ?? "", out string c) ? c : null;
            if (company)
            {
                row["거래처코드"] = (double)Store.CompOf((int)o.D("고객코드"));
                row["부서"] = o.S("고객부서명");
                row["담당"] = o.S("고객담당자");
                row["주문일자"] = o.Rcpt.ToString("yyyyMMdd");
                row["주문시간"] = o.Rcpt.ToString("HH:mm");
                row["차량"] = car;
                row["중량"] = o.S("차중량");
                row["적요"] = o.S("메모");
                row["출발지부서"] = o.S("출발지부서명");
                row["출발지담당"] = o.S("출발지담당직위");
            }
            else
            {
                row["부서명"] = o.S("고객부서명");
                row["고객담당자"] = o.S("고객담당자");
                row["오더일자"] = o.S("오더일자");
                row["주문일시"] = Iso(o.Rcpt);
                row["차량"] = car;
                row["차중량"] = o.S("차중량");
                row["메모"] = o.S("메모");
            }
            return row;
        }

        /// <summary>The order as a hub MyCommon_OrderStatus.</summary>
        public static MyCommon_OrderStatus Status(Order o)
        {
            return new MyCommon_OrderStatus
            {
                m_sStatus = o.S("상태"), m_nSeqNo = (int)o.Seq, m_nCustCode = (int)o.D("고객코드"), m_sCustName = o.S("고객명"),
                m_sStartDong = o.S("출발지동명"), m_sDestDong = o.S("도착지동명"), m_nDriverCode = (int)o.D("기사코드"),
                m_nBasicFee = (int)o.D("기본요금"), m_nPlusFee = (int)o.D("추가요금"), m_nMinusFee = (int)o.D("할인금액"),
                m_nConsignFee = (int)o.D("탁송료"), m_nTotalFee = (int)o.D("전체금액"), m_ListLocalGroup = Group(o)
            };
        }

        /// <summary>Open orders of the same customer phone leaving from the same place: the order's multi-call group.</summary>
        public static List<int> Group(Order o)
        {
            return Store.Orders.Values.Where(x => x.S("전화번호") == o.S("전화번호") && x.S("출발지위치") == o.S("출발지위치")
                    && x.S("오더일자") == o.S("오더일자") && x.S("상태") != "30" && x.S("상태") != "40")
                .Select(x => (int)x.Seq).DefaultIfEmpty((int)o.Seq).ToList();
        }

        static string Clock(double seconds) => TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(@"hh\:mm\:ss");

        /// <summary>
        /// The live run status of a dispatched order, from the rider's position (a rider makes 20 km/h
        /// on the road), or null before a rider has it.
        /// </summary>
        public static MyCommon_RunStatus RunStatus(Order o)
        {
            if ((o.S("상태") != "11" && o.S("상태") != "12") || !Store.Riders.TryGetValue((int)o.D("기사코드"), out Rider r))
            {
                return null;
            }
            const double speed = 20000.0 / 3600;
            double sLon = o.D("출발지LON"), sLat = o.D("출발지LAT"), dLon = o.D("도착지LON"), dLat = o.D("도착지LAT");
            double toStart = Store.RoadDist(r.Lon, r.Lat, sLon, sLat);
            double toDest = Store.RoadDist(r.Lon, r.Lat, dLon, dLat);
            double route = Math.Max(1, Store.RoadDist(sLon, sLat, dLon, dLat));
            double fromAlloc = o.Alloc.HasValue ? (DateTime.Now - o.Alloc.Value).TotalSeconds : 0;
            DateTime now = DateTime.Now;
            var rs = new MyCommon_RunStatus
            {
                m_sTraceMode = o.Pickup == null ? "TOPICKUP" : "TOFINISH", m_bPickupGuess = o.Pickup != null,
                m_nSeqNo = (int)o.Seq, m_nCustCode = (int)o.D("고객코드"), m_sCustName = o.S("고객명"),
                m_sStartDong = o.S("출발지동명"), m_nStartLon = (int)sLon, m_nStartLat = (int)sLat,
                m_sDestDong = o.S("도착지동명"), m_nDestLon = (int)dLon, m_nDestLat = (int)dLat,
                m_nDriverCode = r.Code, m_nDriverLonCur = (int)r.Lon, m_nDriverLatCur = (int)r.Lat,
                m_nTimeFromAlloc = (int)fromAlloc, m_sTimeFromAlloc = Clock(fromAlloc),
                m_dDistToStartCur = o.Pickup == null ? toStart : 0, m_dDistToDestCur = toDest, m_dSpeedApply = speed * 3.6,
                m_dPickupRemainRate = o.Pickup == null ? Math.Min(1, toStart / Math.Max(1, o.AllocDist)) : 0,
                m_dFinishRemainRate = Math.Min(1, toDest / route)
            };
            rs.m_nTimePredictPickup = o.Pickup == null ? (int)(toStart / speed) : 0;
            rs.m_sTimePredictPickup = o.Pickup == null ? now.AddSeconds(rs.m_nTimePredictPickup).ToString("HH:mm:ss") : null;
            rs.m_nTimePredictFinish = (int)(((o.Pickup == null ? toStart : 0) + toDest) / speed);
            rs.m_sTimePredictFinish = now.AddSeconds(rs.m_nTimePredictFinish).ToString("HH:mm:ss");
            if (o.Pickup != null)
            {
                rs.m_nTimeFromPickup = (int)(now - o.Pickup.Value).TotalSeconds;
                rs.m_sTimeFromPickup = Clock(rs.m_nTimeFromPickup);
            }
            return rs;
        }
    }
}
