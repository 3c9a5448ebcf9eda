/*
 * Edits orders from OrderTrack. A reservation saves its destination and memo directly. A running
 * order's fee and a dispatching order's memo each go through a hub call that the server log
 * records. A finished order's page no longer offers the edit, and a dispatch arriving while the
 * editor is open locks it. Stored orders are read back through FeeChangeTests.Order and toasts are
 * checked with FeeChangeTests.ExpectToast.
 */
using System;
using System.Net.Http;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Editing an order from OrderTrack.</summary>
    public class OrderEditTests
    {
        [Fact]
        public void EditReservation_ChangeRunningFee_NoEditWhenFinished()
        {
            const string tel = "01055550161";
            string code = AppRun.CreateCustomer(tel, "수정상사");
            // The reservation time is tomorrow at 14:00 as "yyyy-MM-dd HH:mm", passed to
            // InsertOrder with "90" and "3".
            string rsv = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + " 14:00";
            string reserved = AppRun.InsertOrder(code, "수정상사", tel, 20000, "90", "3", rsv);
            string running = AppRun.InsertOrder(code, "수정상사", tel, 18000);
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("(DashBoard)");

            // A reservation: a destination picked on the map and a new memo are stored and shown.
            run.Device.OpenUri($"dravitix://quick?order={reserved}");
            run.Expect("픽업 예정입니다.");
            run.Device.Tap("오더수정");
            run.Expect("(OrderEdit)");
            run.Device.Tap("도착지");
            run.Device.Tap("(pin_search)");
            run.Device.Tap("다음");
            run.Device.Type("이름", "삼성빌딩");
            run.Device.Tap("도착지로 설정");
            run.Expect("삼성빌딩");
            run.Device.Tap("22"); // the memo row's 변경
            run.Device.Type("조심히", "경비실에 맡겨주세요");
            run.Device.Tap("적용");
            run.Device.Tap("수정요청");
            // Reservations confirm with 확인, unlike the dispatching order in the next test.
            run.Device.Tap("확인");
            run.Expect("강남구 삼성동");
            FeeChangeTests.ExpectToast(run, "오더정보가 수정되었습니다.");
            var order = FeeChangeTests.Order(reserved);
            Assert.Equal("삼성빌딩", (string)order["도착지고객"]);
            Assert.EndsWith("삼성동", (string)order["도착지동명"]);
            Assert.Contains("경비실에 맡겨주세요", (string)order["메모"]);

            // A running order: only the fee changes, through the hub.
            run.Device.OpenUri($"dravitix://quick?order={running}");
            run.Expect("분마다 지연알림");
            // Dispatching the order from the call centre makes the page offer the rider's contact
            // before the edit opens.
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{running}/dispatch");
            run.Expect("기사님 연락");
            run.Device.Tap("오더수정");
            run.Expect("(OrderEdit)");
            run.Device.Tap("25"); // the fee row's 변경
            // Typing replaces the shown 18,000 with 21,000, and 전체금액 must read 21,000 afterwards.
            run.Device.Type("18,000", "21,000");
            run.Device.Tap("적용하기");
            run.Device.Tap("수정요청");
            run.Expect("(OrderTrack)");
            FeeChangeTests.ExpectToast(run, "요금이 변경되었습니다.");
            // The fee change is checked as a hub call in the server log, not only as a stored
            // value.
            Assert.Contains($"[hub] SR_Req_Order_ChangeFee_Cust({running})", AppRun.ServerLog.ToString());
            Assert.Equal(21000, FeeChangeTests.Order(running).Value<double>("전체금액"));

            // Finished: its page no longer offers the edit.
            run.Device.Back();
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{running}/finish");
            run.Device.OpenUri($"dravitix://quick?order={running}");
            // Expect returns the screen it matched, so the same text can be checked for the
            // missing edit button.
            Assert.DoesNotContain("오더수정", run.Expect("배송이 완료되었습니다!"));
        }

        [Fact]
        public void EditDispatching_GoesThroughHubUpdate_LockedOnDispatch()
        {
            const string tel = "01055550162";
            string code = AppRun.CreateCustomer(tel, "수정물산");
            string seq = AppRun.InsertOrder(code, "수정물산", tel, 20000);
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            run.Expect("(DashBoard)");
            run.Device.OpenUri($"dravitix://quick?order={seq}");
            run.Expect("분마다 지연알림");
            run.Device.Tap("오더수정");
            run.Expect("(OrderEdit)");
            run.Device.Tap("22"); // the memo row's 변경
            run.Device.Type("조심히", "파손주의");
            run.Device.Tap("적용");
            run.Device.Tap("수정요청");
            run.Device.Tap("수정요청"); // SlideConfirmView's button for an order that is not reserved
            run.Expect("(OrderTrack)");
            FeeChangeTests.ExpectToast(run, "오더정보가 수정되었습니다.");
            Assert.Contains($"[hub] SR_Req_Order_ToUpdate_Cust({seq})", AppRun.ServerLog.ToString());
            Assert.Contains("파손주의", (string)FeeChangeTests.Order(seq)["메모"]);

            // A rider takes the order while it is being edited: the page locks.
            run.Device.Tap("오더수정");
            run.Expect("(OrderEdit)");
            // The dispatch arrives while OrderEdit is open, so the page must lock itself without
            // being reopened.
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/dispatch");
            run.Expect("배차가 완료되어 오더를 수정하실 수 없습니다.");
            Assert.Contains("[버튼] 수정요청 (비활성)", run.Device.ReadScreen());
        }
    }
}
