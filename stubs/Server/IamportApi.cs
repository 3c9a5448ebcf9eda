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

        /// <summary>A charge of a registered card: paid only while approved, else failed.</summary>
        public static Dictionary<string, object> Pay(string uid, string merchantUid, double amount, string name, string email = "")
        {
            lock (tokens)
            {
                bool paid = approved && uid != null && cards.ContainsKey(uid);
                string impUid = $"imp_{nextPay++:000000000000}";
                // The receipt_url leads back to this stub's own /iamport/receipts page, built from
                // the configured server address, unlike Iamport, whose receipt_url opens the card
                // processor's receipt.
                var pay = new Dictionary<string, object>
                {
                    ["imp_uid"] = impUid, ["merchant_uid"] = merchantUid, ["pay_method"] = "card",
                    ["pg_provider"] = "nice", ["name"] = name, ["amount"] = amount, ["cancel_amount"] = 0,
                    ["currency"] = "KRW", ["buyer_email"] = email, ["customer_uid"] = uid,
                    ["card_name"] = paid ? cards[uid]["card_name"] : null, ["status"] = paid ? "paid" : "failed",
                    ["paid_at"] = paid ? Now : 0, ["failed_at"] = paid ? 0 : Now,
                    ["fail_reason"] = paid ? null : uid != null && cards.ContainsKey(uid) ? "결제가 승인되지 않았습니다." : "등록되지 않은 카드입니다.",
                    ["receipt_url"] = paid ? $"{Program.Settings.Value<string>("server")}/iamport/receipts/{impUid}" : null
                };
                payments[impUid] = pay;
                Console.WriteLine($"[iamport] {uid} {merchantUid} {amount} -> {pay["status"]}");
                return pay;
            }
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
                    double.TryParse(form["amount"], out double amount);
                    return Answer(Pay(form["customer_uid"], form["merchant_uid"].ToString(), amount, form["name"].ToString(), form["email"].ToString()));
                }
            });

            app.MapGet("/iamport/receipts/{impUid}", (string impUid) =>
            {
                lock (tokens)
                {
                    return payments.TryGetValue(impUid, out var p) && (string)p["status"] == "paid"
                        ? Results.Content($"<html><body><h3>카드 영수증</h3><p>{p["name"]}</p><p>{p["card_name"]} {p["amount"]:n0}원</p></body></html>", "text/html; charset=utf-8")
                        : Results.NotFound();
                }
            });

            // The payment made under a merchant_uid (the call centre charges a card order under its order number).
            app.MapGet("/iamport/payments/find/{merchantUid}/{status}", (string merchantUid, string status, HttpRequest req) =>
            {
                lock (tokens)
                {
                    if (!Authorized(req))
                    {
                        return Answer(null, -1, "Unauthorized", 401);
                    }
                    var pay = payments.Values.LastOrDefault(p => (string)p["merchant_uid"] == merchantUid && (string)p["status"] == status);
                    return pay != null ? Answer(pay) : Answer(null, 1, "존재하지 않는 결제정보입니다.", 404);
                }
            });

            // Any amount or reason sent in the form is ignored, so a cancel always refunds the
            // whole payment and the payment can only be found by its imp_uid, unlike Iamport,
            // which cancels just the given amount when one is sent and also accepts a
            // merchant_uid.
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
