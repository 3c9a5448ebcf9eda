// Stand-in for the call centre's staff: moves orders through dispatch, pickup, finish or cancel,
// keeps the rider's position, settles mileage, and pushes each change over the hub as the call
// centre would. Also registers company accounts and edits customer records.
using System;
using System.Collections.Generic;
using System.Linq;
using Common_QuickStd;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace DraviTix.Server
{
    public static class CallCenter
    {
        static readonly string[] Roster = { "김민수", "이영호", "박정훈" };

        public static void Map(WebApplication app)
        {
            // POST /callcenter/order/{seq}/{action}; action is alloc, dispatch, pickup, position,
            // finish, cancel, wait, share or delay. Rider: riderCode, riderName, riderTel, carNo;
            // position: lat, lon (degrees).
            app.MapPost("/callcenter/order/{seq}/{action}", (double seq, string action, HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    if (!Store.Orders.TryGetValue(seq, out Order o))
                    {
                        return Program.Json(new { ok = false, message = "오더 없음" }, 404);
                    }
                    string error = Act(o, action, req);
                    Console.WriteLine($"[callcenter] {seq:0} {action}: {error ?? o.S("상태")}");
                    return Program.Json(new { ok = error == null, status = o.S("상태"), message = error }, error == null ? 200 : 400);
                }
            });

            app.MapGet("/callcenter/orders", () =>
            {
                lock (Store.Lock)
                {
                    return Program.Json(Store.Orders.Values.Select(o => new
                    {
                        seq = o.Seq, status = o.S("상태"), cust = o.D("고객코드"), tel = o.S("전화번호"),
                        start = o.S("출발지동명"), dest = o.S("도착지동명"), fee = o.D("전체금액"), rider = o.D("기사코드")
                    }));
                }
            });

            // A company account: {"code":..., "name":..., "limit":..., "limitDay":"25"}.
            app.MapPost("/callcenter/company", async (HttpRequest req) =>
            {
                var src = JObject.Parse(await Program.Body(req));
                lock (Store.Lock)
                {
                    var comp = new Company
                    {
                        Code = (int)src["code"], Name = (string)src["name"], Limit = (double?)src["limit"] ?? 0,
                        LimitDay = (string)src["limitDay"] ?? "31"
                    };
                    Store.Companies[comp.Code] = comp;
                    return Program.Json(new { ok = true });
                }
            });

            // Sets customer columns (GetMainInfo names), e.g. {"기타1":"한도", "거래처번호":5001, "현마일리지":30000}.
            app.MapPost("/callcenter/customer/{code}", async (int code, HttpRequest req) =>
            {
                var src = JObject.Parse(await Program.Body(req));
                lock (Store.Lock)
                {
                    if (!Store.Customers.TryGetValue(code, out var c))
                    {
                        return Program.Json(new { ok = false, message = "고객 없음" }, 404);
                    }
                    foreach (var p in src.Properties())
                    {
                        c[p.Name] = ((JValue)p.Value).Value;
                    }
                    return Program.Json(new { ok = true });
                }
            });
        }

        static string Act(Order o, string action, HttpRequest req)
        {
            string status = o.S("상태");
            bool waiting = status == MyCommon_Var.c_sRcpt || status == MyCommon_Var.c_sWait || status == MyCommon_Var.c_sAlloc;
            Rider r;
            switch (action)
            {
                case "alloc":
                    if (!waiting)
                    {
                        return "배차할 수 없는 상태입니다.";
                    }
                    r = TakeRider(o, req);
                    o.SumAlloc++;
                    o.LastRunDriver = r.Name;
                    SetStatus(o, MyCommon_Var.c_sAlloc);
                    return null;
                case "dispatch":
                    if (!waiting)
                    {
                        return "배차할 수 없는 상태입니다.";
                    }
                    r = TakeRider(o, req);
                    o.SumRun++;
                    o.Alloc = DateTime.Now;
                    o.Pickup = null;
                    o.AllocDist = Store.RoadDist(r.Lon, r.Lat, o.D("출발지LON"), o.D("출발지LAT"));
                    SetStatus(o, MyCommon_Var.c_sRun);
                    Push(o, MyCommon_Var.SR_RunStatus_RunSure_CustOne, MyCommon_Var.RUNSTATUS_RUNSURE_CUST, Orders.Status(o));
                    return null;
                case "pickup":
                    if (status != MyCommon_Var.c_sRun || o.Pickup != null || !Store.Riders.TryGetValue((int)o.D("기사코드"), out r))
                    {
                        return "운행중인 오더가 아닙니다.";
                    }
                    o.Pickup = DateTime.Now;
                    o.Row["출발사인일시"] = o.Pickup.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    o.Row["출발사인여부"] = "Y";
                    r.Lon = o.D("출발지LON");
                    r.Lat = o.D("출발지LAT");
                    Push(o, MyCommon_Var.SR_RunStatus_Pickup_CustOne, MyCommon_Var.RUNSTATUS_PICKUP_CUST, Orders.RunStatus(o));
                    return null;
                case "position":
                    if (!Store.Riders.TryGetValue((int)o.D("기사코드"), out r) || req.Q("lat") == null || req.Q("lon") == null)
                    {
                        return "기사 위치를 정할 수 없습니다.";
                    }
                    r.Lat = Math.Round(req.N("lat") * 360000);
                    r.Lon = Math.Round(req.N("lon") * 360000);
                    return null;
                case "finish":
                    if (status != MyCommon_Var.c_sRun || !Store.Riders.TryGetValue((int)o.D("기사코드"), out r))
                    {
                        return "운행중인 오더가 아닙니다.";
                    }
                    o.Pickup = o.Pickup ?? DateTime.Now;
                    o.Finish = DateTime.Now;
                    o.Row["도착사인여부"] = "Y";
                    r.Lon = o.D("도착지LON");
                    r.Lat = o.D("도착지LAT");
                    SetStatus(o, MyCommon_Var.c_sFinish);
                    Settle(o);
                    if (o.S("요금구분") == "6")
                    {
                        // A card order is charged on its card key (오더메모 "token/@/INTnn/@/key") under the order number, VAT added.
                        IamportApi.Pay(o.S("오더메모")?.Split("/@/").ElementAtOrDefault(2), o.Seq.ToString("0"), Math.Round(o.D("전체금액") * 1.1), $"{o.S("출발지동명")} > {o.S("도착지동명")}");
                    }
                    return null;
                case "cancel":
                    if (status == MyCommon_Var.c_sFinish || status == MyCommon_Var.c_sCancel)
                    {
                        return "취소할 수 없는 상태입니다.";
                    }
                    SetStatus(o, MyCommon_Var.c_sCancel);
                    return null;
                case "wait":
                    if (status != MyCommon_Var.c_sAlloc && status != MyCommon_Var.c_sRun && status != MyCommon_Var.c_sRcpt)
                    {
                        return "대기로 돌릴 수 없는 상태입니다.";
                    }
                    // The rider lets the order go: it waits for another one.
                    foreach (string key in new[] { "기사코드", "기사회원사코드", "기사콜센타코드", "주선사기사ID", "기사전화", "차량번호", "기사ID", "기사타입" })
                    {
                        o.Row[key] = null;
                    }
                    o.Alloc = null;
                    o.Pickup = null;
                    o.LastRunDriver = null;
                    SetStatus(o, MyCommon_Var.c_sWait);
                    return null;
                case "share":
                    Push(o, MyCommon_Var.SR_RunStatus_MultiShare_CustOne, MyCommon_Var.RUNSTATUS_MULTISHARE_CUST, Orders.Status(o));
                    return null;
                case "delay":
                    if (status != MyCommon_Var.c_sRcpt && status != MyCommon_Var.c_sWait)
                    {
                        return "배차 대기중인 오더가 아닙니다.";
                    }
                    int now = (int)(DateTime.Now - DateTime.Today).TotalSeconds;
                    Push(o, MyCommon_Var.SR_RunDelay_Warning_CustOne, MyCommon_Var.RUNDELAY_CUST_TOONE_WARNING, new MyCommon_RunDelay
                    {
                        m_nInsertKey = (int)o.Seq, m_nCreateTime = (int)(o.Rcpt - DateTime.Today).TotalSeconds, m_nNowTime = now,
                        m_nWarnNoRunMin = (int)(DateTime.Now - o.Rcpt).TotalMinutes, m_nBasicFee = (int)o.D("기본요금"),
                        m_nPlusFee = (int)o.D("추가요금"), m_nMinuFee = (int)o.D("할인금액"), m_nConsignFee = (int)o.D("탁송료"),
                        m_nTotalFee = (int)o.D("전체금액"), m_sCustName = o.S("고객명"), m_sStartDong = o.S("출발지동명"),
                        m_sDestDong = o.S("도착지동명"), m_sCarGbn = o.S("차량종류"), m_ListSame = Orders.Group(o)
                    });
                    return null;
            }
            return "알 수 없는 처리입니다.";
        }

        /// <summary>Sets a new status, keeps the previous one, and tells the customer when it is 20/30/40.</summary>
        public static void SetStatus(Order o, string status)
        {
            o.Row["상태OLD"] = o.S("상태");
            o.Row["상태"] = status;
            o.Row["수정일시"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (status == MyCommon_Var.c_sFinish || status == MyCommon_Var.c_sCancel || status == MyCommon_Var.c_sWait)
            {
                Push(o, MyCommon_Var.SR_RunStatus_Changed_CustOne, MyCommon_Var.RUNSTATUS_CHANGED_CUST, Orders.Status(o));
            }
        }

        static void Push(Order o, string method, string flag2, object payload)
        {
            Store.Push(o.S("전화번호"), method, new MyJson(MyCommon_Var.PIPE_RUNSTATUS, flag2, o.S("전화번호"),
                new[] { o.Seq.ToString("0") }, null, null, new[] { payload }).ToString());
        }

        /// <summary>The rider named in the request (or the next of the roster), put on the order.</summary>
        static Rider TakeRider(Order o, HttpRequest req)
        {
            int code = (int)req.N("riderCode");
            if (code == 0)
            {
                code = Store.D(o.Row, "기사코드") > 0 ? (int)o.D("기사코드") : 1001 + (int)(o.Seq % Roster.Length);
            }
            if (!Store.Riders.TryGetValue(code, out Rider r))
            {
                // A new rider starts about 1.5 km north of the pick-up point.
                r = new Rider { Code = code, Name = Roster[code % Roster.Length], Tel = $"0105555{code % 10000:0000}", CarNo = $"서울{code % 100:00}바{code:0000}" };
                r.Lon = o.D("출발지LON");
                r.Lat = o.D("출발지LAT") + 0.0135 * 360000;
                Store.Riders[code] = r;
            }
            r.Name = req.Q("riderName") ?? r.Name;
            r.Tel = req.Q("riderTel") ?? r.Tel;
            r.CarNo = req.Q("carNo") ?? r.CarNo;
            if (req.Q("lat") != null && req.Q("lon") != null)
            {
                r.Lat = Math.Round(req.N("lat") * 360000);
                r.Lon = Math.Round(req.N("lon") * 360000);
            }
            o.Row["기사코드"] = (double)r.Code;
            o.Row["기사회원사코드"] = (double)Store.MCODE;
            o.Row["기사콜센타코드"] = Store.CCCODE;
            o.Row["기사ID"] = r.Code.ToString();
            o.Row["주선사기사ID"] = $"[{r.Name}]";
            o.Row["기사전화"] = r.Tel;
            o.Row["차량번호"] = r.CarNo;
            o.Row["기사타입"] = o.S("차량종류") == "3" ? "트럭" : "퀵";
            return r;
        }

        /// <summary>
        /// Mileage on a finished order of a member: a mileage-paid order ("M") takes the rider's fare
        /// from the balance; any other earns 10% of the fare (5% on truck and van).
        /// </summary>
        static void Settle(Order o)
        {
            if (!Store.Customers.TryGetValue((int)o.D("고객코드"), out var c) || (int)o.D("고객코드") == Store.GuestCode)
            {
                return;
            }
            double fare = o.D("기본요금") + o.D("추가요금") - o.D("할인금액");
            double change = o.S("긴급구분") == "M" ? -o.D("기사금액") : Math.Floor(fare * (o.S("차량종류") == "3" || o.S("차량종류") == "4" ? 0.05 : 0.1));
            c["현마일리지"] = Store.D(c, "현마일리지") + change;
            if (change < 0)
            {
                Store.MileageLedger.Add(new Dictionary<string, object>
                {
                    ["차감일자"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), ["일자"] = DateTime.Now.ToString("yyyyMMdd"),
                    ["고객코드"] = o.D("고객코드"), ["고객명"] = o.S("고객명"), ["전화번호"] = o.S("전화번호"), ["차감자ID"] = "CC",
                    ["차감자"] = "콜센터", ["차감마일리지"] = -change, ["메모"] = $"마일리지 결제 {o.S("출발지동명")} > {o.S("도착지동명")}"
                });
            }
        }
    }
}
