// Stand-ins for the smaller outside services: the cargo-fee service, the call-rider (voice call)
// service, the Insung mileage API, the OTP sign-in service and Slack webhooks.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace DraviTix.Server
{
    public static class MiscApi
    {
        static readonly Dictionary<string, string> otpCodes = new Dictionary<string, string>();
        static readonly Random random = new Random();

        /// <summary>Call-rider requests received, newest last.</summary>
        public static readonly List<JObject> CallRiderRequests = new List<JObject>();

        public static void Map(WebApplication app)
        {
            string token = (string)Program.Settings.SelectToken("defined.SYNETEC_HEADER.sToken");

            app.MapGet("/cargofee", (HttpRequest req) =>
            {
                return Program.Json(new Dictionary<string, object>
                {
                    ["sStatus"] = "OK", ["nStatus"] = 200, ["sMessage"] = "",
                    ["dtResult"] = Fares.Cargo(req.N("distance"), req.Q("vehicleWeight"), req.Q("vehicleType"))
                });
            });

            app.MapPost("/callrider", async (HttpRequest req) =>
            {
                if (req.Headers["Authorization"] != token)
                {
                    return Program.Json(new { status = "FAIL", message = "인증 실패", data = false, errorCode = 401 }, 401);
                }
                var body = JObject.Parse(await Program.Body(req));
                lock (CallRiderRequests)
                {
                    CallRiderRequests.Add(body);
                }
                Console.WriteLine($"[callrider] {body["contactFlowId"]} -> {body["riderName"]}({body["riderPhone"]}) {body["startDong"]} > {body["destDong"]}");
                return Program.Json(new { status = "OK", message = "요청되었습니다.", data = true, errorCode = 0, error = (object)null });
            });

            app.MapGet("/insung/api/mileage", (HttpRequest req) =>
            {
                if (req.Q("token") != (string)Program.Settings.SelectToken("defined.SYNETEC_TOKEN"))
                {
                    return Program.Json(new[] { new { code = "-1", msg = "token error", mileage = (string)null, mileage_type = (string)null } });
                }
                lock (Store.Lock)
                {
                    var c = Store.Customers.Values.FirstOrDefault(x => req.Q("user_id") != null && Store.S(x, "고객아이디") == req.Q("user_id"));
                    return c == null ? Program.Json(new object[0])
                        : Program.Json(new[] { new { code = "1", msg = "success", mileage = Store.D(c, "현마일리지").ToString("0"), mileage_type = Store.S(c, "마일리지구분") } });
                }
            });

            app.MapPost("/otpservice/otp/send", async (HttpRequest req) =>
            {
                string phone = (string)JObject.Parse(await Program.Body(req))["phone"];
                if (string.IsNullOrWhiteSpace(phone))
                {
                    return Program.Json(new { success = false });
                }
                string code;
                lock (otpCodes)
                {
                    code = random.Next(0, 1000000).ToString("000000");
                    otpCodes[phone] = code;
                }
                // The message the SMS would carry, for the person running the stand-in.
                Console.WriteLine($"[otp] {phone}: 인증번호 [{code}]");
                return Program.Json(new { success = true });
            });

            app.MapPost("/otpservice/otp/verify", async (HttpRequest req) =>
            {
                var body = JObject.Parse(await Program.Body(req));
                string phone = (string)body["phone"], code = (string)body["code"];
                lock (otpCodes)
                {
                    bool ok = phone != null && otpCodes.TryGetValue(phone, out string sent) && sent == code;
                    if (ok)
                    {
                        otpCodes.Remove(phone);
                    }
                    return Program.Json(new { success = ok });
                }
            });

            // Any path and any body get ok in this stub, while Slack refuses an unknown or revoked
            // webhook URL and a payload it cannot read.
            app.MapPost("/slack/{**path}", async (string path, HttpRequest req) =>
            {
                Console.WriteLine($"[slack] {path}: {await Program.Body(req)}");
                return Results.Text("ok");
            });
        }
    }
}
