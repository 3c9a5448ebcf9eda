using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Re-pricing a running order, the dispatch-delay interval and the split payment on OrderTrack.</summary>
    public class FeeChangeTests
    {
        /// <summary>The stored order as GetOrderInfoBySeqNo answers it.</summary>
        internal static JObject Order(string seq)
        {
            return (JObject)JObject.Parse(AppRun.Call(HttpMethod.Get, $"/Synetec/Order/RcptState/GetOrderInfoBySeqNo?dSeqNo={seq}&nOrderTgbn=1"))["dtResult"][0];
        }

        /// <summary>Hub requests are not HTTP, so the screen settles before they end: waits for the page's indicator to go.</summary>
        internal static void WaitHub(AppRun run)
        {
            for (int i = 0; i < 100 && run.Device.ReadScreen().Contains("[진행 중]"); i++)
                System.Threading.Thread.Sleep(100);
        }

        /// <summary>Waits for a toast (shown once on the screen, kept in the device's log).</summary>
        internal static void ExpectToast(AppRun run, string text)
        {
            bool Shown()
            {
                lock (run.Device.ToastLog)
                    return run.Device.ToastLog.Contains(text);
            }
            for (int i = 0; i < 200 && !Shown(); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(Shown(), $"toast '{text}' not shown; screen:\n{run.Device.ReadScreen()}");
        }

        [Fact]
        public void RaiseFee_SetDelayInterval_SplitPayment()
        {
            const string tel = "01055550151";
            string code = AppRun.CreateCustomer(tel, "분할상사", extra: "&sEtc1=" + Uri.EscapeDataString("분할"));
            string seq = AppRun.InsertOrder(code, "분할상사", tel, 20000);
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("(DashBoard)");
            run.Device.OpenUri($"dravitix://quick?order={seq}");
            run.Expect("10분마다 지연알림");

            // Raising the fee of the dispatching order goes to the server stand-in.
            run.Device.Tap("요금 변경");
            run.Device.Type("20,000", "25,000");
            run.Device.Tap("적용하기");
            WaitHub(run);
            Assert.Equal(25000, Order(seq).Value<double>("전체금액"));

            // The interval picked is what the server answers afterwards.
            run.Device.Tap("변경");
            run.Device.Select("5분");
            run.Expect("5분마다 지연알림");

            // The call centre's delay warning shows the run-delay card with the new fee and one fee
            // step above it; an adjusted fee is requested again from the card.
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/delay");
            run.Expect("25,000원으로 배차중");
            run.Expect("27,000원으로 재요청");
            run.Device.Tap("요금 조정");
            run.Device.Type("25,000", "30,000");
            run.Device.Tap("적용하기");
            run.Expect("30,000원으로 재요청");
            run.Device.Tap("재요청");
            WaitHub(run);
            Assert.Equal(30000, Order(seq).Value<double>("전체금액"));

            // Once a rider runs it, lowering the fee is refused.
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/dispatch");
            run.Expect("분할요청");
            run.Device.Tap("오더수정");
            run.Expect("(OrderEdit)");
            run.Device.Tap("25"); // the fee row's 변경
            run.Device.Type("30,000", "29,000");
            run.Device.Tap("적용하기");
            ExpectToast(run, "운행중인 오더의 요금은 하향조정이 불가합니다.");
            run.Device.Back();
            run.Expect("== (OrderEdit) ==");
            run.Device.Back();

            // A split leaves the credit part on the order and the cash part on a new one.
            run.Device.Tap("분할요청");
            run.Device.Type("슬라이더", "18000");
            run.Device.Tap("변경하기");
            run.Device.Answer("예");
            ExpectToast(run, "분할결제로 변경되었습니다.");
            string cash = JArray.Parse(AppRun.Call(HttpMethod.Get, "/callcenter/orders"))
                .Single(o => (string)o["tel"] == tel && (string)o["seq"] != seq)["seq"].ToString();
            Assert.Equal((18000.0, "3"), (Order(seq).Value<double>("전체금액"), Order(seq).Value<string>("요금구분")));
            Assert.Equal((12000.0, "2", "12"), (Order(cash).Value<double>("전체금액"), Order(cash).Value<string>("요금구분"), Order(cash).Value<string>("상태")));
        }

        [Fact]
        public void FeeForm_RefusesSameFee_CutGoesToDiscount()
        {
            const string tel = "01055550152";
            string code = AppRun.CreateCustomer(tel, "요금상사");
            string seq = AppRun.InsertOrder(code, "요금상사", tel, 20000);
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("(DashBoard)");
            run.Device.OpenUri($"dravitix://quick?order={seq}");
            run.Expect("10분마다 지연알림");
            run.Device.Tap("요금 변경");
            run.Device.Tap("적용하기");
            ExpectToast(run, "요금값이 변경되지 않았습니다.");

            run.Device.Tap("요금 변경");
            run.Device.Type("20,000", "18,000");
            run.Device.Tap("적용하기");
            WaitHub(run);
            var order = Order(seq);
            Assert.Equal(new[] { 20000.0, 0, 2000, 18000 }, new[] { "기본요금", "추가요금", "할인금액", "전체금액" }.Select(k => order.Value<double>(k)));
        }
    }
}
