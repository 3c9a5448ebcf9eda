using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Common_QuickStd;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Following an order live: status pushes, the rider contact, the detail sheet and the cancel.</summary>
    public class OrderTrackTests
    {
        /// <summary>
        /// Registers an order of the customer (역삼동 → 서초동, 오토, 선불, 12,000원) through the app's insert route
        /// with 001's save table, as OrderRegist sends it, and returns its number.
        /// </summary>
        internal static string InsertOrder(string custCode, string tel, string name, string reserveTime = "", string pay = "1", string memo = "token/@/INT10")
        {
            DataTable dt = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), name, tel, "", "", 0, name, tel, "", "",
                "서울특별시", "강남구", "역삼동", "1", 45733000, 13500000, "역삼동 1", 0, "받는분", "01099990000", "", "",
                "서울특별시", "서초구", "서초동", "2", 45720000, 13480000, "서초동 2", "Y", 12000, 0, 0, 0, 12000, 12000, 0,
                sNewStatus: reserveTime == "" ? MyCommon_Var.c_sRcpt : MyCommon_Var.c_sReserve, sOrdMemo: memo, sFeeGbn: pay,
                sReserveGbn: reserveTime == "" ? "1" : "3", sRsvFreeTime: reserveTime, nReserveFreeDtTime: reserveTime == "" ? 0 : 60);
            string answer = AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(dt));
            return JObject.Parse(answer).Value<string>("sMessage");
        }

        /// <summary>The call-centre stand-in moves the order (dispatch, pickup, finish, alloc …).</summary>
        internal static void CallCenter(string seq, string action)
        {
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/{action}");
        }

        /// <summary>The order's status on the server stand-in.</summary>
        static string Status(string seq)
        {
            return (string)JArray.Parse(AppRun.Call(HttpMethod.Get, "/callcenter/orders")).First(o => o.Value<double>("seq").ToString("0") == seq)["status"];
        }

        static void ExpectToast(AppRun run, string text)
        {
            for (int i = 0; i < 100 && !run.Device.ToastLog.ToArray().Contains(text); i++)
                Thread.Sleep(100);
            Assert.Contains(text, run.Device.ToastLog.ToArray());
        }

        [Fact]
        public void Member_FollowsOrderLive_ContactsRider_ReadsDetail_AndCancels()
        {
            const string tel = "01055551401";
            string code = AppRun.CreateCustomer(tel, "추적상사");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("오늘 주문하신 오더가 없습니다.");
            string seq = InsertOrder(code, tel, "추적상사");
            run.Device.OpenUri("dravitix://quick?order=" + seq);
            run.Expect("기사님을 찾고 있습니다.");
            run.Expect("10분마다 지연알림"); // shown once the page listens to the hub

            // Another order of the customer, leaving from elsewhere (not its group), gets a rider: the page keeps waiting.
            CallCenter(AppRun.InsertOrder(code, "추적상사", tel, 9000), "dispatch");
            string screen = run.Device.Run("wait 2");
            Assert.Contains("기사님을 찾고 있습니다.", screen);
            Assert.DoesNotContain("기사님 연락", screen);

            // A delay warning, then a rider within its ten seconds: the rider's state stays once the warning is over.
            CallCenter(seq, "delay");
            run.Expect("배차가 지연되고 있습니다. 요금을 조정하시면 배차확률이 높아집니다.");
            CallCenter(seq, "dispatch");
            run.Expect("비정상적인 위치에서 배차된 경우 체크바랍니다."); // the banner once the rider's order is read
            screen = run.Device.Run("wait 10");
            Assert.DoesNotContain("기사님을 찾고 있습니다.", screen);
            Assert.Contains("기사님 연락", screen);
            run.Device.Tap("기사님 연락");
            run.Device.Run("tap 6"); // the message circle (an icon without text) of PopupContactRider
            run.Device.Type("간략한 전달내용을 입력해주세요.", "문 앞에 두세요");
            run.Device.Tap("기사님에게 전송");
            ExpectToast(run, "기사님에게 메세지를 전송하였습니다.");
            Assert.Contains("문 앞에 두세요", AppRun.ServerLog.ToString());

            run.Device.Tap("상세보기");
            run.Expect("받는분, 010-9999-0000");
            run.Expect("오토, 편도, 선불");
            run.Expect("12,000원");
            run.Device.Tap("시간 기록");
            run.Expect("배차일시");
            run.Device.Back();
            run.Device.Back();

            CallCenter(seq, "pickup");
            run.Expect("픽업이 완료되었습니다!");
            CallCenter(seq, "finish");
            run.Expect("최종요금 12,000원");

            // A fresh order is cancelled through the hub; one the call centre has already given a rider is refused.
            string fresh = InsertOrder(code, tel, "추적상사");
            run.Device.OpenUri("dravitix://quick?order=" + fresh);
            run.Expect("기사님을 찾고 있습니다.");
            run.Device.Tap("오더취소");
            run.Device.Answer("예");
            run.Expect("주문하신 오더가 취소 되었습니다.");

            string taken = InsertOrder(code, tel, "추적상사");
            run.Device.OpenUri("dravitix://quick?order=" + taken);
            run.Expect("기사님을 찾고 있습니다.");
            CallCenter(taken, "alloc");
            run.Device.Tap("오더취소");
            run.Device.Answer("예");
            ExpectToast(run, "오더취소 요청이 실패하였습니다. 잠시후 다시 시도해주세요.");
            Assert.Equal(MyCommon_Var.c_sAlloc, Status(taken));
        }

        [Fact]
        public void Cancel_RunningOrderGoesThroughTheRiderToPending_ReservationIsCancelled()
        {
            const string tel = "01055551402";
            string code = AppRun.CreateCustomer(tel, "취소상사");
            string running = InsertOrder(code, tel, "취소상사");
            CallCenter(running, "dispatch");
            string reserved = InsertOrder(code, tel, "취소상사", DateTime.Now.AddHours(3).ToString("yyyy-MM-dd HH:mm"));
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("현재 픽업중"); // the dashboard's hub requests are answered (they share one reply slot)
            run.Device.OpenUri("dravitix://quick?order=" + running);
            run.Expect("기사님 연락");
            run.Device.Tap("오더취소");
            run.Device.Tap("취소하기");
            run.Expect("주문하신 오더가 보류중입니다.");
            Assert.Equal(MyCommon_Var.c_sWait, Status(running));
            Assert.Contains("[callrider]", AppRun.ServerLog.ToString());

            run.Device.OpenUri("dravitix://quick?order=" + reserved);
            run.Expect("예약시간 1시간전에 배차를 시작합니다.");
            run.Device.Tap("오더취소");
            run.Device.Answer("예");
            run.Expect("주문하신 오더가 취소 되었습니다.");
            Assert.Equal(MyCommon_Var.c_sCancel, Status(reserved));
        }

        [Fact]
        public void FinishedCardOrder_DetailSheetShowsTheSignature_AndOpensTheReceiptOfThePayment()
        {
            const string tel = "01055551403";
            string code = AppRun.CreateCustomer(tel, "영수증상사");
            var keys = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "settings.json"))).SelectToken("defined.IAMPORT_HEADER");
            using var http = new HttpClient();
            var tokenRequest = new HttpRequestMessage(HttpMethod.Get, AppRun.ServerUrl + "/iamport/token");
            tokenRequest.Headers.Add("imp_key", (string)keys["imp_key"]);
            tokenRequest.Headers.Add("imp_secret", (string)keys["imp_secret"]);
            string token = (string)JObject.Parse(http.Send(tokenRequest).Content.ReadAsStringAsync().Result).SelectToken("response.access_token");
            var cardRequest = new HttpRequestMessage(HttpMethod.Post, AppRun.ServerUrl + "/iamport/subscribe/customers/12345678-01")
            {
                Content = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("card_number", "1234-5678-1234-5678") })
            };
            cardRequest.Headers.Add("Authorization", token);
            string seq;
            AppRun.Call(HttpMethod.Post, "/iamport/_test/approve");
            try
            {
                http.Send(cardRequest);
                seq = InsertOrder(code, tel, "영수증상사", pay: "6", memo: "token/@/INT10/@/12345678-01");
                CallCenter(seq, "dispatch");
                CallCenter(seq, "finish");
            }
            finally
            {
                AppRun.Call(HttpMethod.Post, "/iamport/_test/decline");
            }
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Device.OpenUri("dravitix://quick?order=" + seq);
            run.Expect("최종요금 12,000원");
            run.Device.Tap("상세보기");
            run.Expect("오토, 편도, 카드");
            run.Device.Tap("서명확인"); // the signature image (a Uri image source) in a popup
            run.Expect("== 팝업 (PopupAlert)");
            run.Device.Back();
            run.Device.Tap("카드영수증");
            run.Expect("[웹] " + AppRun.ServerUrl + "/iamport/receipts/imp_");

            // The order history's detail page opens the same receipt.
            run.Device.Back();
            run.Device.Run("flyout");
            run.Device.Tap("주문 관리");
            run.Device.Tap("이용 내역");
            run.Device.Tap("조회");
            run.Device.Select("받는분");
            run.Device.Tap("카드영수증");
            run.Expect("[웹] " + AppRun.ServerUrl + "/iamport/receipts/imp_");
        }
    }
}
