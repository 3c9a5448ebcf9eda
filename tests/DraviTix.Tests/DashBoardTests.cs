using Xunit;

namespace DraviTix.Tests
{
    /// <summary>The dashboard: today's delivery followed through the call centre's pushes, the mileage and the tiles.</summary>
    public class DashBoardTests
    {
        [Fact]
        public void Member_DashboardFollowsTodaysOrder_AndTilesOpenTheirPages()
        {
            const string tel = "01055551101";
            string code = AppRun.CreateCustomer(tel, "현황상사");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("퀵 네트워크 배차현황이");
            run.Expect("오늘 주문하신 오더가 없습니다.");

            // The order's page (as after registration); back on the dashboard, today's orders are read again.
            string seq = OrderTrackTests.InsertOrder(code, tel, "현황상사");
            run.Device.OpenUri("dravitix://quick?order=" + seq);
            run.Expect("10분마다 지연알림"); // the page has finished appearing
            run.Device.Back();
            run.Expect("현재 배차중");
            run.Device.Tap("현재 배차중");
            run.Expect("10분마다 지연알림");
            run.Device.Back();
            run.Expect("현재 배차중");

            OrderTrackTests.CallCenter(seq, "dispatch");
            run.Expect("현재 픽업중");
            OrderTrackTests.CallCenter(seq, "pickup");
            run.Expect("현재 배송중");
            OrderTrackTests.CallCenter(seq, "finish");
            run.Expect("현재 배송중인 오더가 없습니다.");
            run.Device.Tap("내 적립금");
            run.Expect("1,200원 적립");

            foreach (var (tile, page) in new[] { ("오더 접수", "(OrderRegist)"), ("주문 관리", "(OrderUsed)"), ("거래처 관리", "(MyCustomerManager)") })
            {
                run.Device.Tap(tile);
                run.Expect(page);
                run.Device.Back();
                run.Expect("(DashBoard)");
            }
        }
    }
}
