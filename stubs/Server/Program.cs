// Stand-in for every server the app talks to: the company REST API (/Synetec), the SignalR hub with
// the call centre behind it, Kakao local, Iamport billing, the cargo-fee, call-rider, mileage, OTP
// and Slack services. Data lives in memory for the life of the process.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DraviTix.Server
{
    /// <summary>
    /// Starts the stand-in: reads the shared settings file, listens on its "server" address (a
    /// command-line --urls wins) and maps every area's endpoints.
    /// </summary>
    public static class Program
    {
        /// <summary>The shared settings file (stubs/settings.json).</summary>
        public static JObject Settings;

        public static void Main(string[] args)
        {
            string path = Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            }
            Settings = JObject.Parse(File.ReadAllText(path));

            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls((string)Settings["server"] ?? "http://127.0.0.1:5080");
            }
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.Services.AddSignalR();

            var app = builder.Build();
            string token = (string)Settings.SelectToken("defined.SYNETEC_HEADER.sToken");
            app.Use(async (ctx, next) =>
            {
                // The company API answers only requests carrying the app's sToken.
                if (ctx.Request.Path.StartsWithSegments("/Synetec") && ctx.Request.Headers["sToken"] != token)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                // A network's latency: on loopback an answer could otherwise be read before the app's
                // await, running its continuation inline, which no device sees.
                await Task.Delay(10);
                await next();
            });

            Store.Hub = app.Services.GetRequiredService<Microsoft.AspNetCore.SignalR.IHubContext<CcHub>>();
            app.MapHub<CcHub>("/hub");
            SynetecApi.Map(app);
            CallCenter.Map(app);
            KakaoApi.Map(app);
            IamportApi.Map(app);
            MiscApi.Map(app);
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"DraviTix server stand-in listening on {string.Join(", ", app.Urls)}"));
            app.Run();
        }

        /// <summary>Serializes with Newtonsoft, the way the app's models read it.</summary>
        public static IResult Json(object obj, int status = 200)
        {
            return Results.Text(JsonConvert.SerializeObject(obj), "application/json; charset=utf-8", null, status);
        }

        /// <summary>The request body as text.</summary>
        public static async Task<string> Body(HttpRequest req)
        {
            using (var reader = new StreamReader(req.Body))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>A query value, null when absent or empty.</summary>
        public static string Q(this HttpRequest req, string key)
        {
            string value = req.Query[key].FirstOrDefault();
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>A numeric query value, 0 when absent or not a number.</summary>
        public static double N(this HttpRequest req, string key)
        {
            double.TryParse(req.Q(key), out double value);
            return value;
        }
    }
}
