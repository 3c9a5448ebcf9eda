/*
 * Seeds a customer with finished orders and a mileage balance through AppRun's HTTP calls, or
 * writes a payout record straight into the Firestore "mileage" collection. It then starts the
 * shell and checks the balance, the order and balance history, and the payout flow, reading the
 * stored payout document back. FinishedOrder builds an order table with MySynetec and posts it. It
 * then dispatches and finishes the order by the number the insert returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using Common_QuickStd;
using DraviTix.Model.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.CloudFirestore;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Mileage: the balance and its history, and a payout request stored in Firestore.</summary>
    public class MileageTests
    {
        /// <summary>A finished order of the customer (sFast "M": paid with mileage), as the call centre finishes it.</summary>
        static void FinishedOrder(string custCode, string tel, int fee, string sFast, string destDong)
        {
            DataTable dt = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), "적립상사", tel, "", "", 0, "적립상사", tel, "", "",
                "서울특별시", "강남구", "역삼동", "", 45733000, 13500000, "역삼동 1", 0, "도착상회", "0212345678", "", "",
                "서울특별시", "서초구", destDong, "", 45720000, 13490000, destDong + " 2", "N", fee, 0, 0, 0, fee, fee, sFast: sFast);
            // The insert response's sMessage holds the new order number, and the dispatch and
            // finish calls below use it in that order.
            string seq = JObject.Parse(AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(dt))).Value<string>("sMessage");
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/dispatch");
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/finish");
        }

        [Fact]
        public void Member_SeesMileage_AndRequestsOnePayoutADay()
        {
            string code = AppRun.CreateCustomer("01055551801", "적립상사");
            FinishedOrder(code, "01055551801", 20000, "1", "서초동");
            FinishedOrder(code, "01055551801", 10000, "M", "반포동");
            // The balance is set after both orders are finished, so the screens show 52,000
            // whatever the orders added.
            AppRun.Call(HttpMethod.Post, $"/callcenter/customer/{code}", "{\"현마일리지\":52000}");
            using var run = AppRun.StartShell("01055551801", code);
            if (run == null)
                return;
            run.Device.Run("flyout");
            run.Expect("52,000원");
            run.Device.Tap("52,000원");
            // Closing the flyout returns the page that the balance tap pushed beneath it.
            string screen = run.Device.Run("flyout");
            Assert.Contains("(MileagePage)", screen);
            Assert.Contains("52,000원", screen);
            // The ordinary order is listed by its places. The one finished with sFast "M" carries
            // the mileage-payment label.
            Assert.Contains("역삼동  >  서초동", screen);
            Assert.Contains("마일리지 결제 역삼동 > 반포동", screen);
            screen = run.Device.Tap("적립금 입출내역");
            // Running balance from the newest entry back (entries of the same second may come in any order).
            Assert.Matches(@"\[항목\] [^\n]+ / [+-][\d,]+ / 52,000원\n", screen);
            // The 10,000 order paid with mileage appears as a debit of that amount, and a 2,000
            // credit appears beside it.
            Assert.Contains("-10,000 / ", screen);
            Assert.Contains("+2,000 / ", screen);

            run.Device.Tap("내 적립금");
            Assert.Contains("(SlideMileageBackView)", run.Device.Tap("출금요청"));
            run.Device.Type("계좌번호", "12345678901");
            run.Device.Type("예금주", "김적립");
            run.Device.Tap("출금요청");
            Assert.Contains("은행을 선택해주세요.", run.Device.ToastLog);
            // The bank at index 1 of the picker is the one asserted as bankName below.
            run.Device.Pick("은행선택", 1);
            run.Device.Tap("출금요청");
            Assert.Contains("출금요청 하였습니다. 입력하신 계좌로 입금될 예정입니다.", run.Device.ToastLog);
            // Single() fails the test unless exactly one payout document exists for this customer.
            var stored = CrossCloudFirestore.Current.Instance.Collection("mileage").WhereEqualsTo("custCode", code).GetAsync().Result.Documents.Single();
            Assert.Equal("신한은행", stored["bankName"]);
            Assert.Equal("12345678901", stored["accountNumber"]);
            // A balance of 52,000 yields a stored request of 50,000.
            Assert.Equal(50000, stored["mileageAmount"]);

            // A second request on the same day keeps the page on MileagePage and only shows the
            // waiting toast.
            Assert.Contains("(MileagePage)", run.Device.Tap("출금요청"));
            Assert.Contains("이미 출금요청 하였습니다. 입금 대기중입니다.", run.Device.ToastLog);
        }

        [Fact]
        public void PayoutTransferredToday_IsReadBackFromFirestore_AndRefusesAnother()
        {
            string code = AppRun.CreateCustomer("01055551802", "이체상사");
            // Sets a 40,000 balance, then writes today's payout document. Its id is the test
            // process's local yyyyMMdd date followed by the customer code, and it holds a transfer
            // time nine hours back.
            AppRun.Call(HttpMethod.Post, $"/callcenter/customer/{code}", "{\"현마일리지\":40000}");
            // The back office stamps the transfer in UTC (the device is on Seoul time).
            CrossCloudFirestore.Current.Instance.Collection("mileage").Document(DateTime.Today.ToString("yyyyMMdd") + code).SetAsync(new MileageRequestData
            {
                CustCode = code, MileageAmount = 30000, RequestDate = DateTime.Now.AddHours(-1), TransferDate = DateTime.Now.AddHours(-9)
            }).Wait();
            using var run = AppRun.StartShell("01055551802", code);
            if (run == null)
                return;
            run.Device.Run("flyout");
            run.Expect("40,000원");
            run.Device.Tap("40,000원");
            run.Device.Run("flyout");
            // Waits two seconds so the page has read the Firestore record before the payout button
            // is tapped.
            run.Device.Run("wait 2");
            Assert.Contains("(MileagePage)", run.Device.Tap("출금요청"));
            Assert.Contains("입금이 완료되었으며 출금요청은 하루에 한번만 가능합니다.", run.Device.ToastLog);
        }
    }
}
