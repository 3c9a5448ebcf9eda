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
    /// <summary>Following an order live (issue 14): status pushes, the rider contact, the detail sheet and the cancel.</summary>
    public class OrderTrackTests
    {
        /// <summary>
        /// Registers an order of the customer (역삼동 → 서초동, 오토, 선불, 12,000원) through the app's insert route
        /// with 001's save table, as OrderRegist sends it, and returns its number.
        /// </summary>
        internal static string InsertOrder(string custCode, string tel, string name)
        {
            DataTable dt = MySynetec.CreateSaveOrderPureTable(int.Parse(custCode), name, tel, "", "", 0, name, tel, "", "",
                "서울특별시", "강남구", "역삼동", "1", 45733000, 13500000, "역삼동 1", 0, "받는분", "01099990000", "", "",
                "서울특별시", "서초구", "서초동", "2", 45720000, 13480000, "서초동 2", "Y", 12000, 0, 0, 0, 12000, 12000, 0,
                sNewStatus: MyCommon_Var.c_sRcpt, sOrdMemo: "token/@/INT10");
            string answer = AppRun.Call(HttpMethod.Post, "/Synetec/Order/RcptState/InsertOrderTodayByPureTable", JsonConvert.SerializeObject(dt));
            return JObject.Parse(answer).Value<string>("sMessage");
        }

        /// <summary>The call-centre stand-in moves the order (dispatch, pickup, finish, alloc …).</summary>
        internal static void CallCenter(string seq, string action)
        {
            AppRun.Call(HttpMethod.Post, $"/callcenter/order/{seq}/{action}");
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
            using var run = new AppRun(tel, code);
            if (AppRun.InMaintenanceWindow)
            {
                run.Expect("서버점검 시간입니다.");
                return;
            }
            run.Expect("오늘 주문하신 오더가 없습니다.");
            string seq = InsertOrder(code, tel, "추적상사");
            run.Device.OpenUri("dravitix://quick?order=" + seq);
            run.Expect("기사님을 찾고 있습니다.");
            run.Expect("10분마다 지연알림"); // shown once the page listens to the hub

            CallCenter(seq, "dispatch");
            run.Expect("기사님 연락");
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
            Assert.Contains("\"status\":\"11\"", AppRun.Call(HttpMethod.Get, "/callcenter/orders"));
        }
    }
}
