/*
 * Checks the shared order library the jobs build on: fee totals in MyCommon_IsFee, the one-row
 * order tables built for saving and for updating, MyJson carrying tables and objects through text,
 * the wire status codes, and the IntParse and RoundMyFee helpers. Each fact builds its input in
 * place and asserts on fields or row columns. NewOrder is shared by the table fact and the MyJson
 * fact, so its values (역삼동, 16000) are the ones both of them look for.
 */
using System.Data;
using Common_QuickStd;
using Xunit;

namespace DraviTix.Tests
{
    /// <summary>
    /// The rules of 001 (Common_QuickStd) that the order and status jobs rest on.
    /// </summary>
    public class CommonQuickStdTests
    {
        [Fact]
        public void IsFee_FillsTotalOnlyWhenNotGiven_AndRiderModeLeavesCustomerFees()
        {
            // With no total given, the class derives one from the four parts; for these inputs it
            // must be 14000, not their plain sum of 16000.
            Assert.Equal(14000, new MyCommon_IsFee(10000, 2000, 1000, 3000).m_nTotFee);
            // A fifth argument that is not zero is kept as the total, so 9000 wins over the
            // derived 14000.
            Assert.Equal(9000, new MyCommon_IsFee(10000, 2000, 1000, 3000, 9000).m_nTotFee);

            // With "2" and "3" as the last two arguments, the total and basic fee come out 0,
            // while the rider fee 7000 and charge 500 pass through unchanged.
            var rider = new MyCommon_IsFee(10000, 2000, 1000, 3000, 0, 7000, 500, "2", "3");
            Assert.Equal(0, rider.m_nTotFee);
            Assert.Equal(0, rider.m_nBasicFee);
            Assert.Equal(7000, rider.m_nRiderFee);
            Assert.Equal(500, rider.m_nRiderCharge);

            // ToString must produce text that FromObject can read back; a null input gives null
            // instead of an exception.
            var back = MyCommon_IsFee.FromObject(new MyCommon_IsFee(10000, 0, 0, 0).ToString());
            Assert.Equal(10000, back.m_nTotFee);
            Assert.Null(MyCommon_IsFee.FromObject(null));
        }

        /// <summary>
        /// Builds one new order: customer 100, then a start and a destination, each with code,
        /// name, phone, region parts and integer coordinates, then the flag "N" and the fees ending
        /// in the total 16000.
        /// </summary>
        static DataTable NewOrder() => MySynetec.CreateSaveOrderPureTable(
            100, "홍길동", "01012345678", "영업부", "김대리",
            200, "출발상점", "0212345678", "", "", "서울특별시", "강남구", "역삼동", "", 127036000, 37500000, "역삼역 1번 출구",
            300, "도착상점", "0298765432", "", "", "서울특별시", "중구", "명동", "", 126985000, 37563000, "명동역",
            "N", 15000, 2000, 1000, 0, 16000);

        [Fact]
        public void SaveOrderTable_NewOrderRow_CarriesCustomerPlacesFeesAndNewOrderMarks()
        {
            DataTable table = NewOrder();
            Assert.Single(table.Rows);
            DataRow row = table.Rows[0];
            Assert.Equal("100", row["고객코드"].ToString());
            Assert.Equal("역삼동", row["출발지동"]);
            Assert.Equal("명동", row["도착지동"]);
            Assert.Equal("127036000", row["출발지LON"].ToString());
            Assert.Equal("16000", row["합계금액"].ToString());
            // The builder stamps these itself: status "20", mark "NEW_ORDER1", order number 0, and
            // a receipt time 14 characters wide, the same width as the orderTime text in the
            // update fact.
            Assert.Equal("20", row["상태"]);
            Assert.Equal("NEW_ORDER1", row["등록구분"]);
            Assert.Equal("0", row["오더번호"].ToString());
            Assert.Equal(14, row["접수일시"].ToString().Length);
        }

        [Fact]
        public void UpdateOrderTable_KeepsOrderNumber_AndLeavesTimesUnsetWithoutOrderTime()
        {
            // Unlike the save builder, this one takes the order number first and keeps it.
            DataTable table = MySynetec.CreateUpdateOrderPureTable(
                5551234, 100, "홍길동", "01012345678", "영업부", "김대리",
                200, "출발상점", "0212345678", "", "", "서울특별시", "강남구", "역삼동", "", 127036000, 37500000, "역삼역",
                300, "도착상점", "0298765432", "", "", "서울특별시", "중구", "명동", "", 126985000, 37563000, "명동역",
                "N", 15000, 0, 0, 0, 15000);
            DataRow row = table.Rows[0];
            Assert.Equal("5551234", row["오더번호"].ToString());
            // Without orderTime, neither the order time nor the registration mark is set, so both
            // stay DBNull.
            Assert.Equal(System.DBNull.Value, row["오더시간"]);
            Assert.Equal(System.DBNull.Value, row["등록구분"]);

            // Only the named orderTime argument matters here; it is written verbatim into the
            // receipt-time column.
            DataTable timed = MySynetec.CreateUpdateOrderPureTable(
                1, 100, "a", "b", "", "", 0, "", "", "", "", "", "", "", "", 0, 0, "", 0, "", "", "", "", "", "", "", "", 0, 0, "",
                "N", 0, 0, 0, 0, 0, orderTime: "20260101093000");
            Assert.Equal("20260101093000", timed.Rows[0]["접수일시"]);
        }

        [Fact]
        public void MyJson_CarriesTablesAndObjectsThroughText_AndRejectsBadJson()
        {
            var status = new MyCommon_OrderStatus { m_sStatus = MyCommon_Var.c_sAlloc, m_nSeqNo = 42, m_ListLocalGroup = new System.Collections.Generic.List<int> { 1, 2 } };
            // The arguments go in as flag, second flag, two nulls, the table array with its names,
            // and then the object array.
            var json = new MyJson(MyCommon_Var.SR_RunStatus_RunSure_CustOne, "SUCCESS", null, null, new[] { NewOrder() }, new[] { "ORDER" }, new object[] { status });

            // A full round trip through ToString and ToMyJson; the null data comes back as an
            // empty string.
            MyJson back = MyJson.ToMyJson(json.ToString());
            Assert.Equal(MyCommon_Var.SR_RunStatus_RunSure_CustOne, back.m_sFlag);
            Assert.Equal("SUCCESS", back.m_sFlag2);
            Assert.Equal(string.Empty, back.m_sData);
            Assert.Equal("역삼동", back.m_dtArr[0].Rows[0]["출발지동"]);
            // Objects come back untyped, so FromObject rebuilds the status; c_sAlloc reads back as
            // "11".
            MyCommon_OrderStatus s = MyCommon_OrderStatus.FromObject(back.m_objArr[0]);
            Assert.Equal("11", s.m_sStatus);
            Assert.Equal(new[] { 1, 2 }, s.m_ListLocalGroup);
            // An empty object falls back to defaults that differ from the type defaults: an insert
            // key of -1 and an alarm of true.
            Assert.Equal(-1, MyCommon_OrderStatus.FromObject("{}").m_nInsertKey);
            Assert.True(MyCommon_RunDelay.FromObject("{}").m_bAlarm);

            // Bad text yields null rather than an exception, for whole messages and for int lists
            // alike.
            Assert.Null(MyJson.ToMyJson("{not json"));
            Assert.Null(MyJson.ObjectToIntList("x"));
            Assert.Equal(new[] { 3, 4 }, MyJson.ObjectToIntList("[3,4]"));
        }

        [Fact]
        public void StatusCodes_AndSeparator_AreTheWireValues()
        {
            // Each constant is paired by position with its two-digit wire code.
            Assert.Equal(new[] { "10", "11", "12", "20", "90", "30", "40" },
                new[] { MyCommon_Method.c_sRcpt, MyCommon_Method.c_sAlloc, MyCommon_Method.c_sRun, MyCommon_Method.c_sWait, MyCommon_Method.c_sReserve, MyCommon_Method.c_sFinish, MyCommon_Method.c_sCancel });
            // s_arrSeparator splits on "/@/"; StringSplitOptions.None keeps empty parts, so an
            // empty field still holds its place.
            Assert.Equal(new[] { "fcm", "SM-G991N", "card" }, "fcm/@/SM-G991N/@/card".Split(MyCommon_Var.s_arrSeparator, System.StringSplitOptions.None));
        }

        /// <summary>
        /// IntParse drops every character except digits and '-' before parsing: "1,234원" gives
        /// 1234, "1.5" loses its dot and gives 15, and "12-3" stays unparsable and gives 0, as do
        /// empty and null.
        /// </summary>
        [Theory]
        [InlineData("1,234원", 1234)]
        [InlineData("1.5", 15)]
        [InlineData("12-3", 0)]
        [InlineData("", 0)]
        [InlineData(null, 0)]
        public void IntParse_StripsAllButDigitsAndMinus(string text, int expected)
        {
            Assert.Equal(expected, MyUtil.IntParse(text));
        }

        [Fact]
        public void RoundMyFee_RoundsToFiveThousandAwayFromZero()
        {
            // The step is 5000 and halves round away from zero: 12500 is 2.5 steps and becomes
            // 15000, 12499 falls short of halfway and becomes 10000, and -2500 becomes -5000.
            Assert.Equal(15000, MyUtil.RoundMyFee(12500));
            Assert.Equal(10000, MyUtil.RoundMyFee(12499));
            Assert.Equal(-5000, MyUtil.RoundMyFee(-2500));
        }
    }
}
