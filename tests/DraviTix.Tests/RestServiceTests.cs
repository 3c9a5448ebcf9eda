/*
 * Runs RestService against AnswerServer, a local HttpListener that answers with whatever status,
 * reason, body and delay were set last. This lets each success and failure branch of Request and
 * the company callers be reached in turn. AnswerServer also counts requests and keeps the last
 * path and headers, so tests can check what was sent, or that nothing was sent. CompanyService
 * points a RestService at that server by replacing its private urlConfig through reflection.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DraviTix.Configuration;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Xamarin.Essentials;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>
    /// RestService.Request's envelope and error paths, the company callers' status rules and the
    /// hosts rewrite of the settings. The app runs first so that the settings are the test copy.
    /// </summary>
    public class RestServiceTests
    {
        [Fact]
        public async Task Request_GivesDefaultAndTheReason_OnEveryFailure()
        {
            using var run = new AppRun();
            using var server = new AnswerServer();
            var rest = new RestService();

            server.Body = "{\"sStatus\":\"OK\",\"sMessage\":\"12345\"}";
            Assert.Equal("12345", (await rest.Request<BaseData>(HttpMethod.Get, server.Url + "/a")).SMessage);
            // A plain Request sends no sToken header, unlike the company callers checked below.
            Assert.Null(server.Headers["sToken"]);

            server.Status = 503;
            server.Reason = "Busy";
            Assert.Null(await rest.Request<BaseData>(HttpMethod.Get, server.Url + "/a"));
            // A failed status gives null and the reason phrase followed by the code in brackets,
            // for example Busy and 503 give Busy(503).
            Assert.Equal("Busy(503)", rest.sErrorMsg);

            server.Status = 200;
            server.Body = "<html>";
            // A 200 answer whose body is not JSON also gives null, with the parse message.
            Assert.Null(await rest.Request<BaseData>(HttpMethod.Get, server.Url + "/a"));
            Assert.Equal("잘못된 파싱 결과 입니다.", rest.sErrorMsg);

            server.Body = "{}";
            int count = server.Count;
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                // The message is cleared first, so the assertion proves this call set it rather
                // than the earlier parse failure.
                rest.sErrorMsg = null;
                Assert.Null(await rest.Request<BaseData>(HttpMethod.Get, server.Url + "/a"));
                Assert.Equal("인터넷 연결을 확인 바랍니다.", rest.sErrorMsg);
                // With no network, Request fails before sending, so the server's request count is
                // unchanged.
                Assert.Equal(count, server.Count);
            }
            finally
            {
                // Restored in finally so a failed assertion can't leave the network off for the
                // steps and tests after it.
                Connectivity.NetworkAccess = NetworkAccess.Internet;
            }

            // Nothing listens on the port FreePort just released, so the connection is refused,
            // which gives the same message as no network.
            Assert.Null(await rest.Request<BaseData>(HttpMethod.Get, $"http://127.0.0.1:{FreePort()}/a"));
            Assert.Equal("인터넷 연결을 확인 바랍니다.", rest.sErrorMsg);

            server.DelayMs = 3000;
            // The server's 3,000 ms delay outlasts the timeout of 1 passed to Request, so the
            // timeout message is set.
            Assert.Null(await rest.Request<BaseData>(HttpMethod.Get, server.Url + "/a", timeout: 1));
            Assert.Equal("요청시간이 지연되어 에러가 발생했습니다.", rest.sErrorMsg);
        }

        [Fact]
        public async Task Hosts_RewriteTheLiteral_AndTheHeaderFollowsTheLiteral()
        {
            using var run = new AppRun();
            // A listed literal host is rewritten onto the test server with its path kept; an
            // unlisted host passes through unchanged.
            Assert.Equal(AppRun.ServerUrl + "/iamport/users/getToken", SettingsFile.MapHost("https://api.iamport.kr/users/getToken"));
            Assert.Equal("https://other.example/x", SettingsFile.MapHost("https://other.example/x"));
            // The rewritten Kakao address starts with the company server's; the stand-in answers
            // only with the Kakao key, which is picked from the literal.
            var found = await new RestService().GetSearchAddress("역삼동");
            Assert.Contains(found, a => a.AddressJibun.Contains("역삼동"));
        }

        [Fact]
        public async Task CompanyCallers_ReadTheEnvelopeStatus()
        {
            using var run = new AppRun();
            using var server = new AnswerServer();
            var rest = CompanyService(server.Url);

            server.Body = "{\"sStatus\":\"OK\",\"dtResult\":[{\"고객명\":\"가나상사\"}]}";
            Assert.Equal("가나상사", (await rest.GetMainInfo("77")).고객명);
            Assert.Equal(EResultCode.OK, rest.eResultCode);
            Assert.EndsWith("/GetMainInfoByCustCode?nCustCode=77", server.Path);
            // Company callers send the sToken from Defined.SYNETEC_HEADER and put the customer
            // code in the query.
            Assert.Equal(Defined.SYNETEC_HEADER["sToken"], server.Headers["sToken"]);

            (string body, int status, EResultCode code, string message)[] cases =
            {
                ("{\"sStatus\":\"NotFound\"}", 200, EResultCode.NODATA, "고객 데이터 없음"),
                ("{\"sStatus\":\"Error\"}", 200, EResultCode.API_ERROR, "API 에러"),
                ("{}", 500, EResultCode.NETWORK_ERROR, "서버와의 통신중 에러 발생!"),
            };
            // Body and status are set together for each case. A NotFound or Error envelope at 200
            // still gives null, and a 500 gives the network error whatever the body.
            foreach (var c in cases)
            {
                server.Body = c.body;
                server.Status = c.status;
                Assert.Null(await rest.GetMainInfo("77"));
                Assert.Equal((c.code, c.message), (rest.eResultCode, rest.sErrorMsg));
            }

            // Active entries only, none whose ID starts with "c", in code order.
            server.Status = 200;
            // Entry 2 is inactive and entry 4's ID starts with c, so only 3 and 1 remain, returned
            // as 1, 3.
            server.Body = "{\"sStatus\":\"OK\",\"listClass\":[{\"n고객코드\":3,\"s사용여부\":\"Y\"},{\"n고객코드\":1,\"s사용여부\":\"Y\",\"S고객아이디\":\"m1\"},"
                + "{\"n고객코드\":2,\"s사용여부\":\"N\"},{\"n고객코드\":4,\"s사용여부\":\"Y\",\"S고객아이디\":\"c0001\"}]}";
            Assert.Equal(new[] { 1, 3 }, (await rest.GetMainNSubListByTelNum("01055550901")).Select(x => x.N고객코드));
            server.Body = "{\"sStatus\":\"NotFound\"}";
            // For this caller NotFound gives an empty list, not null. Any other status gives null,
            // with the status text as the message.
            Assert.Empty(await rest.GetMainNSubListByTelNum("01055550901"));
            server.Body = "{\"sStatus\":\"Denied\"}";
            Assert.Null(await rest.GetMainNSubListByTelNum("01055550901"));
            Assert.Equal("Denied", rest.sErrorMsg);
        }

        /// <summary>A RestService whose company server (JalmenexNetwork) is <paramref name="url"/>.</summary>
        static RestService CompanyService(string url)
        {
            var config = new UrlConfig();
            // The new config is then placed in the private urlConfig field, so only this
            // RestService instance uses the given server.
            typeof(UrlConfig).GetProperty(nameof(UrlConfig.JalmenexNetwork)).SetValue(config, url);
            var rest = new RestService();
            typeof(RestService).GetField("urlConfig", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rest, config);
            return rest;
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // port can be reused by the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// An HTTP server on a free loopback port that answers every request with the status, reason
        /// and body set last, after DelayMs; it keeps the last request's path and headers.
        /// </summary>
        sealed class AnswerServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Fixed when the server is created; the listener prefix below is this Url with a
            /// trailing slash.
            /// </summary>
            public string Url { get; } = $"http://127.0.0.1:{FreePort()}";
            /// <summary>
            /// Status, Reason, Body and DelayMs are read when a request arrives, so a change
            /// applies from the next request on.
            /// </summary>
            public int Status = 200, DelayMs, Count;
            public string Reason, Body = "{}", Path;
            public NameValueCollection Headers;

            public AnswerServer()
            {
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // Serve is started without being awaited and loops until the listener is closed.
                _ = Serve();
            }

            async Task Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        // Closing the listener makes GetContextAsync throw, which ends the loop
                        // here.
                        return;
                    }
                    Count++;
                    Path = context.Request.RawUrl;
                    Headers = context.Request.Headers;
                    // The current settings are passed by value and the answer is not awaited. A
                    // delayed answer keeps the settings of its own request and doesn't hold up the
                    // next one.
                    _ = Answer(context.Response, Status, Reason, Body, DelayMs);
                }
            }

            static async Task Answer(HttpListenerResponse response, int status, string reason, string body, int delay)
            {
                // The delay comes before anything is written, so the client's timeout can pass
                // while no status is sent.
                await Task.Delay(delay);
                try
                {
                    response.StatusCode = status;
                    if (reason != null)
                        response.StatusDescription = reason;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    await response.OutputStream.WriteAsync(bytes);
                    // Any write error, for example after the client has given up, is swallowed so
                    // the server keeps running.
                    response.Close();
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Closing the listener ends Serve through the exception in GetContextAsync.
            /// </summary>
            public void Dispose() => listener.Close();
        }
    }
}
