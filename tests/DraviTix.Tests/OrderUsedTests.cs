using System;
using System.Data;
using System.IO;
using System.Net.Http;
using Common_QuickStd;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>The order history (주문 관리): today's orders and their filters, the period history, its detail page and the Excel export.</summary>
    public class OrderUsedTests
    {
        /// <summary>Registers an order of the customer on the server stand-in as the app's order registration does.</summary>
        static string InsertOrder(string custCode, string tel, string status, int fee, string destName, string destDong, string dept = "", int rider = 0)
        {
            DataTable dt = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), "이력상사", tel, dept, "", 0, "이력상사", tel, "", "",
                "서울특별시", "강남구", "역삼동", "", 45733000, 13500000, "역삼동 1", 0, destName, "0212345678", "", "",
                "서울특별시", "서초구", destDong, "", 45720000, 13490000, destDong + " 2", "N", fee, 0, 0, 0, fee, sNewStatus: status, nRiderCode: rider);
            return JObject.Parse(AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(dt))).Value<string>("sMessage");
        }

        [Fact]
        public void Member_SeesTodayOrders_History_Detail_AndExcel()
        {
            string code = AppRun.CreateCustomer("01055551701", "이력상사");
            string done = InsertOrder(code, "01055551701", "20", 15000, "서초상회", "서초동");
            string cancelled = InsertOrder(code, "01055551701", "20", 12000, "반포상회", "반포동");
            // A reservation the call centre has already given to a rider.
            InsertOrder(code, "01055551701", "90", 18000, "양재상회", "양재동", rider: 1001);
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{done}/dispatch?riderName={Uri.EscapeDataString("김민수")}");
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{done}/finish");
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{cancelled}/cancel");
            using var run = AppRun.StartShell("01055551701", code);
            if (run == null)
                return;
            run.Device.Run("flyout");
            string screen = run.Device.Tap("주문 관리");
            Assert.Contains("서초동 2", screen);
            Assert.Contains("양재동 2", screen);
            Assert.DoesNotContain("반포동", screen);
            // The state filters are the unlabelled check boxes before 배차/운행/완료/예약 (lines 5, 7, 9, 11).
            screen = run.Device.Run("tap 9");
            Assert.Contains("서초동 2", screen);
            Assert.DoesNotContain("양재동 2", screen);
            screen = run.Device.Run("tap 11");
            Assert.Contains("양재동 2", screen);
            Assert.DoesNotContain("서초동 2", screen);
            screen = run.Device.Run("tap 5");
            Assert.DoesNotContain("[항목]", screen);
            run.Device.Run("tap 5");
            Assert.Contains("(OrderTrack)", run.Device.Tap("서초동 2"));
            run.Device.Back();
            Assert.Contains("예약배차가 완료되어 오더수정 및 취소가 불가능합니다.", run.Device.Tap("양재동 2"));
            Assert.Contains("(OrderUsed)", run.Device.Answer("닫기"));

            run.Device.Tap("이용 내역");
            run.Device.Pick("오늘", 2);
            screen = run.Device.Tap("조회");
            Assert.Contains("15,000원", screen);
            Assert.DoesNotContain("양재상회", screen);
            Assert.Matches(@"건수\s+\d+\. 1\s", screen);
            screen = run.Device.Select("서초상회");
            Assert.Contains("(OrderDetail)", screen);
            Assert.Contains("오더번호 " + done, screen);
            Assert.Contains("서울특별시 서초구 서초동", screen);
            Assert.Contains("15,000원", screen);
            run.Device.Back();

            run.Device.Tap("엑셀 다운로드");
            string file = Xamarin.Essentials.Share.LastRequest.File.FullPath;
            Assert.Matches($@"^퀵프리즈_\d{{8}}_{DateTime.Today:yyyyMMdd}\.xlsx$", Path.GetFileName(file));
            using (var book = new ClosedXML.Excel.XLWorkbook(file))
            {
                var sheet = book.Worksheet("이용내역");
                Assert.Equal(2, sheet.LastRowUsed().RowNumber());
                Assert.Equal("서초상회", sheet.Cell(2, 8).GetString());
                Assert.Equal("김민수", sheet.Cell(2, 14).GetString());
            }

            run.Device.Run("type 6 " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            run.Device.Tap("조회");
            Assert.Contains("시작날짜는 종료날짜보다 이전이어야 합니다.", run.Device.ToastLog);
        }

        [Fact]
        public void CompanyMember_History_ByDepartment_UsesTheCompanyRows()
        {
            string code = AppRun.CreateCustomer("01055551702", "이력그룹");
            AppRun.Call(HttpMethod.Post, "/callcenter/company", "{\"code\":5701,\"name\":\"이력그룹\"}");
            AppRun.Call(HttpMethod.Post, $"/callcenter/customer/{code}", "{\"거래처번호\":5701,\"부서명\":\"영업부\"}");
            foreach (string seq in new[] { InsertOrder(code, "01055551702", "20", 15000, "", "서초동", "영업부"), InsertOrder(code, "01055551702", "20", 9000, "", "반포동", "총무부") })
            {
                AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/dispatch");
                AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/finish");
            }
            using var run = AppRun.StartShell("01055551702", code);
            if (run == null)
                return;
            run.Device.Run("flyout");
            run.Device.Tap("주문 관리");
            Assert.Contains("[선택] 영업부", run.Device.Tap("이용 내역"));
            // The company row names the destination by its dong when it has no place name.
            string screen = run.Device.Tap("조회");
            Assert.Contains("[항목] " + DateTime.Today.ToString("yyyy-MM-dd") + " / 영업부 / 이력상사 / > / 서초동 / 15,000원", screen);
            Assert.DoesNotContain("반포동", screen);
            run.Device.Pick("영업부", 0);
            Assert.Contains("24,000원", run.Device.Tap("조회"));
        }
    }
}
