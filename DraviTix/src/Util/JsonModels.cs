/*
 * Static extension helpers turn raw order, customer and address text into display or server form.
 * They format phone numbers, distances, fees and arrival times, split slash-joined address and
 * memo strings, and filter customers by Hangul initial consonants. Encrypt and Decrypt share one
 * fixed DES key, so a value only round-trips between them. Several helpers read Xamarin.Essentials
 * Preferences ("jukyo", "cust_code", "comp_code") or AppShell view-model state, and some report
 * caught exceptions to AppCenter Crashes and then return a fallback. The second namespace holds
 * Newtonsoft.Json response models whose attributes map wire keys onto the property names.
 */
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DraviTix.Util
{
    /// <summary>
    /// Stateless helpers; every string-taking extension except ToPredictTimeFormat,
    /// ExtractRiderName, SetMask and GetSignUrl returns null right away for a null input.
    /// </summary>
    public static class TextExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> col) => new ObservableCollection<T>(col);
        /// <summary>
        /// MyUtil.IntParse as an extension (codes and numbers of the server rows).
        /// </summary>
        public static int IntParse(this object obj) => Common_QuickStd.MyUtil.IntParse(obj);
        /// <summary>
        /// Keeps only the last slash-separated segment and strips every ☎ sign, e.g. "A/B/C☎" gives
        /// "C"; input without a slash is only cleaned of ☎.
        /// </summary>
        public static string ToSingleDong(this string strDong)
        {
            if (strDong is null) return null;
            var dongs = strDong.Split('/');
            if (dongs.Length > 1) return dongs[dongs.Length - 1].Replace("☎", "");
            else return dongs[0].Replace("☎", "");
        }
        /// <summary>
        /// Inserts hyphens by digit count; input that already contains any hyphen is returned
        /// unchanged, and lengths other than 7 to 11 pass through as they are.
        /// </summary>
        public static string ToTelFormat(this string tel)
        {
            if (tel is null) return null;
            else if (tel.Contains("-")) return tel;
            string firstGroup; string secondGroup; string thirdGroup; string formattedTel;
            // 7 digits split 3-4 and 8 digits split 4-4, e.g. "12345678" gives "1234-5678"; 9
            // digits split 2-3-4.
            if (tel.Length == 7) { firstGroup = tel.Substring(0, 3); secondGroup = tel.Substring(3, 4); formattedTel = firstGroup + "-" + secondGroup; }
            else if (tel.Length == 8) { firstGroup = tel.Substring(0, 4); secondGroup = tel.Substring(4, 4); formattedTel = firstGroup + "-" + secondGroup; }
            else if (tel.Length == 9)
            {
                firstGroup = tel.Substring(0, 2); secondGroup = tel.Substring(2, 3); thirdGroup = tel.Substring(5, 4);
                formattedTel = firstGroup + "-" + secondGroup + "-" + thirdGroup;
            }
            else if (tel.Length == 10)
            {
                // 10 digits starting "01" split 3-3-4, e.g. "0101234567" gives "010-123-4567";
                // starting "02" they split 2-4-4, e.g. "0212345678" gives "02-1234-5678"; any
                // other prefix splits 3-3-4.
                if (tel.Substring(0, 2) == "01")
                {
                    firstGroup = tel.Substring(0, 3); secondGroup = tel.Substring(3, 3); thirdGroup = tel.Substring(6, 4);
                    formattedTel = firstGroup + "-" + secondGroup + "-" + thirdGroup;
                }
                else if (tel.Substring(0, 2) == "02")
                {
                    firstGroup = tel.Substring(0, 2); secondGroup = tel.Substring(2, 4); thirdGroup = tel.Substring(6, 4);
                    formattedTel = firstGroup + "-" + secondGroup + "-" + thirdGroup;
                }
                else
                {
                    firstGroup = tel.Substring(0, 3); secondGroup = tel.Substring(3, 3); thirdGroup = tel.Substring(6, 4);
                    formattedTel = firstGroup + "-" + secondGroup + "-" + thirdGroup;
                }
            }
            else if (tel.Length == 11)
            {
                // 11 digits always split 3-4-4, e.g. "01012345678" gives "010-1234-5678".
                firstGroup = tel.Substring(0, 3); secondGroup = tel.Substring(3, 4); thirdGroup = tel.Substring(7, 4);
                formattedTel = firstGroup + "-" + secondGroup + "-" + thirdGroup;
            }
            else formattedTel = tel;
            return formattedTel;
        }
        public static string RemoveHyphen(this string tel)
        {
            if (tel is null) return null;
            return tel.Replace("-", "");
        }
        /// <summary>
        /// Unlike RemoveHyphen, drops every non-digit character, so "010-1234 5678" becomes
        /// "01012345678".
        /// </summary>
        public static string RemoveString(this string tel)
        {
            if (tel is null) return null;
            return System.Text.RegularExpressions.Regex.Replace(tel, @"\D", "");
        }
        /// <summary>
        /// Trims before cutting, so surrounding spaces never use up the limit; " abcdef " with
        /// maxLength 3 gives "abc".
        /// </summary>
        public static string CheckStringLength(this string str, int maxLength)
        {
            if (str is null) return null;
            str = str.Trim();
            if (str.Length > maxLength) str = str.Substring(0, maxLength);
            return str;
        }
        /// <summary>
        /// Only "\n" is replaced with a period; a "\r" from a CRLF ending stays in the text.
        /// </summary>
        public static string CheckNewLineCharacter(this string str)
        {
            if (str is null) return null;
            return str.Replace("\n", ".");
        }
        /// <summary>
        /// Pairs with ToAddress on "address / location" text: here segment 1 is returned trimmed,
        /// "" when there is no slash, and any segment after 1 is dropped.
        /// </summary>
        public static string ToLocation(this string location)
        {
            if (location is null) return null;
            var splitAnswer = location.Split('/');
            if (splitAnswer.Length > 1) return splitAnswer[1].Trim();
            else return string.Empty;
        }
        /// <summary>
        /// Segment 0 trimmed when a slash exists; otherwise the whole input comes back untrimmed.
        /// "Main St 1 / Gate 3" gives "Main St 1".
        /// </summary>
        public static string ToAddress(this string location)
        {
            if (location is null) return null;
            var splitAnswer = location.Split('/');
            if (splitAnswer.Length > 1) return splitAnswer[0].Trim();
            else return location;
        }
        /// <summary>
        /// Skips null or blank entries and trims the rest, so { "a ", "", "b" } gives "a, b".
        /// </summary>
        public static string ToCommaFormat(this string[] values)
        {
            if (values is null) return null;
            var answer = string.Empty;
            foreach (var s in values)
            {
                if (!string.IsNullOrWhiteSpace(s))
                    answer += s.Trim() + ", ";
            }
            // TrimEnd removes the trailing ", " separator, and also any comma the last value
            // itself ends with.
            return answer.TrimEnd(',', ' ');
        }
        /// <summary>
        /// Not an extension: takes params values and joins the non-blank ones, trimmed, with "/",
        /// e.g. ("a", " ", "b") gives "a/b".
        /// </summary>
        public static string ToSlashFormat(params string[] values)
        {
            if (values is null) return null;
            var answer = string.Empty;
            foreach (var s in values)
            {
                if (!string.IsNullOrWhiteSpace(s))
                    answer += s.Trim() + "/";
            }
            // Trim('/') strips the final separator and also any leading slash carried by the first
            // value.
            return answer.Trim('/');
        }
        /// <summary>
        /// Turns an "HH:mm"-style arrival time into a Korean "about h hours m minutes" text
        /// relative to now. The first two characters must be digits or int.Parse throws; hours
        /// above 23 wrap past midnight.
        /// </summary>
        public static string ToPredictTimeFormat(this string time)
        {
            if (time != null)
            {
                var hour = int.Parse(time.Substring(0, 2));
                int addDate = 0;
                // An hour such as 25 cannot be parsed, so it is rewritten to 23 and the 2 extra
                // hours are added back after the difference is taken.
                if (hour > 23)
                {
                    time = time.Replace(hour.ToString(), "23");
                    addDate = hour - 23;
                }
                // The parsed time falls on today's date. Example: "25:30" at 22:00 becomes 23:30,
                // diff 1h30 plus 2h gives 3h30, shown as the hour-and-minute form; if parsing
                // fails the method returns null.
                if (DateTime.TryParse(time, out var remain))
                {
                    var diff = remain - DateTime.Now;
                    var result = diff.Add(TimeSpan.FromHours(addDate));
                    // Hours above zero use the hour-and-minute text; otherwise zero or negative
                    // minutes give the short "a moment" text and positive minutes the minute-only
                    // text.
                    if (result.Hours > 0) return result.ToString(@"'약 '%h'시간 '%m'분'");
                    else if (result.Minutes <= 0) return "잠시";
                    else return result.ToString(@"'약 '%m'분'");
                }
            }
            return null;
        }
        /// <summary>
        /// Under 1000 the raw value is printed with "m" (350.5 gives "350.5m"); otherwise
        /// kilometres, whole when divisible (2000 gives "2km"), else one decimal (2500 gives
        /// "2.5km"), using the current culture's number format.
        /// </summary>
        public static string ToDistanceFormat(this double meters)
        {
            if (meters < 1000)
            {
                return $"{meters}m";
            }
            else
            {
                var km = (meters / 1000);
                if (meters % 1000 == 0) return string.Format("{0:0}km", km);
                else return string.Format("{0:0.0}km", km);
            }
        }
        /// <summary>
        /// Shows the used share of a remaining fraction rounded to a whole percent: 0.25 gives
        /// "75%".
        /// </summary>
        public static string ToRemainFormat(this double remain)
        {
            return $@"{(1d - remain) * 100:0}%";
        }
        /// <summary>
        /// Null, empty or whitespace-only input becomes null; anything else is returned untrimmed.
        /// </summary>
        public static string EmptyStringToNull(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return null;
            }
            return str;
        }
        /// <summary>
        /// Returns the first "8 digits, hyphen, 2 digits" run in the memo, e.g. "paid 12345678-01"
        /// gives "12345678-01", or null when none is present.
        /// </summary>
        public static string ExtractCardKey(this string orderMemo)
        {
            if (orderMemo is null) return null;
            var regex = new System.Text.RegularExpressions.Regex(@"\d{8}-\d{2}");
            var match = regex.Match(orderMemo);
            if (match.Success) return match.Value;
            return null;
        }
        /// <summary>
        /// Reads a count written right after an item type name in the memo; 1 is the fallback for
        /// blank text, no matching name, or a name at the very end.
        /// </summary>
        public static int ExtractItemCount(string jukyoPlus)
        {
            if (string.IsNullOrWhiteSpace(jukyoPlus)) return 1;
            // Names are tried in ItemType.GetList order and the first contained one wins, so list
            // order decides ties between overlapping names.
            var targetList = ItemType.GetList().Where(x => x.Name != string.Empty).Select(x => x.Name).ToArray();
            foreach (var target in targetList)
            {
                if (jukyoPlus.Contains(target))
                {
                    var index = jukyoPlus.IndexOf(target) + target.Length;
                    // Only the single character following the first occurrence of the name is
                    // passed to MyUtil.IntParse, so at most one character of the count is read.
                    return index < jukyoPlus.Length ? Common_QuickStd.MyUtil.IntParse(jukyoPlus[index]) : 1;
                }
            }
            return 1;
        }
        /// <summary>
        /// Splits memo text into two parts: index 0 holds the remaining lines joined by "/", index
        /// 1 holds the first loading or unloading line, or "" when there is none.
        /// </summary>
        public static string[] ExtractJukyoCargo(this string jukyo)
        {
            if (jukyo is null) return null;

            // Lines are split on CR and LF with empty ones dropped, and each has a leading bullet
            // and surrounding spaces removed so the exact-text removals below can match.
            var jukyoList = jukyo.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.TrimStart('●').Trim()).ToList();
            jukyoList.Remove("탁송료 변경시 의뢰자에게 요청바랍니다.");
            jukyoList.Remove("오더문의,요금조정은 [의뢰자]만 가능(앱오더) → 콜센터는 오더취소만 가능");
            jukyoList.Remove("중요거래처 문제 생기지 않도록 부탁드립니다.");
            jukyoList.Remove("운임은 기사님께 계좌이체");
            // Removes the first line ending in the reservation word; when none exists Find returns
            // null and Remove does nothing.
            jukyoList.Remove(jukyoList.Find(x => x.EndsWith("예약")));
            // The "jukyo" preference holds a stored memo line that is dropped here too when it is
            // non-blank; List.Remove removes only its first occurrence.
            var firstJukyo = Xamarin.Essentials.Preferences.Get("jukyo", null);
            if (firstJukyo != null && !string.IsNullOrWhiteSpace(firstJukyo)) jukyoList.Remove(firstJukyo);
            var answer = new string[2] { "", "" };
            // The loop breaks right after removing from jukyoList, which keeps the enumeration
            // from continuing over a modified list.
            foreach (var j in jukyoList)
            {
                if (j.StartsWith("상차:") || j.StartsWith("하차:"))
                {
                    answer[1] = j;
                    jukyoList.Remove(j);
                    break;
                }
            }
            answer[0] = string.Join("/", jukyoList);
            return answer;
        }
        /// <summary>
        /// The greedy pattern spans from the first '[' to the last ']', and the result is cut to 3
        /// characters: "x [ABCDE]" gives "ABC". Input without a bracket pair, or null, gives null.
        /// </summary>
        public static string ExtractRiderName(this string srcRiderName)
        {
            if (srcRiderName != null)
            {
                var regex = new System.Text.RegularExpressions.Regex(@"\[(.+)\]");
                var match = regex.Match(srcRiderName);
                if (match.Success)
                {
                    var riderName = match.Value.TrimStart('[').TrimEnd(']');
                    if (riderName.Length > 3)
                        return riderName.Substring(0, 3);
                    else return riderName;
                }
            }
            return null;
        }
        /// <summary>
        /// Keeps the first and last characters around one asterisk, e.g. "Kim" gives "K*m" and "A"
        /// gives "A*A"; blank input gives "".
        /// </summary>
        public static string SetMask(this string source)
        {
            if (string.IsNullOrWhiteSpace(source)) return string.Empty;
            return $"{source.First()}*{source.Last()}";
        }
        /// <summary>
        /// Builds the signature image address from a numeric sequence string; double.Parse throws
        /// when the text is not a number.
        /// </summary>
        public static string GetSignUrl(this string seqNumber)
        {
            var file = @"E" + seqNumber + ".jpg";
            var result = double.Parse(seqNumber) / 3000;
            // Images are grouped in folders of 3000: "7500" gives 7500 / 3000 = 2.5, truncated to
            // 2, times 3000, so folder "/6000" and file "E7500.jpg"; below 3000 the folder is
            // "/0".
            var targetFolder = double.Parse(seqNumber) >= 3000 ? "/" + (Math.Truncate(result) * 3000).ToString() : @"/0";
            return "https://sign.example" + targetFolder + "/" + file;
        }
        /// <summary>
        /// Fills a new customer's memo and ID from stored preferences; isMigrationMode only changes
        /// the memo wording, which includes cust_code either way.
        /// </summary>
        public static void AddCustIdJukyo(this CustTelData cust, bool isMigrationMode = false)
        {
            var cust_code = Xamarin.Essentials.Preferences.Get("cust_code", string.Empty);
            // A comp_code of "0", also the default when the key is missing, falls back to
            // cust_code.
            var comp_code = Xamarin.Essentials.Preferences.Get("comp_code", "0").Equals("0") ? cust_code : Xamarin.Essentials.Preferences.Get("comp_code", "0");
            cust.S메모 = isMigrationMode ? $@"주거래처 이전({cust_code})" : $@"주거래처 생성({cust_code})";
            // The ID is "c", the company code and 4 random characters from the 62-character pool,
            // e.g. comp_code "0" and cust_code "123" give "c123" plus 4 characters.
            cust.S고객아이디 = $"c{comp_code}" + GetRandomString(new Random(), 4);
        }
        /// <summary>
        /// A blank name falls back to siGuDong[2], so the array must have at least 3 entries.
        /// </summary>
        public static string SelectNameOrDong(this string name, string[] siGuDong)
        {
            if (!string.IsNullOrWhiteSpace(name)) return name;
            else return siGuDong[2];
        }
        /// <summary>
        /// Car codes "3" and "4" get 10% of runFee when TruckByTenCode is '1' or '2' and 5%
        /// otherwise; every other code gets 10%. runFee 20000 with code "3" and code '0' gives
        /// 1000.
        /// </summary>
        public static double CalcTruckVanMileage(this string carCode, double runFee)
        {
            if (carCode == "3" || carCode == "4")
            {
                if (AppShell.Instance.VM.EtcCode.TruckByTenCode == '1' ||
                    AppShell.Instance.VM.EtcCode.TruckByTenCode == '2') return runFee * 0.1;
                else return runFee * 0.05;
            }
            else return runFee * 0.1;
        }
        /// <summary>
        /// Only the exact value "M" selects cTotal; every other value, null included, selects
        /// cUtotal.
        /// </summary>
        public static double SelectTotalFee(this string sFast, double cTotal, double cUtotal)
        {
            if (sFast == "M") return cTotal;
            return cUtotal;
        }
        /// <summary>
        /// Derives a status from time since dispatch: under 40 seconds, or when 배차 is null (the
        /// .Value throw is caught and reported), the result is the "viewing" status.
        /// </summary>
        public static string GetStatusByOrderTime(this OrderListData order)
        {
            try
            {
                var timeDiff = DateTime.Now - order.배차!.Value;
                // After 40 seconds the pickup timestamp decides: absent gives the "picking up"
                // status, present gives "delivering".
                if (timeDiff.TotalSeconds >= 40)
                {
                    if (!order.픽업.HasValue) return "픽업중";
                    else return "배송중";
                }
            }
            catch (Exception ex) { Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); }
            return "열람중";
        }
        /// <summary>
        /// Copies order fields one to one into the MyCommon_IsOrder server record; numeric fields
        /// are narrowed with (int) casts and the nullable rider member and rider codes become 0
        /// when absent.
        /// </summary>
        public static Common_QuickStd.MyCommon_IsOrder ToSynetecOrder(this OrderInfoData order)
        {
            var iOrder = new Common_QuickStd.MyCommon_IsOrder
            {
                m_dSeqNo = order.오더번호,
                m_nC_Code = (int)order.고객코드,
                m_sC_Name = order.고객명,
                m_sC_Mobile = order.전화번호,
                m_sC_Dept = order.고객부서명,
                m_sC_Charge = order.고객담당자,
                m_nS_CCode = (int)order.출발지고객코드,
                m_sS_Name = order.출발지고객,
                m_sS_Tel = order.출발지전화번호,
                m_sS_Dept = order.출발지부서명,
                m_sS_Charge = order.출발지담당직위,
                m_sS_SiDo = order.출발지시도,
                m_sS_GuGun = order.출발지군구,
                m_sS_Dong = order.출발지동명,
                m_sS_Ri = order.출발지리,
                m_nS_LON = (int)order.출발지LON,
                m_nS_LAT = (int)order.출발지LAT,
                m_sS_Locaton = order.출발지위치,
                m_nD_CCode = (int)order.도착지고객코드,
                m_sD_Name = order.도착지고객,
                m_sD_Tel = order.도착지전화번호,
                m_sD_Dept = order.도착지부서,
                m_sD_Charge = order.도착지담당자,
                m_sD_SiDo = order.도착지시도,
                m_sD_GuGun = order.도착지군구,
                m_sD_Dong = order.도착지동명,
                m_sD_Ri = order.도착지리,
                m_nD_LON = (int)order.도착지LON,
                m_nD_LAT = (int)order.도착지LAT,
                m_sD_Locaton = order.도착지위치,
                m_nBasicFee = (int)order.기본요금,
                m_nPlusFee = (int)order.추가요금,
                m_nMinusFee = (int)order.할인금액,
                m_nConnFee = (int)order.탁송료,
                m_nTotFee = (int)order.전체금액,
                m_nRiderFee = (int)order.기사금액,
                m_nRiderCharge = (int)order.기사처리비,
                m_sCarKind = order.차량종류,
                m_sFeeGbn = order.요금구분,
                m_sDeliverGbn = order.배송구분,
                m_sFast = order.긴급구분,
                m_sItemType = order.물품종류,
                m_sJukyo = order.메모,
                m_sOrderGbn = order.오더구분,
                m_sCarWeight = order.차중량,
                m_sCarType = order.화물차량종류,
                m_sOrdMemo = order.오더메모,
                m_sNewStatus = order.상태,
                m_sReserveGbn = order.예약구분,
                m_sRsvFreeTime = order.픽업일시,
                m_nReserveFreeDtTime = (int)order.예약해제시간,
                m_dStDtDist = order.출도착거리,
                m_sC_Tel2 = order.전화번호2,
                m_sS_Tel2 = order.출발지전화번호2,
                m_sD_Tel2 = order.도착지전화번호2,
                m_sS_DongCode = order.출발지동코드,
                m_sD_DongCode = order.도착지동코드,
                m_nRiderMCode = (int)order.기사회원사코드.GetValueOrDefault(),
                m_sRiderCcCode = order.기사콜센타코드,
                m_nRiderCode = (int)order.기사코드.GetValueOrDefault(),
                m_sRiderName = order.주선사기사ID,
                m_sRiderTel = order.기사전화,
                m_sRiderCarNum = order.차량번호,
                m_sRiderBusiness = order.기사사업자번호,
                m_sTruckType = order.트럭구분,
                m_sCarTons = order.차량톤수,
                m_sConnGbn = order.탁송구분,
                m_sJustGbn = order.지정여부,
                m_sTaxGbn = order.계산서발행구분,
                m_sTaxType = order.세금계산서구분,
                m_sShareGbn = order.공유여부,
                m_s2ShareGbn = order.공유2차,
                m_sAutoDelay = order.자동대기,
                m_dDeliverDist = order.배차거리,
                m_sDistFeeGbn = order.구간요금사용구분,
                m_dFinishRate = order.오더처리율,
                m_sThisDayDeliver = order.당일택배,
                m_sMilageType = order.마일리지사용구분,
                m_sNoCharge = order.수수료무,
                m_sSmsDeny = order.문자사절,
                m_sSmsTelNo = order.SMS번호,
                m_sDirectInput = order.직접입력구분
            };
            return iOrder;
        }
        /// <summary>
        /// 8 ASCII bytes serve as both DES key and IV for Encrypt and Decrypt; DES needs exactly 8
        /// bytes, so a text of another length makes both methods fail and return null.
        /// </summary>
        private static byte[] Skey = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
        /// <summary>
        /// Uses the 62 letters and digits as the pool.
        /// </summary>
        public static string GetRandomString(Random rnd, int length)
        {
            const string charPool = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
            return GetRandomString(rnd, length, charPool);
        }
        /// <summary>
        /// NextDouble is below 1, so the scaled index always falls within charPool; a length of 0
        /// or less gives "".
        /// </summary>
        public static string GetRandomString(Random rnd, int length, string charPool)
        {
            var sb = new System.Text.StringBuilder();
            while (length-- > 0)
                sb.Append(charPool[(int)(rnd.NextDouble() * charPool.Length)]);
            return sb.ToString();
        }
        /// <summary>
        /// Encodes UTF-8 bytes with DES under the shared key and returns Base64; any failure,
        /// including a null input, is reported to Crashes and gives null.
        /// </summary>
        public static string Encrypt(string p_data)
        {
            try
            {
                var dES = new System.Security.Cryptography.DESCryptoServiceProvider();
                dES.Key = Skey;
                dES.IV = Skey;
                var memoryStream = new System.IO.MemoryStream();
                var cryptoStream =
                    new System.Security.Cryptography.CryptoStream(memoryStream, dES.CreateEncryptor(),
                        System.Security.Cryptography.CryptoStreamMode.Write);
                var data = System.Text.Encoding.UTF8.GetBytes(p_data.ToCharArray());
                cryptoStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the padded last block; reading the stream before it would
                // return truncated output.
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return null;
            }
        }
        /// <summary>
        /// Reverses Encrypt: Base64 to bytes, DES with the same key and IV, then UTF-8 text. Bad
        /// Base64, wrong padding or null input are reported and give null.
        /// </summary>
        public static string Decrypt(string p_data)
        {
            try
            {
                var dES = new System.Security.Cryptography.DESCryptoServiceProvider();
                dES.Key = Skey;
                dES.IV = Skey;
                var memoryStream = new System.IO.MemoryStream();
                var cryptoStream =
                    new System.Security.Cryptography.CryptoStream(memoryStream, dES.CreateDecryptor(),
                        System.Security.Cryptography.CryptoStreamMode.Write);
                var data = Convert.FromBase64String(p_data);
                cryptoStream.Write(data, 0, data.Length);
                cryptoStream.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return null;
            }
        }
        /// <summary>
        /// Filters customers by query x; typed Hangul initial consonants match whole syllable
        /// ranges through a regex on MainText only, otherwise a plain substring search runs over
        /// four fields.
        /// </summary>
        public static IEnumerable<MyCustomer> SearchHan(this IEnumerable<MyCustomer> custList, string x)
        {
            // The three arrays are index-aligned: each initial consonant, the first syllable
            // starting with it, and the code point where its syllable block begins, with one extra
            // entry so j + 1 always exists.
            var hanList = new[] { 'ㄱ', 'ㄲ', 'ㄴ', 'ㄷ', 'ㄸ', 'ㄹ', 'ㅁ', 'ㅂ', 'ㅃ', 'ㅅ', 'ㅆ', 'ㅇ', 'ㅈ', 'ㅉ', 'ㅊ', 'ㅋ', 'ㅌ', 'ㅍ', 'ㅎ' };
            var engList = new[] { "가", "까", "나", "다", "따", "라", "마", "바", "빠", "사", "싸", "아", "자", "짜", "차", "카", "타", "파", "하" };
            var gaList = new[] { 44032, 44620, 45208, 45796, 46384, 46972, 47560, 48148, 48736, 49324, 49912, 50500, 51088, 51676, 52264, 52852, 53440, 54028, 54616, 55204 };
            var pattern = "";
            // A consonant at index j becomes a range from its first syllable to the code point
            // before the next block, e.g. 'ㄴ' gives a range from '나' to the character before '다'.
            // ASCII punctuation becomes "." and anything else is copied as is.
            for (var i = 0; i < x.Length; i++)
            {
                // Characters in this range that are not listed consonants, such as vowels, add
                // nothing to the pattern.
                if (x[i] >= 12593 && x[i] < 44032)
                {
                    for (var j = 0; j < hanList.Length; j++)
                    {
                        if (x[i] == hanList[j])
                            pattern += $@"[{engList[j]}-{(char)(gaList[j + 1] - 1)}]";
                    }
                }
                else if ((x[i] >= 33 && x[i] <= 47) || (x[i] >= 58 && x[i] <= 64) || (x[i] >= 91 && x[i] <= 96) || (x[i] >= 123 && x[i] <= 126))
                    pattern += ".";
                else
                    pattern += x[i].ToString();
            }
            // Brackets can only come from consonant ranges because ASCII '[' and ']' were turned
            // into ".", so this test means x held at least one listed consonant.
            if (pattern.Contains("[") && pattern.Contains("]"))
            {
                return custList.Where(e => System.Text.RegularExpressions.Regex.IsMatch(e.MainText, pattern));
            }
            else return custList.Where(e => e.MainText.Contains(x) || e.SubText.Contains(x) || e.TelNumber?.Contains(x) == true || e.ChargeName?.Contains(x) == true);
        }
        /// <summary>
        /// True when any character falls in the range SearchHan treats as consonant input; an empty
        /// text gives false.
        /// </summary>
        public static bool IsHangulChosung(string text)
        {
            bool result = false;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] >= 12593 && text[i] < 44032)
                {
                    result = true;
                }
            }
            return result;
        }
    }
}

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// Address search response: matched documents plus paging metadata. The null! initialisers only
    /// silence nullable warnings; properties stay null until set.
    /// </summary>
    public class AddressData
    {
        [Newtonsoft.Json.JsonProperty("documents")]
        public List<AddressDataDocument> Documents { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("meta")]
        public AddressDataMeta Meta { get; set; } = null!;
    }
    /// <summary>
    /// One search hit with its lot-number and road address forms and coordinates, which arrive as
    /// strings.
    /// </summary>
    public class AddressDataDocument
    {
        [Newtonsoft.Json.JsonProperty("address")]
        public AddressDataAddress Address { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("address_name")]
        public string AddressName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("address_type")]
        public string AddressType { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("road_address")]
        public AddressDataRoadAddress RoadAddress { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("x")]
        public string X { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("y")]
        public string Y { get; set; } = null!;
    }
    /// <summary>
    /// Paging data: IsEnd marks the last page, and the two counts give the pageable and total
    /// number of hits.
    /// </summary>
    public class AddressDataMeta
    {
        [Newtonsoft.Json.JsonProperty("is_end")]
        public bool IsEnd { get; set; }
        [Newtonsoft.Json.JsonProperty("pageable_count")]
        public int PageableCount { get; set; }
        [Newtonsoft.Json.JsonProperty("total_count")]
        public int TotalCount { get; set; }
    }
    /// <summary>
    /// Lot-number address split into region levels and main and sub numbers, with region codes kept
    /// as strings.
    /// </summary>
    public class AddressDataAddress
    {
        [Newtonsoft.Json.JsonProperty("address_name")]
        public string AddressName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("b_code")]
        public string BCode { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("h_code")]
        public string HCode { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("main_address_no")]
        public string MainAddressNo { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("mountain_yn")]
        public string MountainYn { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_1depth_name")]
        public string Region1depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_2depth_name")]
        public string Region2depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_3depth_h_name")]
        public string Region3depthHName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_3depth_name")]
        public string Region3depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("sub_address_no")]
        public string SubAddressNo { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("x")]
        public string X { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("y")]
        public string Y { get; set; } = null!;
    }
    /// <summary>
    /// Road-name address with building numbers, underground flag and postal zone, all kept as
    /// strings.
    /// </summary>
    public class AddressDataRoadAddress
    {
        [Newtonsoft.Json.JsonProperty("address_name")]
        public string AddressName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("building_name")]
        public string BuildingName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("main_building_no")]
        public string MainBuildingNo { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_1depth_name")]
        public string Region1depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_2depth_name")]
        public string Region2depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("region_3depth_name")]
        public string Region3depthName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("road_name")]
        public string RoadName { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("sub_building_no")]
        public string SubBuildingNo { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("underground_yn")]
        public string UndergroundYn { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("x")]
        public string X { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("y")]
        public string Y { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("zone_no")]
        public string ZoneNo { get; set; } = null!;
    }
    /// <summary>
    /// No JSON attributes, so serialisation uses the property names themselves.
    /// </summary>
    public class BankCodeData
    {
        public string BankCode { get; set; } = null!;
        public string BankName { get; set; } = null!;
    }
    /// <summary>
    /// Status envelope of server calls, carrying both string and numeric status and result fields;
    /// the "out_ok" key maps to SOutOk.
    /// </summary>
    public class BaseData
    {
        [Newtonsoft.Json.JsonProperty("sStatus")]
        public string SStatus { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("nStatus")]
        public int NStatus { get; set; }
        [Newtonsoft.Json.JsonProperty("sResult")]
        public string SResult { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("nResult")]
        public int NResult { get; set; }
        [Newtonsoft.Json.JsonProperty("sMessage")]
        public string SMessage { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("sError")]
        public string SError { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("out_ok")]
        public string SOutOk { get; set; } = null!;
    }
    /// <summary>
    /// Generic envelope whose Data is deserialised as T; Error stays an untyped object, so callers
    /// must inspect its shape themselves.
    /// </summary>
    public class BaseResponse<T>
    {
        [Newtonsoft.Json.JsonProperty("status")]
        public string Status { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("data")]
        public T Data { get; set; } = default!;
        [Newtonsoft.Json.JsonProperty("errorCode")]
        public int ErrorCode { get; set; }
        [Newtonsoft.Json.JsonProperty("error")]
        public object Error { get; set; } = null!;

    }
    /// <summary>
    /// Single-card response wrapper with a numeric code and message.
    /// </summary>
    public class CardDataRoot
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public int Code { get; set; }
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("response")]
        public CardData Response { get; set; } = null!;
    }
    /// <summary>
    /// Same wrapper as CardDataRoot but with a list of cards in Response.
    /// </summary>
    public class CardDataListRoot
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public int Code { get; set; }
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("response")]
        public List<CardData> Response { get; set; } = null!;
    }
    /// <summary>
    /// The wire keys differ from the property names (customer_uid to CardKey, customer_postcode to
    /// CardEndNumber), so renaming a property must keep its attribute.
    /// </summary>
    public class CardData
    {
        [Newtonsoft.Json.JsonProperty("customer_uid")]
        public string CardKey { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("card_name")]
        public string CardCompany { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("card_number")]
        public string CardNumber { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("customer_name")]
        public string CardAlias { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("customer_postcode")]
        public string CardEndNumber { get; set; } = null!;
        /// <summary>
        /// Local-only flag, never read from or written to JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsDefault { get; set; }
    }
    /// <summary>
    /// Pairs a newly registered card with a recovery flag; it has no JSON attributes.
    /// </summary>
    public class CardDataRegisted
    {
        public CardData NewCard { get; set; }
        public bool IsRecovery { get; set; }
    }
    /// <summary>
    /// Token response wrapper with a numeric code and message.
    /// </summary>
    public class CardTokenRoot
    {
        [Newtonsoft.Json.JsonProperty("code")]
        public int Code { get; set; }
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("response")]
        public CardToken Response { get; set; } = null!;
    }
    /// <summary>
    /// Token with its issue and expiry moments as integers, as sent by the server.
    /// </summary>
    public class CardToken
    {
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("now")]
        public int Now { get; set; }
        [Newtonsoft.Json.JsonProperty("expired_at")]
        public int ExpiredAt { get; set; }
    }

    /// <summary>
    /// Fee response: status fields plus a single fee object under "dtResult".
    /// </summary>
    public class CargoFeeRoot
    {
        [Newtonsoft.Json.JsonProperty("sStatus")]
        public string SStatus { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("nStatus")]
        public int NStatus { get; set; }
        [Newtonsoft.Json.JsonProperty("sMessage")]
        public string SMessage { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("dtResult")]
        public CargoFeeData DtResult { get; set; } = null!;
    }

    /// <summary>
    /// Fee quote for a distance and vehicle weight and type, with base, extra and total fee as
    /// integers.
    /// </summary>
    public class CargoFeeData
    {
        [Newtonsoft.Json.JsonProperty("distance")]
        public double Distance { get; set; }
        [Newtonsoft.Json.JsonProperty("vehicleWeight")]
        public string VehicleWeight { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("vehicleType")]
        public string VehicleType { get; set; } = null!;
        [Newtonsoft.Json.JsonProperty("fee")]
        public int Fee { get; set; }
        [Newtonsoft.Json.JsonProperty("feePlus")]
        public int FeePlus { get; set; }
        [Newtonsoft.Json.JsonProperty("feeTotal")]
        public int FeeTotal { get; set; }
    }
}
