using System;
using System.Net.Http;
using Common_QuickStd;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Issue 15: re-pricing a running order, the dispatch-delay interval and the split payment on OrderTrack.</summary>
    public class FeeChangeTests
    {
        /// <summary>
        /// Registers an order on the server stand-in through the app's own insert route (a 001 save
        /// table, as RestService.InsertOrderToday sends it) and returns its number.
        /// </summary>
        internal static string InsertOrder(string custCode, string name, string tel, int fee, string status = "10", string payGbn = "3", string rsvTime = "")
        {
            var table = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), name, tel, "", "", int.Parse(custCode), name, tel, "", "",
                "서울특별시", "강남구", "역삼동", "", 45732960, 13500000, "서울특별시 강남구 역삼동 1 / ", 0, "대치동", "01099990000", "", "",
                "서울특별시", "강남구", "대치동", "", 45742680, 13499820, "서울특별시 강남구 대치동 2 / ", "Y", fee, 0, 0, 0, fee, fee, 0,
                "", "", "", status, "3", "● 조심히", "", "Y", "token/@/INT10", dStDtDist: 3.2, sFeeGbn: payGbn, sCarKind: "1", sCarType: null,
                sReserveGbn: rsvTime == "" ? "1" : "3", sRsvFreeTime: rsvTime, nReserveFreeDtTime: rsvTime == "" ? 0 : 60);
            string answer = AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(table));
            return JObject.Parse(answer).Value<string>("sMessage");
        }

        /// <summary>The stored order as GetOrderInfoBySeqNo answers it.</summary>
        internal static JObject Order(string seq)
        {
            return (JObject)JObject.Parse(AppRun.Call(HttpMethod.Get, $"/Synetec/Order/RcptState/GetOrderInfoBySeqNo?dSeqNo={seq}&nOrderTgbn=1"))["dtResult"][0];
        }

        [Fact]
        public void RaiseFee_SetInterval_SplitPayment()
        {
            string code = AppRun.CreateCustomer("01055550151", "분할상사", extra: "&sEtc1=" + Uri.EscapeDataString("분할"));
            string seq = InsertOrder(code, "분할상사", "01055550151", 20000);
            using var run = new AppRun("01055550151", code);
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            run.Expect("(DashBoard)");
            run.Device.OpenUri($"dravitix://quick?order={seq}");
            run.Expect("기사님을 찾고 있습니다.");
            Console.WriteLine(run.Device.ReadScreen());
            run.Device.Tap("요금 변경");
            run.Device.Type("20,000", "25,000");
            run.Device.Tap("적용하기");
            Console.WriteLine(Order(seq).Value<double>("전체금액"));
            run.Device.Tap("변경");
            Console.WriteLine(run.Device.Select("5분"));
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/delay");
            Console.WriteLine(run.Device.Run("wait 1"));
            Console.WriteLine(run.Device.Tap("재요청"));
            Console.WriteLine(Order(seq).Value<double>("전체금액"));
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/dispatch");
            Console.WriteLine(run.Device.Run("wait 1"));
            Console.WriteLine(run.Device.Tap("분할요청"));
            Console.WriteLine(run.Device.Type("슬라이더", "15000"));
            Console.WriteLine(run.Device.Tap("변경하기"));
            Console.WriteLine(run.Device.Answer("예"));
            Console.WriteLine(AppRun.Call(HttpMethod.Get, "/callcenter/orders"));
        }
    }
}
