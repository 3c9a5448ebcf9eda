/*
 * Checks the converters behind the views and the text, code and search extension methods the jobs
 * call, each with fixed input and expected output. The two Convert helpers call a converter with a
 * string target, no parameter and the invariant culture, so separators such as the comma in
 * "+1,000" do not follow the machine's culture. Only the cargo fact touches outside state: it
 * gives the run a fresh XDG_DATA_HOME folder before setting the preference that the memo parsing
 * compares against.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DraviTix.Converters;
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>The converters of the views and the text and code helpers the jobs call.</summary>
    public class ConverterTests
    {
        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(string), null, CultureInfo.InvariantCulture);

        static object Convert(IMultiValueConverter converter, params object[] values) => converter.Convert(values, typeof(string), null, CultureInfo.InvariantCulture);

        [Fact]
        public void TelFormat_GroupsByLengthAndAreaCode()
        {
            var converter = new TelFormatConverter();
            // Grouping follows length and prefix: ten digits starting with 02 split 2-4-4, other
            // ten-digit numbers split 3-3-4, eleven digits split 3-4-4, nine digits with 02 give
            // 2-3-4, eight give 4-4 and seven give 3-4.
            Assert.Equal("02-1234-5678", Convert(converter, "0212345678"));
            Assert.Equal("031-123-4567", Convert(converter, "0311234567"));
            Assert.Equal("011-123-4567", Convert(converter, "0111234567"));
            Assert.Equal("010-1234-5678", Convert(converter, "01012345678"));
            Assert.Equal("02-123-4567", Convert(converter, "021234567"));
            Assert.Equal("1588-1234", Convert(converter, "15881234"));
            Assert.Equal("123-4567", Convert(converter, "1234567"));
            // Text that already holds dashes, or has another length such as five digits, comes
            // back unchanged, and null stays null.
            Assert.Equal("010-12-34", Convert(converter, "010-12-34"));
            Assert.Equal("12345", Convert(converter, "12345"));
            Assert.Null(Convert(converter, null));
            // ConvertBack drops the dashes; RemoveString also drops dots and spaces.
            Assert.Equal("01012345678", converter.ConvertBack("010-1234-5678", typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("01012345678", "010.1234 5678".RemoveString());
        }

        [Fact]
        public void MultiValueConverters_FallBackWhenTheSecondOrFirstIsBlank()
        {
            // The department is added in parentheses only when it is not blank, so a
            // whitespace-only second value leaves the name alone; a null name gives null.
            Assert.Equal("가나상사 (총무부)", Convert(new MultiCustNameConverter(), "가나상사", "총무부"));
            Assert.Equal("가나상사", Convert(new MultiCustNameConverter(), "가나상사", " "));
            Assert.Null(Convert(new MultiCustNameConverter(), null, "총무부"));
            // The charge name is joined with a space, and an empty first value gives null even
            // when the second is set.
            Assert.Equal("가나상사 김과장", Convert(new MultiChargeNameConverter(), "가나상사", "김과장"));
            Assert.Equal("가나상사", Convert(new MultiChargeNameConverter(), "가나상사", null));
            Assert.Null(Convert(new MultiChargeNameConverter(), "", "김과장"));
            // The card alias wins over the card number whenever it is not empty.
            Assert.Equal("법인카드", Convert(new MultiCardAliasConverter(), "1234", "법인카드"));
            Assert.Equal("1234", Convert(new MultiCardAliasConverter(), "1234", ""));
            // The first value wins; when it is empty, the last '/' part of the second value is
            // used without its ☎, and two nulls give null.
            Assert.Equal("본사", Convert(new MultiUsedDongConverter(), "본사", "급송/역삼동"));
            Assert.Equal("역삼동", Convert(new MultiUsedDongConverter(), "", "급송/역삼동☎"));
            Assert.Null(Convert(new MultiUsedDongConverter(), null, null));
        }

        [Fact]
        public void WheelAndMileageConverters_BlankThePaddingAndSignTheAmount()
        {
            var wheel = new DateTimeSelectorConverter();
            // Default dates and -1 mark the wheel's padding entries and turn into null, while 0
            // and real dates pass through.
            Assert.Null(Convert(wheel, default(DateTime)));
            Assert.Null(Convert(wheel, -1));
            Assert.Equal(0, Convert(wheel, 0));
            Assert.Equal(new DateTime(2026, 1, 2), Convert(wheel, new DateTime(2026, 1, 2)));
            var mileage = new MileageStringConverter();
            // Positive amounts get a plus sign and every amount gets thousands separators; 0 has
            // no sign.
            Assert.Equal("+1,000", Convert(mileage, 1000));
            Assert.Equal("-2,500", Convert(mileage, -2500));
            Assert.Equal("0", Convert(mileage, 0));
            Assert.Equal("완료", Convert(new OrderStateConverter(), "30"));
        }

        [Fact]
        public void Codes_UnknownGivesEmptyOrTheDefault()
        {
            Assert.Equal("예약", "90".CodeToOrderState());
            // An unknown or null code gives an empty string rather than an exception.
            Assert.Equal("", "99".CodeToOrderState());
            Assert.Equal("", ((string)null).CodeToPayType());
            Assert.Equal("신용", "3".CodeToPayType());
            Assert.Equal("왕복", "3".CodeToDoc());
            Assert.Equal("라보", "5".CodeToCarName());
            Assert.Equal(ECarType.Truck, "3".CodeToECarType());
            // Text that is not a code falls back to ECarType.Auto.
            Assert.Equal(ECarType.Auto, "트럭".CodeToECarType());
            Assert.Equal("ic_category_van", "4".CodeToECarType().CarTypeToIcon());
            Assert.Equal("ic_category_bike", "9".CodeToECarType().CarTypeToIcon());
        }

        [Fact]
        public void PlaceAndOrderTexts_SplitAndCutAsTheScreensShowThem()
        {
            // ToSingleDong keeps the last '/' part and drops ☎; text without a '/' comes back
            // whole.
            Assert.Equal("역삼동", "서울/강남구/역삼동☎".ToSingleDong());
            Assert.Equal("역삼동", "역삼동".ToSingleDong());
            // Both methods split on " / ": ToLocation takes the part after it, or empty when it is
            // absent, and ToAddress takes the part before it, or the whole text.
            Assert.Equal("3층", "서울 강남구 역삼동 1 / 3층".ToLocation());
            Assert.Equal("", "서울 강남구 역삼동 1".ToLocation());
            Assert.Equal("서울 강남구 역삼동 1", "서울 강남구 역삼동 1 / 3층".ToAddress());
            Assert.Equal("서울 강남구 역삼동 1", "서울 강남구 역삼동 1".ToAddress());
            // Parts are trimmed, and empty or null ones are skipped before joining with ", ".
            Assert.Equal("서울, 강남구", new[] { " 서울 ", "", null, "강남구" }.ToCommaFormat());
            // The text is trimmed before it is cut to three characters.
            Assert.Equal("가나다", " 가나다라 ".CheckStringLength(3));
            // The name inside the brackets is taken with a trailing 기사 removed; with no brackets
            // the result is null.
            Assert.Equal("홍길동", "k12[홍길동기사]".ExtractRiderName());
            Assert.Equal("김철", "[김철]".ExtractRiderName());
            Assert.Null("k12".ExtractRiderName());
            Assert.Equal("홍*동", "홍길동".SetMask());
            Assert.Equal("20240101-03", "카드 20240101-03 결제".ExtractCardKey());
            // The folder is not the number itself: 2999 lands in /0/ and 6001 in /6000/, and each
            // file is named E plus the number.
            Assert.EndsWith("/0/E2999.jpg", "2999".GetSignUrl());
            Assert.EndsWith("/6000/E6001.jpg", "6001".GetSignUrl());
            // Below 1000 the value stays in meters; from 1000 up it is shown in kilometers, with
            // no decimal for whole numbers.
            Assert.Equal("999m", 999d.ToDistanceFormat());
            Assert.Equal("2km", 2000d.ToDistanceFormat());
            Assert.Equal("2.3km", 2300d.ToDistanceFormat());
            Assert.Equal("75%", 0.25.ToRemainFormat());
        }

        [Fact]
        public void JukyoCargo_DropsTheFixedLinesAndTakesTheLoadingLine()
        {
            // A fresh folder for each run, set as XDG_DATA_HOME, keeps the preference written next
            // apart from earlier runs.
            string data = Path.Combine(Path.GetTempPath(), "dravitix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Preferences.Set("jukyo", "단골 고객");
            // Lines split on both \n and \r\n and lose their ●; the line equal to the preference,
            // the fee-transfer line and the reservation line are dropped.
            string memo = "●단골 고객\n●깨지기 쉬움\r\n●상차:지게차 필요\n●운임은 기사님께 계좌이체\n●12/24 14:00 예약\n●하차:손으로\n●뒷문";
            // The loading line goes alone into the second element; every other kept line is joined
            // with '/' into the first.
            Assert.Equal(new[] { "깨지기 쉬움/하차:손으로/뒷문", "상차:지게차 필요" }, memo.ExtractJukyoCargo());
            // A memo holding only a fixed notice line still gives two elements, both empty.
            Assert.Equal(new[] { "", "" }, "●탁송료 변경시 의뢰자에게 요청바랍니다.".ExtractJukyoCargo());
        }

        [Fact]
        public void OrderTimeStatus_ReadingUntil40Seconds_ThenPickupOrDelivery()
        {
            // Within 40 seconds of dispatch the status is still reading. At 41 seconds without a
            // pickup time it is pickup, and with a pickup time it is delivery. An order with no
            // dispatch time also reads as reading.
            Assert.Equal("열람중", new OrderListData { 배차 = DateTime.Now.AddSeconds(-10) }.GetStatusByOrderTime());
            Assert.Equal("픽업중", new OrderListData { 배차 = DateTime.Now.AddSeconds(-41) }.GetStatusByOrderTime());
            Assert.Equal("배송중", new OrderListData { 배차 = DateTime.Now.AddMinutes(-5), 픽업 = DateTime.Now }.GetStatusByOrderTime());
            Assert.Equal("열람중", new OrderListData().GetStatusByOrderTime());
        }

        [Fact]
        public void SearchHan_InitialsMatchTheName_TextMatchesAnyField()
        {
            MyCustomer[] list =
            {
                new MyCustomer { MainText = "가나상사", SubText = "역삼동", TelNumber = "0211112222" },
                new MyCustomer { MainText = "다라물산", SubText = "삼성동", TelNumber = "0233334444", ChargeName = "김과장" },
                new MyCustomer { MainText = "(주)가람", SubText = "대치동", TelNumber = "01055556666", ChargeName = "박대리" },
                new MyCustomer { MainText = "하늘퀵", SubText = "논현동", TelNumber = "0277778888" },
            };
            // Joining the matched names checks both which customers match and how many.
            string Found(string query) => string.Join(",", list.SearchHan(query).Select(c => c.MainText));
            // Initial-consonant queries are matched against MainText only and may mix consonants
            // with full syllables, as "ㄱ람" finds (주)가람 past its prefix.
            Assert.Equal("가나상사", Found("ㄱㄴ"));
            Assert.Equal("(주)가람", Found("ㄱ람"));
            Assert.Equal("하늘퀵", Found("ㅎㄴ"));
            // ㅇㅅ fits the initials of the SubText 역삼동, but SubText is not searched by initials, so
            // nothing matches.
            Assert.Equal("", Found("ㅇㅅ"));
            // Plain text matches MainText, SubText, TelNumber or ChargeName.
            Assert.Equal("(주)가람", Found("(주"));
            Assert.Equal("다라물산", Found("삼성"));
            Assert.Equal("(주)가람", Found("5555"));
            Assert.Equal("다라물산", Found("과장"));
        }
    }
}
