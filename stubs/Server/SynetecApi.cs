// Stand-in for the company REST API (/Synetec/...): customers, sub-members, companies, start/dest
// lists, orders, settlements, the fare quote, route distance, rider position and PDA messages.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace DraviTix.Server
{
    public static class SynetecApi
    {
        const string Cust = "/Synetec/CustomerMng/CustomerMng/";
        const string Comp = "/Synetec/CustomerMng/CompanyMng/";
        const string Rcpt = "/Synetec/Order/RcptState/";

        /// <summary>R3 query parameters → customer columns.</summary>
        static readonly Dictionary<string, string> CustParams = new Dictionary<string, string>
        {
            ["sCustName"] = "고객명", ["sTelNo"] = "전화번호", ["sTelNo2"] = "전화번호2", ["sBasicDong"] = "기준동명", ["sDept"] = "부서명",
            ["sCharge"] = "담당직위", ["sLocation"] = "상세위치", ["nLON"] = "LON", ["nLAT"] = "LAT", ["sSiDo"] = "시도명",
            ["sGunGu"] = "군구명", ["sDong"] = "동이름", ["sRi"] = "리명", ["nCompCode"] = "거래처번호", ["sDealType"] = "거래구분",
            ["sJukyo"] = "적요", ["sMemo"] = "메모", ["sEtc1"] = "기타1", ["sCustID"] = "고객아이디", ["sRegistGbn"] = "등록구분",
            ["sRegister"] = "등록자"
        };

        /// <summary>The envelope every list answer shares.</summary>
        static IResult Rows(IEnumerable<object> rows, string notFound = "NotFound", int cols = 1)
        {
            var list = rows?.ToList();
            bool any = list != null && list.Count > 0;
            return Program.Json(new Dictionary<string, object>
            {
                ["sStatus"] = any ? "OK" : notFound, ["nStatus"] = 200, ["sMessage"] = any ? "" : "데이터 없음",
                ["nColCount"] = cols, ["nRowCount"] = list?.Count ?? 0, ["out_ok"] = any ? "OK" : notFound, ["dtResult"] = list
            });
        }

        static IResult Ok(string message = "", string status = "OK")
        {
            return Program.Json(new Dictionary<string, object>
            {
                ["sStatus"] = status, ["nStatus"] = status == "OK" ? 200 : 400, ["sMessage"] = message, ["out_ok"] = status,
                ["sError"] = status == "OK" ? null : message
            });
        }

        static int I(HttpRequest req, string key) => (int)req.N(key);

        public static void Map(WebApplication app)
        {
            app.MapGet(Cust + "GetMainNSubListByTelNum", (HttpRequest req) =>
            {
                string tel = req.Q("sTelNum");
                lock (Store.Lock)
                {
                    var list = new List<Dictionary<string, object>>();
                    foreach (var c in Store.Customers.Values.Where(c => tel != null && (Store.S(c, "전화번호") == tel || Store.S(c, "전화번호2") == tel)))
                    {
                        list.Add(TelRow(c, "메인", null));
                    }
                    foreach (var sub in Store.Subs.Where(s => Store.S(s, "전화번호") == tel))
                    {
                        if (Store.Customers.TryGetValue((int)Store.D(sub, "고객코드"), out var c))
                        {
                            list.Add(TelRow(c, "종속", sub));
                        }
                    }
                    return Program.Json(new Dictionary<string, object>
                    {
                        ["sStatus"] = list.Count > 0 ? "OK" : "NotFound", ["nStatus"] = 200, ["nItemCount"] = list.Count,
                        ["listClass"] = list.Count > 0 ? list : null
                    });
                }
            });

            app.MapGet(Cust + "GetMainInfoByCustCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    return Rows(Store.Customers.TryGetValue(I(req, "nCustCode"), out var c) ? new[] { Store.CustomerView(c) } : null);
                }
            });

            app.MapPost(Cust + "SaveMainInfo", async (HttpRequest req) =>
            {
                string body = await Program.Body(req);
                lock (Store.Lock)
                {
                    Dictionary<string, object> c;
                    if (!string.IsNullOrWhiteSpace(body))
                    {
                        // The whole CustMainClass record.
                        var src = JObject.Parse(body);
                        int code = (int)Store.D(src.Value<object>("고객코드"));
                        if (!Store.Customers.TryGetValue(code, out c))
                        {
                            return SaveAnswer(null);
                        }
                        foreach (var p in src.Properties().Where(p => p.Name != "저장구분" && p.Name != "고객코드"))
                        {
                            c[p.Name] = p.Value.Type == JTokenType.Null || p.Value.ToString() == "" ? null : ((JValue)p.Value).Value;
                        }
                        c["등급"] = c.TryGetValue("등급", out object grade) ? grade?.ToString() : "0";
                    }
                    else
                    {
                        int code = I(req, "nCustCode");
                        if (code == 0)
                        {
                            c = Store.NewCustomer();
                        }
                        else if (!Store.Customers.TryGetValue(code, out c))
                        {
                            return SaveAnswer(null);
                        }
                        foreach (var p in CustParams)
                        {
                            string v = req.Q(p.Key);
                            c[p.Value] = p.Key.StartsWith("n") ? (object)Store.D(v) : v;
                        }
                        // An empty use flag keeps the record's own (new records start in use).
                        if (req.Q("sUseGbn") != null)
                        {
                            c["사용여부"] = req.Q("sUseGbn");
                        }
                    }
                    int comp = (int)Store.D(c, "거래처번호");
                    if (comp != 0 && !Store.Companies.ContainsKey(comp))
                    {
                        Store.Companies[comp] = new Company { Code = comp, Name = Store.S(c, "고객명") };
                    }
                    return SaveAnswer(c);
                }
            });

            app.MapGet(Cust + "GetSubListByCustCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int code = I(req, "nCustCode");
                    if (!Store.Customers.TryGetValue(code, out var c))
                    {
                        return Rows(null);
                    }
                    return Rows(Store.Subs.Where(s => Store.D(s, "고객코드") == code).Select(s =>
                    {
                        var row = Store.CustomerView(c);
                        foreach (var kv in s)
                        {
                            row[kv.Key] = kv.Value;
                        }
                        return row;
                    }).ToList());
                }
            });

            app.MapPost(Cust + "SaveSubInfo", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int code = I(req, "nCustCode");
                    if (!Store.Customers.ContainsKey(code))
                    {
                        return Ok("고객 없음", "NotFound");
                    }
                    int num = I(req, "nTernNum");
                    var sub = Store.Subs.FirstOrDefault(s => Store.D(s, "순번") == num && Store.D(s, "고객코드") == code);
                    if (sub == null)
                    {
                        sub = new Dictionary<string, object> { ["순번"] = (double)Store.NewSubNumber(), ["고객코드"] = (double)code };
                        Store.Subs.Add(sub);
                    }
                    sub["고객명"] = req.Q("sCustName");
                    sub["전화번호"] = req.Q("sChargeTelNo");
                    sub["부서명"] = req.Q("sDeptName");
                    sub["담당직위"] = req.Q("sChargeName");
                    return Ok(Store.S(sub, "순번"));
                }
            });

            app.MapDelete(Cust + "DeleteSubByNum", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int removed = Store.Subs.RemoveAll(s => Store.D(s, "순번") == I(req, "nSubNum"));
                    return removed > 0 ? Ok("삭제") : Ok("종속 없음", "NotFound");
                }
            });

            app.MapGet(Comp + "GetCompInfoDetailByCompCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    if (!Store.Companies.TryGetValue(I(req, "sCompCode"), out Company comp))
                    {
                        return Rows(null);
                    }
                    var row = new Dictionary<string, object>
                    {
                        ["COMP_NO"] = comp.Code, ["MCODE"] = Store.MCODE, ["CCCODE"] = Store.CCCODE, ["COMP_NAME"] = comp.Name,
                        ["CREDIT"] = "Y", ["LIMIT_AMT"] = comp.Limit, ["LIMIT_DD"] = comp.LimitDay, ["TAX_COMP_NAME"] = comp.Name
                    };
                    foreach (string key in new[] { "DISCOUNT", "LON", "LAT", "MOTOBASIC_AMT", "TRUCKBASIC_AMT", "MOTODC_AMT", "TRUCKDC_AMT", "DIS_BASIC_AMT", "REMAIN_AMT" })
                    {
                        row[key] = 0;
                    }
                    return Rows(new[] { row });
                }
            });

            app.MapGet(Comp + "GetCompDeptListByCompCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int comp = I(req, "sCompCode");
                    var members = Store.Customers.Values.Where(c => comp != 0 && Store.D(c, "거래처번호") == comp).ToList();
                    var codes = members.Select(c => Store.D(c, "고객코드")).ToHashSet();
                    string[] depts = members.Select(c => Store.S(c, "부서명"))
                        .Concat(Store.Subs.Where(s => codes.Contains(Store.D(s, "고객코드"))).Select(s => Store.S(s, "부서명")))
                        .Where(d => !string.IsNullOrWhiteSpace(d)).Distinct().OrderBy(d => d).ToArray();
                    return Program.Json(new Dictionary<string, object>
                    {
                        ["httpStatus"] = 200, ["sStatus"] = members.Count > 0 ? "OK" : "NotFound", ["sMessage"] = "",
                        ["obj"] = members.Count > 0 ? depts : null
                    });
                }
            });

            app.MapGet(Comp + "GetStDtListByCustOrCompCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    var codes = Store.StartDest.TryGetValue(I(req, "nCustOrCompCode"), out var list) ? list : new List<int>();
                    return Rows(codes.Where(Store.Customers.ContainsKey).Select(code =>
                    {
                        var c = Store.Customers[code];
                        return new Dictionary<string, object>
                        {
                            ["고객명"] = Store.S(c, "고객명"), ["전화번호"] = Store.S(c, "전화번호"), ["전화번호2"] = Store.S(c, "전화번호2"),
                            ["부서명"] = Store.S(c, "부서명"), ["담당/직위"] = Store.S(c, "담당직위"), ["기준동"] = Store.S(c, "기준동명"),
                            ["상세위치"] = Store.S(c, "상세위치"), ["고객코드"] = code, ["회원사코드"] = Store.MCODE, ["콜센타코드"] = Store.CCCODE,
                            ["거래구분"] = Store.S(c, "거래구분"), ["사용구분"] = Store.S(c, "사용여부"), ["메모"] = Store.S(c, "메모"),
                            ["고객명SORT"] = Store.S(c, "고객명")
                        };
                    }).ToList());
                }
            });

            app.MapPost(Comp + "SaveStDtByCustOrCompCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int owner = I(req, "nCustOrCompCode"), code = I(req, "nStartDestCode");
                    if (!Store.Customers.ContainsKey(code))
                    {
                        return Ok("고객 없음", "NotFound");
                    }
                    if (!Store.StartDest.TryGetValue(owner, out var list))
                    {
                        Store.StartDest[owner] = list = new List<int>();
                    }
                    if (!list.Contains(code))
                    {
                        list.Add(code);
                    }
                    return Ok();
                }
            });

            app.MapDelete(Comp + "DeleteStDtByCustOrCompCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    bool removed = Store.StartDest.TryGetValue(I(req, "nCustOrCompCode"), out var list) && list.Remove(I(req, "nStartDestCode"));
                    return removed ? Ok() : Ok("등록 없음", "NotFound");
                }
            });

            app.MapPost(Rcpt + "InsertOrderTodayByPureTable", async (HttpRequest req) =>
            {
                var rows = JToken.Parse(await Program.Body(req)) as JArray ?? new JArray();
                lock (Store.Lock)
                {
                    if (rows.Count == 0)
                    {
                        return Ok("0", "Fail");
                    }
                    var o = new Order { Row = new Dictionary<string, object>(), Rcpt = DateTime.Now };
                    Orders.Apply(o, (JObject)rows[0]);
                    o.Row["오더번호"] = Store.NewSeq();
                    o.Row["사용자명"] = "앱접수";
                    o.Row["당일오더구분"] = 1.0;
                    o.Interval = Orders.IntervalOf(o.S("오더메모"));
                    Store.Orders[o.Seq] = o;
                    Console.WriteLine($"[order] {o.Seq:0} inserted ({o.S("상태")}) {o.S("출발지동명")} -> {o.S("도착지동명")}");
                    return Ok(o.Seq.ToString("0"));
                }
            });

            app.MapPost(Rcpt + "UpdateOrderTodayByPureTable", async (HttpRequest req) =>
            {
                var rows = JToken.Parse(await Program.Body(req)) as JArray ?? new JArray();
                lock (Store.Lock)
                {
                    var src = rows.Count > 0 ? (JObject)rows[0] : null;
                    if (src == null || !Store.Orders.TryGetValue(Store.D(src.Value<object>("오더번호")), out Order o))
                    {
                        return Ok("오더 없음", "NotFound");
                    }
                    // A whole-row replace: every column sent overwrites the stored one.
                    Orders.Apply(o, src);
                    Console.WriteLine($"[order] {o.Seq:0} updated ({o.S("상태")})");
                    return Ok(o.Seq.ToString("0"));
                }
            });

            app.MapGet(Rcpt + "GetOrderInfoBySeqNo", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    var found = Store.Orders.TryGetValue(req.N("dSeqNo"), out Order o) ? new[] { Orders.InfoRow(o) } : new Dictionary<string, object>[0];
                    return Program.Json(new Dictionary<string, object>
                    {
                        ["sStatus"] = "OK", ["nStatus"] = 200, ["nColCount"] = Orders.NumKeys.Length, ["nRowCount"] = found.Length, ["dtResult"] = found
                    });
                }
            });

            app.MapGet(Rcpt + "GetOrderToday_StatusSome", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    string today = DateTime.Now.ToString("yyyyMMdd");
                    return Rows(Store.Orders.Values.Where(o => o.S("오더일자") == today && o.S("상태") == req.Q("sStatus")).Select(o => new Dictionary<string, object>
                    {
                        ["SEQNO"] = o.Seq, ["MCODE"] = o.D("회원사코드"), ["CCCODE"] = o.S("콜센타코드"), ["STATUS"] = o.S("상태"),
                        ["CCODE"] = o.D("고객코드"), ["CNAME"] = o.S("고객명"), ["TELNO"] = o.S("전화번호"), ["DEST_TELNO"] = o.S("도착지전화번호"),
                        ["ORDER_TIME"] = o.Rcpt.ToString("yyyy-MM-ddTHH:mm:ss"), ["START_DONGNAME"] = o.S("출발지동명"),
                        ["DEST_DONGNAME"] = o.S("도착지동명"), ["CTOTAL"] = o.D("전체금액"), ["RIDER_UCODE"] = o.D("기사코드")
                    }).ToList(), "OK");
                }
            });

            app.MapGet(Rcpt + "GetCustOrderToday_ByCustCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    return Rows(Orders.Of(new[] { I(req, "nCustCode") }).Select(o => Orders.ListRow(o, "1")).ToList(), "OK");
                }
            });

            app.MapGet(Rcpt + "GetCompOrderToday_ByCustCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    return Rows(Orders.Of(Orders.CompanyMembers(I(req, "nCustCode"))).Select(o => Orders.ListRow(o, "1")).ToList(), "OK");
                }
            });

            app.MapGet(Rcpt + "GetCustOrderFromTo_ByCustCode", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    return Rows(Orders.Of(new[] { I(req, "nCustCode") }, req.Q("sFrom") ?? "", req.Q("sTo") ?? "").Select(o => Orders.ListRow(o, "4")).ToList(), "OK");
                }
            });

            app.MapGet("/Synetec/CalcMng/CustomerCalc/GetCustomerCalc", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    return Rows(Orders.Of(new[] { I(req, "nCustCode") }, req.Q("sFrom") ?? "", req.Q("sTo") ?? "")
                        .Where(o => o.S("상태") == "30").Select(o => Orders.CalcRow(o, false)).ToList(), "OK");
                }
            });

            app.MapGet("/Synetec/CalcMng/CompanyCalc/GetCompCalcDetail", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    int comp = I(req, "nCompCode");
                    var members = Store.Customers.Values.Where(c => comp != 0 && Store.D(c, "거래처번호") == comp).Select(c => (int)Store.D(c, "고객코드"));
                    return Rows(Settled(Orders.Of(members, req.Q("sFrom") ?? "", req.Q("sTo") ?? ""), req)
                        .Select(o => Orders.CalcRow(o, true)).ToList(), "OK");
                }
            });

            app.MapGet("/Synetec/CalcMng/CompanyCalc/GetCreditCompSummary", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    var comp = Store.Companies.Values.FirstOrDefault(c => c.Name == req.Q("sCompName"));
                    var members = Store.Customers.Values.Where(c => comp != null && Store.D(c, "거래처번호") == comp.Code).Select(c => (int)Store.D(c, "고객코드"));
                    var orders = Settled(Orders.Of(members, req.Q("sFrom") ?? "", req.Q("sTo") ?? ""), req)
                        .Where(o => o.S("요금구분") == "3" && o.S("긴급구분") != "M").ToList();
                    double fare = orders.Sum(o => o.D("기본요금") + o.D("추가요금") - o.D("할인금액"));
                    double total = orders.Sum(o => o.D("전체금액"));
                    // An aggregate: one row even when nothing was used.
                    return Rows(new[] { new Dictionary<string, object>
                    {
                        ["거래처코드"] = comp?.Code ?? 0, ["거래처명"] = comp?.Name ?? req.Q("sCompName"), ["건수"] = orders.Count, ["요금"] = fare,
                        ["탁송료"] = orders.Sum(o => o.D("탁송료")), ["할인액"] = orders.Sum(o => o.D("할인금액")), ["정산금액"] = total,
                        ["회원사코드"] = Store.MCODE, ["콜센타코드"] = Store.CCCODE, ["수수료"] = 0, ["부가세"] = Math.Round(total / 10)
                    } });
                }
            });

            app.MapGet("/Synetec/CustomerMng/CustMilageMng/GetCustMileageList", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    string from = req.Q("sFrom") ?? "", to = req.Q("sTo") ?? "";
                    return Rows(Store.MileageLedger.Where(m => Store.D(m, "고객코드") == I(req, "nCustCode")
                        && string.CompareOrdinal(Store.S(m, "일자"), from) >= 0 && string.CompareOrdinal(Store.S(m, "일자"), to) <= 0).ToList());
                }
            });

            app.MapGet("/Synetec/Etc/Coordinates/GetVirtualFeeDetail", (HttpRequest req) => Program.Json(Fares.Quote(req)));

            app.MapGet("/Synetec/Etc/Coordinates/GetRouteDistanceDouble", (HttpRequest req) =>
            {
                double m = Store.RoadDist(req.N("dStartLon") * 360000, req.N("dStartLat") * 360000, req.N("dDestLon") * 360000, req.N("dDestLat") * 360000);
                return Ok(m.ToString("0"));
            });

            app.MapPost("/Synetec/BasicInfo/DriverMng/SendPdaMessage", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    if (!Store.Riders.TryGetValue(I(req, "nRiderCode"), out Rider r))
                    {
                        return Ok("기사정보 없음", "NotFound");
                    }
                    r.Inbox.Add(req.Q("sMsg"));
                    Console.WriteLine($"[pda] rider {r.Code}: {req.Q("sMsg")}");
                    return Ok();
                }
            });

            app.MapGet("/Synetec/BasicInfo/DriverMng/GetRiderPosition", (HttpRequest req) =>
            {
                lock (Store.Lock)
                {
                    if (!Store.Riders.TryGetValue(I(req, "nRiderCode"), out Rider r))
                    {
                        return Rows(null);
                    }
                    return Rows(new[] { new Dictionary<string, object>
                    {
                        ["UCODE"] = r.Code, ["USER_ID"] = r.Code.ToString(), ["USER_NAME"] = r.Name, ["LON"] = r.Lon, ["LAT"] = r.Lat
                    } });
                }
            });
        }

        /// <summary>Finished orders, narrowed by department ("" and "전체" mean all) and pay kind when asked.</summary>
        static IEnumerable<Order> Settled(IEnumerable<Order> orders, HttpRequest req)
        {
            string dept = req.Q("sDeptName"), pay = req.Q("sPayGbn");
            return orders.Where(o => o.S("상태") == "30" && (dept == null || dept == "전체" || o.S("고객부서명") == dept)
                && (pay == null || o.S("요금구분") == pay));
        }

        static IResult SaveAnswer(Dictionary<string, object> c)
        {
            return Program.Json(new Dictionary<string, object>
            {
                ["sStatus"] = c != null ? "OK" : "NotFound", ["nStatus"] = c != null ? 200 : 404, ["out_ok"] = c != null ? "OK" : "NotFound",
                ["sCustCode"] = c != null ? Store.D(c, "고객코드").ToString("0") : null
            });
        }

        /// <summary>A GetMainNSubListByTelNum row (CustTelData names).</summary>
        static Dictionary<string, object> TelRow(Dictionary<string, object> c, string kind, Dictionary<string, object> sub)
        {
            return new Dictionary<string, object>
            {
                ["s소속"] = kind, ["n종속순번"] = sub == null ? 0 : (long)Store.D(sub, "순번"), ["s등록일자"] = Store.S(c, "등록일자"),
                ["n거래처코드"] = (long)Store.D(c, "거래처번호"), ["n고객코드"] = (long)Store.D(c, "고객코드"), ["n회원사코드"] = Store.MCODE,
                ["s콜센타코드"] = Store.CCCODE, ["s고객명"] = Store.S(c, "고객명"), ["s전화번호"] = Store.S(c, "전화번호"),
                ["S전화번호2"] = Store.S(c, "전화번호2"), ["s부서명"] = Store.S(sub ?? c, "부서명"), ["s담당직위"] = Store.S(sub ?? c, "담당직위"),
                ["s기준동명"] = Store.S(c, "기준동명"), ["s상세위치"] = Store.S(c, "상세위치"), ["nLON"] = (long)Store.D(c, "LON"),
                ["nLAT"] = (long)Store.D(c, "LAT"), ["n마일리지"] = (long)Store.D(c, "현마일리지"), ["s요금구분"] = Store.S(c, "거래구분"),
                ["s시도명"] = Store.S(c, "시도명"), ["s군구명"] = Store.S(c, "군구명"), ["s동명"] = Store.S(c, "동이름"), ["s리명"] = Store.S(c, "리명"),
                ["s사용여부"] = Store.S(c, "사용여부"), ["s기타1"] = Store.S(c, "기타1"), ["s메인적요"] = Store.S(c, "적요"),
                ["s종속적요"] = sub == null ? null : Store.S(sub, "고객명"), ["S메모"] = Store.S(c, "메모"), ["S고객아이디"] = Store.S(c, "고객아이디")
            };
        }
    }
}
