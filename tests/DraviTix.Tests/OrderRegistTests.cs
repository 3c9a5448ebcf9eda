/*
 * Registers orders through OrderRegist, starting each test from a member's dashboard. The screen
 * is a numbered text dump. LineNo finds the number of a line with exactly the given text, TapLine
 * taps that line, and Fee reads the quoted fee from the line after "요금". Lines with repeated text,
 * such as each "[누름] 변경" button, are told apart by their index on the screen. Stored orders are
 * read back through LastOrder, and submissions check AppRun.OutOfServiceHours first. There, the
 * operating-hours refusal ends the test.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Order registration (OrderRegist) from the dashboard: places, options, fee, payment and submit.</summary>
    public class OrderRegistTests
    {
        /// <summary>Starts a member on the dashboard and opens 오더 접수; null in the maintenance window.</summary>
        static AppRun Open(string tel, string name)
        {
            // When StartShell gives null, the caller's `using var` holds null and its test returns
            // early.
            var run = AppRun.StartShell(tel, AppRun.CreateCustomer(tel, name));
            if (run == null)
                return null;
            run.Expect("오늘 주문하신 오더가");
            run.Device.Tap("오더 접수");
            run.Expect("(OrderRegist)");
            return run;
        }

        /// <summary>The number of the <paramref name="nth"/> line of <paramref name="screen"/> that reads exactly <paramref name="text"/>.</summary>
        static string LineNo(string screen, string text, int nth = 0)
        {
            // For the line "  12. [누름] 변경", group 1 is "12" and group 2 is "[누름] 변경". An optional
            // trailing \r is dropped so CRLF screens still match exactly.
            var numbers = Regex.Matches(screen, @"^ *(\d+)\. (.*?)\r?$", RegexOptions.Multiline).Where(m => m.Groups[2].Value == text).ToList();
            // Fails with the whole screen in the message when fewer than nth + 1 lines match; nth
            // counts from 0.
            Assert.True(numbers.Count > nth, $"'{text}' #{nth} not on screen:\n{screen}");
            return numbers[nth].Groups[1].Value;
        }

        static string TapLine(AppRun run, string screen, string text, int nth = 0) => run.Device.Run("tap " + LineNo(screen, text, nth));

        /// <summary>The order's fee as the form shows it.</summary>
        static int Fee(string screen) => int.Parse(Regex.Match(screen, @"요금\r?\n *\d+\. ([\d,]+)원").Groups[1].Value, NumberStyles.AllowThousands);

        /// <summary>The newest order of the customer with <paramref name="tel"/>, read back as the app reads it.</summary>
        static JObject LastOrder(string tel)
        {
            // Takes the highest seq among the call centre's orders for this phone; with none, Max
            // on an empty sequence throws.
            var seq = JArray.Parse(AppRun.Call(HttpMethod.Get, "/callcenter/orders")).Where(o => (string)o["tel"] == tel).Max(o => (double)o["seq"]);
            // Reads the order as the app reads it: nOrderTgbn=1 and the first row of dtResult.
            return (JObject)JObject.Parse(AppRun.Call(HttpMethod.Get, $"/Synetec/Order/RcptState/GetOrderInfoBySeqNo?dSeqNo={seq}&nOrderTgbn=1"))["dtResult"][0];
        }

        /// <summary>Start from the Kakao keyword search, destination from the map, swap, receiver, quoted fee.</summary>
        [Fact]
        public void Places_SearchMapSwapAndReceiver_QuoteTheFee()
        {
            using var run = Open("01055551201", "장소상사");
            if (run == null)
                return;
            run.Device.Tap("출발지");
            run.Expect("출발지 검색");
            run.Device.Type("검색어를 입력해주세요", "코엑스");
            run.Device.Tap("검색");
            run.Device.Tap("서울 강남구 삼성동 159");
            run.Expect("출발지 / 서울 강남구 삼성동 159");

            run.Device.Tap("도착지");
            run.Device.Tap("pin_search");
            run.Expect("지도에서 선택");
            run.Device.Tap("현재위치");
            run.Device.Tap("다음");
            run.Device.Tap("도착지로 설정");
            run.Expect("연락처 필수 입력입니다.");
            run.Device.Answer("확인");
            run.Device.Type("연락처", "01012345678");
            run.Device.Tap("도착지로 설정");
            string screen = run.Expect("도착지 / 서울 중구 태평로1가 31");
            Assert.True(Fee(screen) > 0, screen);

            run.Device.Tap("출발지 ⇅ 도착지");
            screen = run.Expect("출발지 / 서울 중구 태평로1가 31");
            Assert.Contains("도착지 / 서울 강남구 삼성동 159", screen);
            // Index 1 is the second "[누름] 변경" on the screen, which opens the receiver's details.
            screen = TapLine(run, screen, "[누름] 변경", 1);
            Assert.Contains("받는 분 상세정보", screen);
            // The empty entry's line number is passed, because its line reads only "[입력] ()".
            run.Device.Type(LineNo(screen, "[입력] ()"), "01098765432");
            run.Device.Type("코엑스", "박수령");
            run.Device.Tap("적용");
            screen = run.Expect("박수령 01098765432");
            Assert.True(Fee(screen) > 0, screen);
        }

        /// <summary>
        /// A motorbike order paid at the start goes to OrderTrack; a card is refused by the billing stand-in;
        /// a Damas round-trip reservation paid at the destination to the same places offers 추가접수 and goes to OrderUsed.
        /// </summary>
        [Fact]
        public void TwoOrders_WithTheirOptions_AreStored_CardRefused_SecondOffersAdditional()
        {
            using var run = Open("01055551301", "접수상사");
            if (run == null)
                return;
            run.Device.Tap("도착지");
            run.Device.Type("검색어를 입력해주세요", "강남역");
            run.Device.Tap("검색");
            run.Device.Tap("서울 강남구 역삼동 858");
            string screen = run.Expect("도착지 / 서울 강남구 역삼동 858");
            Assert.Contains("오토바이, 편도", screen);
            // The second unchecked box saves the destination as one of the member's customers.
            screen = run.Device.Run("check " + LineNo(screen, "[ ]", 1));
            Assert.Contains("도착지를 거래처로 등록합니다.", run.Device.ToastLog);
            // The fifth "[누름] 변경", at index 4, opens the memo.
            screen = TapLine(run, screen, "[누름] 변경", 4);
            run.Device.Type("남기실 메모를 입력해주세요", "경비실에 맡겨주세요");
            run.Device.Tap("적용");
            run.Device.Tap("오더 접수");
            // Outside service hours the submit is refused, and the test ends after checking the
            // message.
            if (AppRun.OutOfServiceHours)
            {
                run.Expect("운영시간은 08:00~22:00 입니다.");
                return;
            }
            run.Expect("접수 확인");
            run.Device.Tap("접수하기");
            run.Expect("(OrderTrack)");
            var first = LastOrder("01055551301");
            Assert.Equal("1", (string)first["차량종류"]);
            Assert.Equal("1", (string)first["요금구분"]);
            Assert.Contains("경비실에 맡겨주세요", (string)first["메모"]);

            run.Device.Back();
            run.Device.Tap("오더 접수");
            // The receiver saved with the first order is now one of the member's customers.
            screen = run.Device.Tap("도착지");
            // The saved customer is the second matching list item, at index 1.
            screen = TapLine(run, screen, "[항목] 강남역 / 서울 강남구 역삼동 858", 1);
            Assert.Contains("도착지 / 서울 강남구 역삼동 858", screen);
            // The seventh "[누름] 변경", at index 6, opens payment. The card entries below are
            // addressed by line number or placeholder.
            screen = TapLine(run, screen, "[누름] 변경", 6);
            run.Device.Tap("카드 추가하기");
            foreach (var (entry, text) in new[] { ("7", "1234"), ("8", "5678"), ("9", "1234"), ("10", "5678"), ("MM", "12"), ("YY", "30"), ("생년월일", "900101") })
                run.Device.Type(entry, text);
            run.Device.Run("check 19");
            run.Device.Tap("카드 등록하기");
            // The card is refused at billing-key issue, so payment falls back to cash at the
            // destination.
            run.Expect("카드정보 인증 및 빌링키 발급에 실패하였습니다. (결제 미승인)");
            run.Device.Answer("확인");
            run.Device.Back();
            run.Device.Tap("도착지에서 현금결제");
            screen = run.Device.Tap("적용");
            Assert.Contains("도착지에서 현금결제", screen);

            // Index 2 opens the vehicle options.
            screen = TapLine(run, screen, "[누름] 변경", 2);
            // A truck type stays as picked when a new weight changes the list of types.
            screen = run.Device.Tap("트럭");
            // Picker line numbers are collected once after choosing 트럭, then used for the weight
            // and type picks below.
            var pickers = Regex.Matches(screen, @"^ *(\d+)\. \[선택\]", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            run.Device.Run($"pick {pickers[0]} 4");
            Assert.Contains("[선택] 리프트카고", run.Device.Run($"pick {pickers[1]} 4"));
            run.Device.Run($"pick {pickers[0]} 0");
            run.Device.Run("check " + LineNo(screen, "( ) 박스"));
            run.Device.Type("(수량)", "3");
            // Applies, then reopens the vehicle options to check that the truck type survived.
            screen = TapLine(run, run.Device.Tap("적용"), "[누름] 변경", 2);
            Assert.Contains("[선택] 리프트카고", screen);
            run.Device.Tap("다마스");
            run.Device.Tap("왕복");
            screen = run.Device.Tap("적용");
            Assert.Contains("다마스, 왕복", screen);
            // Tomorrow 11:00 in Seoul, picked on the wheels in the device's own time.
            var korea = TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul");
            // Seoul is UTC+9, so for a device on UTC, tomorrow 11:00 in Seoul becomes 02:00 local
            // on the wheels.
            var seoulTomorrow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, korea).Date.AddDays(1).AddHours(11);
            var at = TimeZoneInfo.ConvertTime(seoulTomorrow, korea, TimeZoneInfo.Local);
            // Index 3 opens the date and time.
            screen = PickTime(run, TapLine(run, screen, "[누름] 변경", 3), at);
            Assert.Contains(at.ToString("M/d(ddd) HH:mm", new CultureInfo("ko-KR")), screen);

            run.Device.Tap("오더 접수");
            run.Expect("예약 오더입니다.");
            run.Device.Tap("확인");
            run.Expect("추가접수 확인");
            run.Device.Tap("추가로 접수하기");
            run.Expect("(OrderUsed)");
            var second = LastOrder("01055551301");
            // The second submission is a new order, not an update of the first.
            Assert.NotEqual((double)first["오더번호"], (double)second["오더번호"]);
            Assert.Equal("2", (string)second["차량종류"]);
            Assert.Equal("2", (string)second["요금구분"]);
            Assert.Equal("3", (string)second["배송구분"]);
            Assert.Equal("90", (string)second["상태"]);
        }

        /// <summary>Taps a time on SlideDateTimeView's wheels (date, AM/PM, hour, minute) in the device's zone, then 변경하기.</summary>
        static string PickTime(AppRun run, string screen, DateTime at)
        {
            var ko = new CultureInfo("ko-KR");
            // The date wheel's line reads as "MM dd ddd" in ko-KR, and the next line is the AM/PM
            // marker.
            screen = TapLine(run, screen, "[누름] " + at.ToString("MM dd ddd", ko));
            screen = TapLine(run, screen, "[누름] " + at.ToString("tt", ko));
            // The hour wheel is 12-hour: hour 0 gives 12, hour 13 gives 1, and hour 11 gives 11.
            screen = TapLine(run, screen, "[누름] " + (at.Hour % 12 == 0 ? 12 : at.Hour % 12));
            TapLine(run, screen, "[누름] " + at.ToString("mm"));
            return run.Device.Tap("변경하기");
        }

        /// <summary>SlideDateTimeView refuses a past time, and a time outside 08:00~22:00 in Seoul whatever the device's zone.</summary>
        [Fact]
        public void Reservation_RefusesPastTimes_AndHoursOutsideServiceInSeoul()
        {
            using var run = Open("01055551303", "예약상사");
            if (run == null)
                return;
            string screen = TapLine(run, run.Device.ReadScreen(), "[누름] 변경", 3);
            // Midnight of today is already past, so it is refused and the picker stays open.
            screen = PickTime(run, screen, DateTime.Today);
            Assert.Contains("현재시간 이후로 설정 바랍니다.", run.Device.ToastLog);
            Assert.Contains("예약일시 설정", screen);
            var korea = TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul");
            // Tomorrow 22:00 in Seoul, converted to the device's zone, lies on the closing edge
            // and is refused as outside service.
            var late = TimeZoneInfo.ConvertTime(TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, korea).Date.AddDays(1).AddHours(22), korea, TimeZoneInfo.Local);
            screen = PickTime(run, screen, late);
            Assert.Contains("운영시간은 08:00~22:00 입니다.", screen);
            Assert.Contains("예약일시 설정", screen);
        }

        /// <summary>SlideFeeView: 1,000-won steps, the vehicle minimum, and an edit that keeps the base fee with the rise as extra.</summary>
        [Fact]
        public void FeeEdit_KeepsThousands_AndMinimum_AndAddsTheRiseAsExtra()
        {
            using var run = Open("01055551302", "요금상사");
            if (run == null)
                return;
            run.Device.Tap("도착지");
            run.Device.Type("검색어를 입력해주세요", "강남역");
            run.Device.Tap("검색");
            run.Device.Tap("서울 강남구 역삼동 858");
            string screen = run.Expect("도착지 / 서울 강남구 역삼동 858");
            int quoted = Fee(screen);
            screen = TapLine(run, screen, "[누름] 변경", 5);
            Assert.Contains("요금 직접 입력", screen);
            string shown = quoted.ToString("n0");
            // Typing quoted + 1500 and entering it is refused as not a 1,000-won step, and the
            // entry becomes quoted + 1000.
            run.Device.Type(shown, (quoted + 1500).ToString());
            run.Device.Run("enter " + (quoted + 1500).ToString("n0"));
            Assert.Contains("1,000원 단위만 가능합니다.", run.Device.ToastLog);
            screen = run.Expect($"[입력] {quoted + 1000:n0}");
            // This is one tap more than it takes to come down from quoted + 1000 to 6,000 in
            // 1,000-won steps. For quoted 12,000 that is 8 taps: seven reach 6,000 and the eighth
            // is refused.
            for (int i = 0; i < (quoted - 6000) / 1000 + 2; i++)
                run.Device.Tap("minus_fee");
            Assert.Contains("오토바이 최소요금 6,000원 이상만 가능합니다.", run.Device.ToastLog);
            run.Expect("[입력] 6,000");
            run.Device.Type("6,000", (quoted + 3000).ToString());
            run.Device.Tap("적용하기");
            screen = run.Expect($"{quoted + 3000:n0}원");
            run.Device.Tap("오더 접수");
            if (AppRun.OutOfServiceHours)
            {
                run.Expect("운영시간은 08:00~22:00 입니다.");
                return;
            }
            run.Device.Tap("접수하기");
            run.Expect("(OrderTrack)");
            var order = LastOrder("01055551302");
            // The edit keeps the quoted fee as 기본요금 and stores the 3,000 rise as 추가요금.
            Assert.Equal(quoted, (double)order["기본요금"]);
            Assert.Equal(3000, (double)order["추가요금"]);
            Assert.Equal(quoted + 3000, (double)order["전체금액"]);
        }
    }
}
