/*
 * Provides lenient converters from arbitrary values to numbers, plus a fee-rounding helper. The
 * Parse methods other than ByteParse first strip every character except digits, '-' and, for the
 * floating types, '.', and then parse the rest. Null, blank or unparseable input gives 0 because
 * every parse exception is swallowed.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Common_QuickStd
{
    public static class MyUtil
    {
        #region [ DB 함수 ]

        public static void GetObjectProperties(object obj)
        {
            if (obj == null)
                return;

            foreach (PropertyInfo info in obj.GetType().GetProperties())
            {
            }
        }

        // 문자열을 지정한 진법의 바이트 값으로 변환
        public static int ByteParse(string str, int Base)
        {
            // Convert.ToByte accepts only bases 2, 8, 10 and 16 and values 0 to 255. "FF" in base
            // 16 gives 255, while "100" in base 16, or any other base, gives 0.
            int xint = 0;
            try
            {
                xint = Convert.ToByte(str, Base);
            }
            catch (Exception) { }
            return xint;
        }

        // 숫자와 '-' 이외의 문자를 제거한 뒤 정수로 변환
        public static int IntParse(object obj)
        {
            if (obj == null)
                return 0;

            int xint = 0;

            string sObj = obj.ToString();
            try
            {
                // Stripping turns "1,234원" into "1234", but also "-12.5" into "-125" because '.'
                // is removed too. A '-' left inside, as in "010-1234", makes Int32.Parse fail, so
                // the result is 0.
                xint = sObj == null || sObj.Trim().Length == 0 ? 0 : Int32.Parse(Regex.Replace(sObj, "[^-0-9]", ""));
            }
            catch (Exception) { }
            return xint;
        }

        public static long LongParse(string str)
        {
            long xlong = 0;
            try
            {
                xlong = str == null || str.Trim().Length == 0 ? 0 : Int64.Parse(Regex.Replace(str, "[^-0-9]", ""));
            }
            catch (Exception) { }
            return xlong;
        }

        public static float FloatParse(object xFloat)
        {
            float f = 0;
            try
            {
                // Unlike IntParse, '.' survives the filter, so a fractional part is kept.
                f = xFloat == null || xFloat.ToString().Trim().Length == 0 ? float.Parse("0") : float.Parse(Regex.Replace(xFloat.ToString(), "[^-0-9.]", ""));
            }
            catch (Exception) { }
            return f;
        }

        public static decimal DecimalParse(object xDecimal)
        {
            decimal d = 0;
            try
            {
                d = xDecimal == null || xDecimal.ToString().Trim().Length == 0 ? decimal.Parse("0") : decimal.Parse(Regex.Replace(xDecimal.ToString(), "[^-0-9.]", ""));
            }
            catch (Exception) { }

            return d;
        }

        public static double DoubleParse(object xDouble)
        {
            double db = 0;
            try
            {
                db = xDouble == null || xDouble.ToString().Trim().Length == 0 ? Double.Parse("0") : Double.Parse(Regex.Replace(xDouble.ToString(), "[^-0-9.]", ""));
            }
            catch (Exception) { }
            return db;
        }

        #endregion [ DB 함수 ]


        #region [ 요금 로직에 사용하는 함수 ]

        public static int RoundMyFee(int nFee)
        {
            // Rounds to the nearest 5000, with halves going away from zero. 12500 is 2.5 units and
            // becomes 15000, 12499 becomes 10000, and -12500 becomes -15000.
            double dFee = Math.Round(nFee / 5000.0, MidpointRounding.AwayFromZero);     // 금액 5000원 단위로 반올림 
            return ((int)dFee) * 5000;
        }

        #endregion [ 요금 로직에 사용하는 함수 ]
    }
}
