// Stand-in for the Iamport billing API. A billing stand-in: cards can't be registered and
// payments are declined (unpaid), unless a test's own call switches it (POST /iamport/_test/approve,
// back with /iamport/_test/decline).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace DraviTix.Server
{
    public static class IamportApi
    {
        static bool approved;
        static int nextPay = 1;
        static readonly Dictionary<string, long> tokens = new Dictionary<string, long>();
        static readonly Dictionary<string, Dictionary<string, object>> cards = new Dictionary<string, Dictionary<string, object>>();
        static readonly Dictionary<string, Dictionary<string, object>> payments = new Dictionary<string, Dictionary<string, object>>();

        static IResult Answer(object response, int code = 0, string message = null, int status = 200)
        {
            return Program.Json(new Dictionary<string, object> { ["code"] = code, ["message"] = message, ["response"] = response }, status);
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        static bool Authorized(HttpRequest req)
        {
            return tokens.TryGetValue(req.Headers["Authorization"].ToString(), out long expires) && expires > Now;
        }

        public static void Map(WebApplication app)
        {
            var keys = Program.Settings.SelectToken("defined.IAMPORT_HEADER");

            app.MapPost("/iamport/_test/approve", () => { approved = true; return Answer(true); });
            app.MapPost("/iamport/_test/decline", () => { approved = false; return Answer(false); });

            app.MapGet("/iamport/token", (HttpRequest req) =>
            {
                lock (tokens)
                {
                    if (keys.Children<Newtonsoft.Json.Linq.JProperty>().Any(p => req.Headers[p.Name] != (string)p.Value))
                    {
                        return Answer(null, -1, "imp_key, imp_secret 인증에 실패하였습니다.");
                    }
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = Now + 1800;
                    return Answer(new Dictionary<string, object> { ["access_token"] = token, ["now"] = Now, ["expired_at"] = tokens[token] });
                }
            });

            app.MapGet("/iamport/subscribe/customers", (HttpRequest req) =>
            {
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    var found = req.Query["customer_uid[]"].Where(uid => uid != null && cards.ContainsKey(uid)).Select(uid => cards[uid]).ToList();
                    return found.Count > 0 ? Answer(found) : Answer(null, 1, "요청하신 customer_uid로 등록된 정보를 찾을 수 없습니다.", 404);
                }
            });

            app.MapPost("/iamport/subscribe/customers/{uid}", async (string uid, HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    if (!approved)
                    {
                        return Answer(null, -1, "카드정보 인증 및 빌링키 발급에 실패하였습니다. (결제 미승인)");
                    }
                    string number = form["card_number"].ToString().Replace("-", "");
                    // Kept masked as the app compares it (duplicate check, recovery by the last 4 digits): 8 digits, ****, 4 digits.
                    var card = new Dictionary<string, object>
                    {
                        ["customer_uid"] = uid, ["card_name"] = "테스트카드",
                        ["card_number"] = number.Length == 16 ? number.Substring(0, 8) + "****" + number.Substring(12) : number,
                        ["customer_name"] = form["customer_name"].FirstOrDefault(), ["customer_postcode"] = form["customer_postcode"].FirstOrDefault()
                    };
                    cards[uid] = card;
                    return Answer(card);
                }
            });

            app.MapDelete("/iamport/subscribe/customers/{uid}", (string uid, HttpRequest req) =>
            {
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    if (!cards.Remove(uid, out var card))
                    {
                        return Answer(null, 1, "등록된 카드정보가 없습니다.");
                    }
                    return Answer(card);
                }
            });

            app.MapPost("/iamport/subscribe/payments/again", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    string uid = form["customer_uid"];
                    bool paid = approved && cards.ContainsKey(uid);
                    double.TryParse(form["amount"], out double amount);
                    var pay = new Dictionary<string, object>
                    {
                        ["imp_uid"] = $"imp_{nextPay++:000000000000}", ["merchant_uid"] = form["merchant_uid"].ToString(), ["pay_method"] = "card",
                        ["pg_provider"] = "nice", ["name"] = form["name"].ToString(), ["amount"] = amount, ["cancel_amount"] = 0,
                        ["currency"] = "KRW", ["buyer_email"] = form["email"].ToString(), ["customer_uid"] = uid,
                        ["card_name"] = paid ? cards[uid]["card_name"] : null, ["status"] = paid ? "paid" : "failed",
                        ["paid_at"] = paid ? Now : 0, ["failed_at"] = paid ? 0 : Now,
                        ["fail_reason"] = paid ? null : cards.ContainsKey(uid) ? "결제가 승인되지 않았습니다." : "등록되지 않은 카드입니다."
                    };
                    payments[(string)pay["imp_uid"]] = pay;
                    Console.WriteLine($"[iamport] {uid} {amount} -> {pay["status"]}");
                    return Answer(pay);
                }
            });

            app.MapPost("/iamport/payments/cancel", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    if (!payments.TryGetValue(form["imp_uid"].ToString(), out var pay) || (string)pay["status"] != "paid")
                    {
                        return Answer(null, 1, "취소할 결제건이 존재하지 않습니다.");
                    }
                    pay["status"] = "cancelled";
                    pay["cancel_amount"] = pay["amount"];
                    pay["cancelled_at"] = Now;
                    return Answer(pay);
                }
            });
        }
    }
}
