using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Android.StandIn;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Common_QuickStd;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraviTix.Tests
{
    /// <summary>
    /// One run of the app as the program starts it: the server stand-in (one per test run, on a free
    /// loopback port) and MainActivity on the Android stand-in with a fresh device data folder.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        static Process server;
        static string settingsPath;
        static readonly HttpClient http = new HttpClient();

        public static string ServerUrl { get; private set; }

        public AndroidDevice Device { get; }

        /// <summary>
        /// Starts the app; a non-null <paramref name="telNumber"/> is stored as already verified, as
        /// SmsAuthPage leaves it. The notification permission is granted beforehand.
        /// </summary>
        public AppRun(string telNumber = null, string custCode = null)
        {
            // A new process: no page of an earlier run hears this run's messages.
            var clear = typeof(Xamarin.Forms.MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance);
            clear.Invoke(clear.IsStatic ? null : Xamarin.Forms.MessagingCenter.Instance, null);
            StartServer();
            string data = Path.Combine(Path.GetTempPath(), "dravitix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "permissions.txt"), "android.permission.POST_NOTIFICATIONS=granted\n");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            if (telNumber != null)
            {
                Xamarin.Essentials.Preferences.Set("tel_number", telNumber);
                // The verification run has already started the app once, and OnStart made the tables.
                using var db = new SQLite.SQLiteConnection(Path.Combine(data, "DraviTix.db"), true);
                db.CreateTable<DraviTix.Model.MyBookmark>();
                db.CreateTable<DraviTix.Model.MyHistory>();
            }
            if (custCode != null)
                Xamarin.Essentials.Preferences.Set("cust_code", custCode);
            Device = AndroidDevice.Start(typeof(DraviTix.Droid.MainActivity).Assembly, settingsPath, data);
            Device.WaitIdle();
        }

        /// <summary>True between 00:00 and 07:00 Seoul time, when the startup sequence closes the app.</summary>
        public static bool InMaintenanceWindow =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul")).Hour < 7;

        /// <summary>
        /// Starts the app for a verified phone (and member) that opens on the shell; between 00:00 and
        /// 07:00 Seoul time it checks that the startup closes the app instead, and gives null.
        /// </summary>
        public static AppRun StartShell(string telNumber, string custCode = null)
        {
            var run = new AppRun(telNumber, custCode);
            if (!InMaintenanceWindow)
                return run;
            run.Expect("서버점검 시간입니다.");
            run.Dispose();
            return null;
        }

        /// <summary>True outside 08:00-22:00 Seoul time, when an order for now is refused with "운영시간은 08:00~22:00 입니다.".</summary>
        public static bool OutOfServiceHours =>
            TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul")).Hour is < 8 or >= 22;

        /// <summary>Waits for <paramref name="text"/> on the screen and fails with the screen when it doesn't come.</summary>
        public string Expect(string text, double seconds = 20)
        {
            string screen = Device.WaitFor(text, seconds);
            Assert.True(screen != null, $"'{text}' not shown; screen:\n{Device.ReadScreen()}");
            return screen;
        }

        /// <summary>
        /// Creates a customer on the server stand-in as the app's registration does (SaveMainInfo with
        /// code 0) and returns its code; a run started with it as custCode is a logged-in member.
        /// </summary>
        public static string CreateCustomer(string telNumber, string name, string place = "역삼동", string extra = "")
        {
            StartServer();
            string save = "/Synetec/CustomerMng/CustomerMng/SaveMainInfo?sUseGbn=Y&sCustName=" + Uri.EscapeDataString(name) + $"&sTelNo={telNumber}&sBasicDong={Uri.EscapeDataString(place)}"
                + $"&sDong={Uri.EscapeDataString(place)}&sSiDo={Uri.EscapeDataString("서울특별시")}&sGunGu={Uri.EscapeDataString("강남구")}&sLocation={Uri.EscapeDataString(place + " 1")}"
                + "&nLON=45733080&nLAT=13500000&nCompCode=0&sDealType=1&sRegistGbn=7" + extra;
            string code = Newtonsoft.Json.Linq.JObject.Parse(Call(HttpMethod.Post, save + "&nCustCode=0")).Value<string>("sCustCode");
            Call(HttpMethod.Post, save + $"&nCustCode={code}&sCustID=m{code}");
            return code;
        }

        /// <summary>
        /// Registers an order on the server stand-in through the app's own insert route (a 001 save
        /// table, as RestService.InsertOrderToday sends it) and returns its number.
        /// </summary>
        public static string InsertOrder(string custCode, string name, string tel, int fee, string status = "10", string payGbn = "3", string rsvTime = "", string destDong = "대치동")
        {
            var table = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), name, tel, "", "", int.Parse(custCode), name, tel, "", "",
                "서울특별시", "강남구", "역삼동", "", 45732960, 13500000, "서울특별시 강남구 역삼동 1 / ", 0, destDong, "01099990000", "", "",
                "서울특별시", "강남구", destDong, "", 45742680, 13499820, $"서울특별시 강남구 {destDong} 2 / ", "Y", fee, 0, 0, 0, fee, fee, 0,
                "", "", "", status, "3", "● 조심히", "", "Y", "token/@/INT10", dStDtDist: 3.2, sFeeGbn: payGbn, sCarKind: "1", sCarType: null,
                sReserveGbn: rsvTime == "" ? "1" : "3", sRsvFreeTime: rsvTime, nReserveFreeDtTime: rsvTime == "" ? 0 : 60);
            string answer = Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(table));
            return JObject.Parse(answer).Value<string>("sMessage");
        }

        /// <summary>Sends a request to the server stand-in and returns the answer's text.</summary>
        public static string Call(HttpMethod method, string path, string json = null)
        {
            var request = new HttpRequestMessage(method, ServerUrl + path);
            request.Headers.Add("sToken", "local-synetec-token");
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = http.Send(request);
            string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
            Assert.True(response.IsSuccessStatusCode, $"{path}: {(int)response.StatusCode} {text}");
            return text;
        }

        static void StartServer()
        {
            if (server != null)
                return;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerUrl = $"http://127.0.0.1:{port}";

            string dir = AppContext.BaseDirectory;
            settingsPath = Path.Combine(dir, "settings.test.json");
            File.WriteAllText(settingsPath, File.ReadAllText(Path.Combine(dir, "settings.json")).Replace("http://127.0.0.1:5080", ServerUrl));
            string config = new DirectoryInfo(dir).Parent.Name;
            string dll = Path.GetFullPath(Path.Combine(dir, "../../../../../stubs/Server/bin", config, "net10.0/Server.dll"));
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\"") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["DRAVITIX_SETTINGS"] = settingsPath;
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { if (e.Data != null) ServerLog.AppendLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
            throw new InvalidOperationException("server stand-in did not start");
        }

        /// <summary>What the server stand-in printed (OTP codes, pushes, Slack messages).</summary>
        public static StringBuilder ServerLog { get; } = new StringBuilder();

        public void Dispose()
        {
            Device.Stop();
            // The process ends on a device: the next run gets new services (the hub login is the
            // phone number read when SignalRService is made).
            foreach (var field in typeof(DraviTix.App).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
                if (field.Name.EndsWith("Service"))
                    field.SetValue(null, null);
        }
    }
}
