/*
 * Drives the app through AppRun's device to manage saved customers, checking the screen, the toast
 * log and the server's start/dest list after each change. The member fact runs in a fixed order:
 * add typed and address-book customers, search by initials and by phone, edit, then delete; later
 * steps rely on the customers added earlier. When StartShell gives null, each fact returns at once
 * and passes without checks.
 */
using System.IO;
using System.Net.Http;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>Saved customers (거래처 관리): add, 초성 search, edit and delete, kept on the server's start/dest list.</summary>
    public class CustomerManagerTests
    {
        /// <summary>
        /// The customer code is appended, so each read returns the list of the customer this run
        /// created.
        /// </summary>
        const string StartDest = "/Synetec/CustomerMng/CompanyMng/GetStDtListByCustOrCompCode?nCustOrCompCode=";

        /// <summary>In the open PopupCustInfo: the address through PopupSearchAddress, then the add button.</summary>
        static void AddressAndAdd(AppRun run, string address, string found)
        {
            run.Device.Tap("변경");
            run.Device.Type("지번 또는 건물번호 포함된 주소입력", address);
            run.Device.Tap("검색");
            run.Device.Select(found);
            run.Device.Tap("추가");
        }

        [Fact]
        public void Member_AddsSearchesEditsAndDeletesSavedCustomers()
        {
            // The member's own phone, which the app refuses as a customer's number.
            const string tel = "01077190001";
            string code = AppRun.CreateCustomer(tel, "테스트물류");
            using var run = AppRun.StartShell(tel, code);
            if (run == null)
                return;
            var device = run.Device;
            device.Run("flyout");
            device.Tap("거래처 관리");
            // An empty list confirms that the newly created customer starts with no saved
            // customers.
            run.Expect("등록된 거래처 정보가 없습니다.");

            // Typed in; the entries of PopupCustInfo have no placeholder: 4 상호명, 10 연락처.
            device.Tap("추가");
            // Entries are addressed by index because they have no placeholder to type into by
            // name.
            device.Run("type 4 가나상사");
            device.Run("type 10 " + tel);
            device.Tap("추가");
            // Adding without an address is refused first.
            Assert.Contains("주소 정보가 입력되지 않았습니다.", device.ToastLog);
            device.Tap("변경");
            // An address with no lot or building number brings up a dialog; after closing it, Back
            // leaves the address search.
            device.Type("지번 또는 건물번호 포함된 주소입력", "테헤란로");
            device.Tap("검색");
            run.Expect("지번 또는 건물번호 포함된 주소를 입력해주세요.");
            device.Answer("확인");
            device.Back();
            AddressAndAdd(run, "테헤란로 152", "서울 강남구 테헤란로 152");
            // Saving with the member's own number is refused, so the number is replaced before
            // adding again.
            Assert.Contains("본인 전화번호로 저장할 수 없습니다.", device.ToastLog);
            device.Run("type 10 01012340001");
            device.Tap("추가");
            run.Expect("가나상사");

            // From the address book (+82 number).
            File.WriteAllText(Path.Combine(device.DataFolder, "contacts.json"), "[{\"DisplayName\":\"다라물산\",\"Phones\":[\"+821012340002\"]}]");
            device.Tap("추가");
            device.Tap("주소록");
            run.Expect("01012340002");
            AddressAndAdd(run, "세종대로 110", "서울 중구 세종대로 110");
            run.Expect("다라물산");
            string list = AppRun.Call(HttpMethod.Get, StartDest + code);
            Assert.Contains("가나상사", list);
            Assert.Contains("다라물산", list);

            // 초성 search.
            string screen = device.Type("검색어를 입력해주세요.", "ㄱ");
            Assert.Contains("가나상사", screen);
            Assert.DoesNotContain("다라물산", screen);
            // The entry now shows ㄱ instead of its placeholder, so it is found by that text to
            // clear it.
            device.Type("ㄱ", "");

            // No phone; a plain-text search (a phone number) still goes through every customer.
            device.Tap("추가");
            device.Run("type 4 해바라기꽃집");
            AddressAndAdd(run, "명동길 74", "서울 중구 명동길 74");
            run.Expect("해바라기꽃집");
            // A phone number is plain text, so it matches only the customer with that TelNumber;
            // the customer without a phone is left out.
            screen = device.Type("검색어를 입력해주세요.", "01012340002");
            Assert.Contains("다라물산", screen);
            Assert.DoesNotContain("해바라기꽃집", screen);
            Assert.DoesNotContain("가나상사", screen);
            device.Run("type 3 \"\""); // the search entry (its text is a number, so by line)

            // Edit.
            device.Tap("가나상사");
            run.Expect("거래처 상세정보");
            device.Run("type 4 가나상사본점");
            device.Tap("수정");
            // The edit asks for confirmation before saving to the server.
            device.Answer("예");
            run.Expect("가나상사본점");
            Assert.Contains("가나상사본점", AppRun.Call(HttpMethod.Get, StartDest + code));

            // Delete.
            device.Select("다라물산");
            device.Tap("삭제");
            device.Answer("예");
            Assert.Contains("거래처가 삭제되었습니다.", device.ToastLog);
            Assert.DoesNotContain("다라물산", device.ReadScreen());
            list = AppRun.Call(HttpMethod.Get, StartDest + code);
            Assert.DoesNotContain("다라물산", list);
            Assert.Contains("가나상사본점", list);
        }
    
        [Fact]
        public void Guest_IsAskedToLogIn_ForSavedCustomersAndCards()
        {
            // Without a customer code, the app runs as a guest.
            using var run = AppRun.StartShell("01077190002");
            if (run == null)
                return;
            run.Device.Run("flyout");
            run.Device.Tap("거래처 관리");
            run.Expect("로그인이 필요한 서비스 입니다.");
            // Guests see no add button at all.
            Assert.DoesNotContain("[버튼] 추가", run.Device.ReadScreen());
            run.Device.Run("flyout");
            run.Device.Tap("결제수단 관리");
            run.Expect("로그인이 필요한 서비스 입니다.");
            run.Device.Tap("카드 추가");
            Assert.Contains("로그인이 필요합니다.", run.Device.ToastLog);
        }
    }
}
