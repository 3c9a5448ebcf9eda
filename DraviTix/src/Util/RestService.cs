/*
 * Gives the app one object for all of its HTTP traffic through one HttpClient. That traffic covers
 * customer, company and order calls to two dispatch servers, Kakao local search, a code-mapping
 * server, a cargo-fee service, a call-rider service and a card payment API. Most public methods
 * build a query string with SetParam, or a JSON or multipart body, send it through the generic
 * Request<T>, and reduce the deserialized root object to a plain result. Failure comes back as
 * null, false, 0, an empty collection or a zero tuple, and the reason is left in the sErrorMsg
 * field and, in some methods, in eResultCode. Both fields are read after a call and are
 * overwritten by the next one. Payment methods first call GetTokenByIamport, which caches its
 * token on the instance until it expires.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using System.Net;
using System.Net.Http;
using DraviTix.Util.JsonModel;
using System.Text;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using DraviTix.ETC;
using DraviTix.Model;
using System.Collections.Generic;
using System.Linq;
using Plugin.CloudFirestore;
using Common_QuickStd;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using Connectivity = Xamarin.Essentials.Connectivity;
using DraviTix.Configuration;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Serialization;
using System.Text.RegularExpressions;
using System.Data;

namespace DraviTix.Util
{
    /// <summary>
    /// GetRealMileage calls through App.RestService rather than through this. Because results and
    /// errors are kept in instance fields, two calls running at once on one instance can overwrite
    /// each other's sErrorMsg and eResultCode.
    /// </summary>
    public class RestService
    {
        /// <summary>
        /// One HttpClient for the life of the instance, shared by every request method here.
        /// SendSlack posts through MyHttp instead.
        /// </summary>
        readonly HttpClient client;
        const int DEFAULT_TIMEOUT_SECONDS = 30;
        /// <summary>
        /// Counts calls to Request that pass the connectivity check, whether or not they later
        /// fail.
        /// </summary>
        int nRequestCount; // API 연결 진입 횟수
        /// <summary>
        /// Set only by some methods, such as GetMainInfo, GetSubList and GetCardList. The others
        /// leave whatever an earlier call wrote, so it is meaningful only right after one of those
        /// methods.
        /// </summary>
        public EResultCode eResultCode;
        /// <summary>
        /// Holds the last failure text. A successful call does not clear it, so a message can
        /// outlive the call that set it.
        /// </summary>
        public string sErrorMsg;

        /// <summary>
        /// Base URLs for the dispatch servers, the mapping server, cargo fee, call-rider and the
        /// payment token request.
        /// </summary>
        private UrlConfig urlConfig;
        /// <summary>
        /// Payment access token. It is null until GetTokenByIamport first succeeds, and it is
        /// replaced whenever it has expired.
        /// </summary>
        private CardToken tokenIamport;

        /// <summary>
        /// urlConfig is read from App.ConfigManager once, here, so App.ConfigManager must be set
        /// before the first RestService is built. A later replacement of its MyUrl is not seen by
        /// this instance.
        /// </summary>
        public RestService()
        {
            client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_SECONDS);
            urlConfig = App.ConfigManager.MyUrl;
        }

        /// <summary>
        /// Sends one request and, on a 2xx status, deserializes the body text as T with the given
        /// Newtonsoft settings; null settings use the defaults. The url passes through
        /// SettingsFile.MapHost before it becomes the Uri, while the header rules below test the
        /// url as given. headerKeys are added after the automatic header, and httpContent is sent
        /// as the body when given. The wrappers treat a null result as failure.
        /// </summary>
        public async Task<T> Request<T>(HttpMethod method, string url,
            Dictionary<string, string> headerKeys = null, HttpContent httpContent = null,
            int timeout = DEFAULT_TIMEOUT_SECONDS, JsonSerializerSettings setting = null)
        {
            // Checked before nRequestCount goes up and before the Uri is parsed, so offline calls
            // don't count as requests.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                sErrorMsg = "인터넷 연결을 확인 바랍니다.";
                // Nothing is sent. Most wrappers turn this null into their own failure value and
                // overwrite this message with their generic network text.
                return default(T);
            }

            nRequestCount++;
            var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(SettingsFile.MapHost(url)),
                Content = httpContent
            };
            try
            {
                // Auth headers are picked by URL prefix: the sToken for the two dispatch servers,
                // the Kakao key for Kakao local search. Any other host gets only the headerKeys
                // passed in.
                if (url.StartsWith(urlConfig.JalmenexNetwork) || url.StartsWith(urlConfig.KoreaNetwork))
                {
                    request.Headers.Add("sToken", Defined.SYNETEC_HEADER["sToken"]);
                }
                else if (url.StartsWith("https://dapi.kakao.com/v2/local"))
                {
                    request.Headers.Add("Authorization", Defined.KAKAO_HEADER["Authorization"]);
                }

                if (headerKeys != null)
                {
                    foreach (var item in headerKeys)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                }

                HttpResponseMessage response;
                // The default timeout relies on client.Timeout alone. Any other value uses its own
                // cancellation token, which also stays bound by the client's 30 seconds, so a
                // longer timeout cannot go past 30.
                if (timeout == DEFAULT_TIMEOUT_SECONDS)
                {
                    response = await client.SendAsync(request);
                }
                else
                {
                    // GetEnvFeeWeight passes 10 and GetConvertedCustCodeAll passes 5, so those
                    // calls take this path. The source is disposed only after SendAsync has
                    // finished or thrown.
                    using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                    {
                        response = await client.SendAsync(request, cts.Token);
                    }
                }

                // A non-2xx status does not throw. The body is not read, and only the reason
                // phrase and the numeric code are kept.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // A body that deserializes to null also gives null. Callers treat that the
                    // same as a network failure.
                    return JsonConvert.DeserializeObject<T>(json, setting);
                }
                else
                {
                    // For example, a 404 with the reason phrase "Not Found" gives "Not
                    // Found(404)", the exact text GetCardList compares against. Most wrappers then
                    // overwrite this with their own generic message.
                    sErrorMsg = $"{response.ReasonPhrase}({(int)response.StatusCode})";
                }
            }
            catch (TaskCanceledException)
            {
                // The client Timeout and the per-call token both end a send with
                // TaskCanceledException, so both kinds of timeout share this message.
                sErrorMsg = "요청시간이 지연되어 에러가 발생했습니다.";
            }
            catch (UriFormatException)
            {
                sErrorMsg = "요청 주소가 올바르지 않습니다.";
            }
            catch (HttpRequestException)
            {
                sErrorMsg = "인터넷 연결을 확인 바랍니다.";
            }
            catch (JsonReaderException)
            {
                // Only malformed JSON text lands here. Well-formed JSON that doesn't fit T throws
                // JsonSerializationException and gets the generic message below.
                sErrorMsg = "잘못된 파싱 결과 입니다.";
            }
            catch (Exception)
            {
                // Anything else ends here, including a FormatException from Headers.Add for a bad
                // header name or value.
                sErrorMsg = "서버와의 통신중에 예외가 발생하였습니다.";
            }

            // Every failure path returns default(T) and leaves a message in sErrorMsg, which the
            // shared instance overwrites on the next call.
            return default(T);
        }

        /// <summary>
        /// Joins the pairs as key=value&amp; after url, which must already end in "?". Values are
        /// not encoded here, so callers must UrlEncode any free text. A trailing '+' is cut from
        /// each value, and a null value becomes "key=".
        /// </summary>
        public string SetParam(string url, Dictionary<string, string> param)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            foreach (var item in param)
            {
                // Example: url "x?" with {nCustCode: "5", sFrom: null} gives
                // "x?nCustCode=5&sFrom=&", which is trimmed to "x?nCustCode=5&sFrom=".
                // HttpUtility.UrlEncode writes spaces as '+', so the TrimEnd also drops trailing
                // spaces from encoded values: "a b " is encoded as "a+b+" and sent as "a+b".
                builder.Append(item.Key + "=" + item.Value?.TrimEnd('+') + "&");
            }
            // An empty dictionary returns url unchanged, still ending in "?".
            return builder.ToString().TrimEnd('&');
        }

        /// <summary>
        /// Looks up every customer row tied to a phone number, and telNumber goes into the query
        /// unencoded. The returned sequence is a deferred LINQ query over ListClass, so the filter
        /// and the sort run each time the caller enumerates it. When the server sends no list,
        /// NotFound gives an empty sequence and any other status is copied into sErrorMsg.
        /// </summary>
        public async Task<IEnumerable<CustTelData>> GetMainNSubListByTelNum(string telNumber)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/GetMainNSubListByTelNum?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sTelNum", telNumber }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<CustTelDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.ListClass != null)
                {
                    // Only active entries are kept, and IDs starting with "c" are skipped. An
                    // empty result means nothing matched, and null means an error.
                    return rData.ListClass.Where(x => x.S사용여부 == "Y"
                        && (x.S고객아이디 == null || !x.S고객아이디.StartsWith("c"))
                    ).OrderBy(x => x.N고객코드);
                }
                else if (rData.SStatus == "NotFound")
                {
                    return Enumerable.Empty<CustTelData>();
                }
                else
                {
                    // The raw server status, not a translated message, becomes the error text.
                    sErrorMsg = rData.SStatus;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Unlike the phone lookup, this sets eResultCode on every path (OK, NODATA, API_ERROR,
        /// NETWORK_ERROR), so callers can branch on the code instead of the message. Only the first
        /// row of DtResult is returned, even if the server sends more.
        /// </summary>
        public async Task<CustCodeData> GetMainInfo(string custCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/GetMainInfoByCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<CustCodeDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    eResultCode = EResultCode.OK;
                    // An OK status is assumed to come with at least one row.
                    return rData.DtResult[0];
                }
                else if (rData.SStatus == "NotFound")
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "고객 데이터 없음";
                }
                else
                {
                    eResultCode = EResultCode.API_ERROR;
                    sErrorMsg = "API 에러";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Saves a customer as query parameters on a POST with no body, so the whole record travels
        /// in the URL. Free-text fields are UrlEncoded, while codes, phone numbers, region names,
        /// the dealing type and the customer ID go in as they are. A blank name is replaced by the
        /// dong name, and that fallback is not encoded. Numbers use ToString() in the current
        /// culture.
        /// </summary>
        public async Task<string> SaveMainInfo(CustTelData custInfo)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/SaveMainInfo?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sUseGbn", custInfo.S사용여부 },
                { "nCustCode", custInfo.N고객코드.ToString() },
                { "sCustName", string.IsNullOrWhiteSpace(custInfo.S고객명) ? custInfo.S동명 : System.Web.HttpUtility.UrlEncode(custInfo.S고객명) },
                { "sTelNo", custInfo.S전화번호 },
                { "sTelNo2", custInfo.S전화번호2 },
                { "sBasicDong", custInfo.S기준동명 },
                { "sDept", System.Web.HttpUtility.UrlEncode(custInfo.S부서명) },
                { "sCharge", System.Web.HttpUtility.UrlEncode(custInfo.S담당직위) },
                { "sLocation", System.Web.HttpUtility.UrlEncode(custInfo.S상세위치.CheckNewLineCharacter()) },
                { "nLON", custInfo.NLON.ToString() },
                { "nLAT", custInfo.NLAT.ToString() },
                { "sSiDo", custInfo.S시도명 },
                { "sGunGu", custInfo.S군구명 },
                { "sDong", custInfo.S동명 },
                { "sRi", custInfo.S리명 },
                { "nCompCode",custInfo.N거래처코드.ToString() },
                { "sDealType",custInfo.S거래구분 },
                { "sJukyo", System.Web.HttpUtility.UrlEncode(custInfo.S메인적요) },
                { "sMemo", System.Web.HttpUtility.UrlEncode(custInfo.S메모) },
                { "sEtc1", System.Web.HttpUtility.UrlEncode(custInfo.S기타1) },
                { "sCustID", custInfo.S고객아이디 },
                { "sRegistGbn", "7" },
                { "sRegister", "주서버" }
            };

                // Success is judged only by a non-null SCustCode in the reply, which is returned
                // as the result.
                string reqUrl = SetParam(url, param);
            var rData = await Request<CustSaveMainData>(HttpMethod.Post, reqUrl);
            if (rData != null)
            {
                if (rData.SCustCode != null)
                {
                    return rData.SCustCode;
                }
                else
                {
                    // The server's own status is not kept here, unlike in SaveMainInfoByClass.
                    sErrorMsg = "알수없는 에러 발생!";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        // CustCodeData 입력정보로 저장하기
        public async Task<string> SaveMainInfoByClass(CustCodeData custData)
        {
            // Sends the same save to the same endpoint as SaveMainInfo, but as a JSON body built
            // from a CustMainClass, with nothing in the query string. The try/catch wraps
            // everything because building that object can throw. int.Parse of 할인액구분 or 마일리지구분
            // fails on a null or non-numeric string, and an (int) cast of a null nullable value
            // throws. Any such exception is reported through SendSlack and returned as null with
            // ex.Message in sErrorMsg.
            try
            {
                string url = $"{urlConfig.JalmenexNetwork}/Synetec/CustomerMng/CustomerMng/SaveMainInfo?";

                // Several fields are fixed rather than copied: 군구코드, 동코드, 영업기사 and 등급 are 0, and
                // 수정자명 is filled from 등록자. 거래처번호 is the only field that falls back to 0 when it is
                // missing.
                HttpContent httpContent = new StringContent(
                    JsonConvert.SerializeObject(new CustMainClass
                    {
                        고객코드 = (int)custData.고객코드,
                        회원사코드 = (int)custData.회원사코드,
                        콜센타코드 = custData.콜센타코드,
                        거래처번호 = (int?)custData.거래처번호 ?? 0,
                        고객구분 = custData.고객구분,
                        고객명 = custData.고객명,
                        전화번호 = custData.전화번호,
                        부서명 = custData.부서명,
                        담당직위 = custData.담당직위,
                        문자사절 = custData.문자사절,
                        TTS사절 = custData.TTS사절,
                        동이름 = custData.동이름,
                        기준동명 = custData.기준동명,
                        상세위치 = custData.상세위치,
                        할인액구분 = int.Parse(custData.할인액구분),
                        할인액 = (decimal)custData.할인액,
                        거래구분 = custData.거래구분,
                        적요 = custData.적요,
                        등록구분 = custData.등록구분,
                        등록자 = custData.등록자,
                        LON = (int)custData.LON,
                        LAT = (int)custData.LAT,
                        군구코드 = 0,
                        동코드 = 0,
                        메모 = custData.메모,
                        할인액타입 = custData.할인액타입,
                        영업기사 = 0,
                        마일리지구분 = int.Parse(custData.마일리지구분),
                        마일리지 = (int)custData.마일리지,
                        협력사 = custData.협력사,
                        요금구분 = custData.요금구분,
                        전화번호2 = custData.전화번호2,
                        시도명 = custData.시도명,
                        군구명 = custData.군구명,
                        리명 = custData.리명,
                        사용여부 = custData.사용여부,
                        팩스번호 = custData.팩스번호,
                        이메일 = custData.이메일,
                        고객아이디 = custData.고객아이디,
                        고객비번 = custData.고객비번,
                        기타1 = custData.기타1,
                        기본마일리지 = (int)custData.기본마일리지,
                        좌표수정 = custData.좌표수정,
                        해피콜 = custData.해피콜,
                        잔액구분 = custData.잔액구분,
                        자동공유구분 = custData.자동공유구분,
                        퀵화물고객구분 = custData.퀵화물고객구분,
                        인터넷조회시작일 = custData.인터넷조회시작일,
                        수정자명 = custData.등록자,
                        등급 = 0
                    }), Encoding.UTF8, "application/json");

                // No headerKeys are passed, because the JalmenexNetwork prefix makes Request add
                // the sToken header.
                var rData = await Request<CustSaveMainData>(HttpMethod.Post, url, httpContent: httpContent);
                if (rData != null)
                {
                    if (rData.SCustCode != null)
                    {
                        return rData.SCustCode;
                    }
                    else
                    {
                        // Both the status and OutOk go into the message. For example, status
                        // "Fail" with OutOk "-1" gives "Fail(-1)".
                        sErrorMsg = $"{rData.SStatus}({rData.OutOk})";
                    }
                }
                else
                {
                    sErrorMsg = "서버와의 통신중 에러 발생!";
                }
                return null;
            }
            catch (Exception ex)
            {
                // SendSlack's title defaults to this method's name through CallerMemberName. The
                // post runs in the background, so this returns at once.
                SendSlack("고객정보 상시 업데이트 예외발생", ex.Message);
                sErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the whole DtResult for a customer code without filtering, and sets eResultCode
        /// in the same four ways as GetMainInfo. Both methods read the CustCodeDataRoot reply type.
        /// </summary>
        public async Task<IEnumerable<CustCodeData>> GetSubList(string custCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/GetSubListByCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<CustCodeDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    eResultCode = EResultCode.OK;
                    return rData.DtResult;
                }
                else if (rData.SStatus == "NotFound")
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "고객 데이터 없음";
                }
                else
                {
                    eResultCode = EResultCode.API_ERROR;
                    sErrorMsg = "API 에러";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Member code, customer code and phone number are read from AppShell.Instance.VM at call
        /// time, so the VM has to hold the current customer before this runs. Only the three
        /// arguments are UrlEncoded. On OK the server's SMessage is returned, and any other status
        /// gets a generic message.
        /// </summary>
        public async Task<string> SaveSubInfo(string custName, string deptName, string chargeName)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/SaveSubInfo?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nTernNum", AppShell.Instance.VM.SubMemberCode },
                { "nCustCode", AppShell.Instance.VM.CustCode },
                { "sCustName", System.Web.HttpUtility.UrlEncode(custName) },
                { "sChargeTelNo", AppShell.Instance.VM.TelNumber },
                { "sDeptName", System.Web.HttpUtility.UrlEncode(deptName) },
                { "sChargeName", System.Web.HttpUtility.UrlEncode(chargeName) }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<CustSaveSubData>(HttpMethod.Post, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    return rData.SMessage;
                }
                else
                {
                    sErrorMsg = "알수없는 에러 발생!";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Sends HTTP DELETE with the sub number in the query. The reply uses CustSaveSubData, as
        /// in SaveSubInfo, and only SStatus OK counts as success.
        /// </summary>
        public async Task<bool> DeleteSubInfo(string subCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustomerMng/DeleteSubByNum?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nSubNum", subCode }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<CustSaveSubData>(HttpMethod.Delete, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    return true;
                }
                else
                {
                    sErrorMsg = "알수없는 에러 발생!";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return false;
        }

        #region Company Info

        /// <summary>
        /// Only the first row is returned. A present DtResult is taken to hold at least one row,
        /// since First() throws on an empty sequence and nothing here catches it.
        /// </summary>
        public async Task<CompInfoData> GetCompInfo(string compCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/GetCompInfoDetailByCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sCompCode", compCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<CompInfoDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult.First();
                }
                else
                {
                    sErrorMsg = "거래처정보 데이터 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return null;
        }

        /// <summary>
        /// Returns every row of DtResult. When the server sends none, it returns null with a
        /// message.
        /// </summary>
        public async Task<IEnumerable<CompInfoVeryDetailData>> GetCompInfoVeryDetail(string compCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/GetCompInfoVeryDetailByCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sCompCode", compCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<CompInfoVeryDetailDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult;
                }
                else
                {
                    sErrorMsg = "거래처소속 고객데이터 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return null;
        }

        /// <summary>
        /// Returns the Data array as sent, which may be empty. Only a missing array counts as no
        /// data.
        /// </summary>
        public async Task<string[]> GetCompDeptList(string compCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/GetCompDeptListByCompCode?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sCompCode", compCode }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<CompDeptData>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.Data != null)
                {
                    return  rData.Data;
                }
                else
                {
                    sErrorMsg = "부서목록 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }
        #endregion

        #region  IVolve Stuff

        /// <summary>
        /// Posts a whole order row as JSON. Newtonsoft writes a DataTable as an array of objects,
        /// one per row, with the column names as keys. The JalmenexNetwork prefix makes Request add
        /// sToken. Success needs both SStatus OK and an SMessage other than "0", and that SMessage
        /// is returned as the order number text.
        /// </summary>
        public async Task<string> InsertOrderToday(DataTable dtSave)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/InsertOrderTodayByPureTable";

            HttpContent httpContent = new StringContent(
                JsonConvert.SerializeObject(dtSave, Newtonsoft.Json.Formatting.Indented), Encoding.UTF8, "application/json");

            var rData = await Request<BaseData>(HttpMethod.Post, url, httpContent: httpContent);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    // An OK reply with order number "0" means nothing was inserted, so it is
                    // reported as an error.
                    if (rData.SMessage != "0")
                    {
                        return rData.SMessage;
                    }
                    else
                    {
                        // Example: status OK with SMessage "0" gives "OK(오더번호:0)".
                        sErrorMsg = $"{rData.SStatus}(오더번호:{rData.SMessage})";
                    }
                }
                else
                {
                    // Any other status is shown with its numeric NStatus, so status "Fail" with
                    // NStatus 3 gives "Fail(3)".
                    sErrorMsg = $"{rData.SStatus}({rData.NStatus})";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Same body format as InsertOrderToday, but success is only SStatus OK and no message is
        /// checked. ChangeOrderStatus builds its table for this method.
        /// </summary>
        public async Task<bool> UpdateOrderToday(DataTable dtSave)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/UpdateOrderTodayByPureTable";

            HttpContent httpContent = new StringContent(
                JsonConvert.SerializeObject(dtSave, Newtonsoft.Json.Formatting.Indented), Encoding.UTF8, "application/json");

            var rData = await Request<BaseData>(HttpMethod.Post, url, httpContent: httpContent);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    return true;
                }
                else
                {
                    sErrorMsg = $"{rData.SStatus}({rData.NStatus})";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return false;
        }

        /// <summary>
        /// nOrderTgbn is "1" when isOrderToday is true and "3" otherwise. The reply's counts choose
        /// the result: any row returns the first one, and no rows but some columns returns an empty
        /// OrderInfoData, so callers can tell a vanished order from a failure. No rows and no
        /// columns falls through to the network message, the same as a null reply.
        /// </summary>
        public async Task<OrderInfoData> GetOrderInfo(string seqNumber, bool isOrderToday)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetOrderInfoBySeqNo?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "dSeqNo", seqNumber },
                { "nOrderTgbn", isOrderToday ? "1" : "3" }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderInfoRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.NRowCount > 0)
                {
                    return rData.DtResult[0];
                }
                else if (rData.NColCount > 0)
                {
                    // 오더정보가 삭제된 경우 500테이블에서 못 가져옴
                    return new OrderInfoData();
                }
            }
            sErrorMsg = "서버와의 통신중 에러 발생!";
            return null;
        }

        /// <summary>
        /// The sequence number is sent as dSeqNo without encoding, and only the first row of the
        /// reply is used.
        /// </summary>
        public async Task<OrderInfoExtData> GetOrderInfoExt(string seqNumber)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetOrderInfoExt?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "dSeqNo", seqNumber }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderInfoExtRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult[0];
                }
                else
                {
                    sErrorMsg = "오더정보 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return null;
        }

        /// <summary>
        /// Looks up one rider's position. The first row of DtResult is returned, and any further
        /// rows are ignored.
        /// </summary>
        public async Task<RiderPosData> GetRiderPosition(string riderCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/BasicInfo/DriverMng/GetRiderPosition?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nRiderCode", riderCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<RiderPosDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult[0];
                }
                else
                {
                    sErrorMsg = "기사정보 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return null;
        }

        /// <summary>
        /// sStatus is fixed to "12" and no customer is sent, so the server picks the rows. On
        /// success eResultCode is left as it was; only NODATA and NETWORK_ERROR are set here.
        /// </summary>
        public async Task<IEnumerable<OrderTodayData>> GetOrderTodayStatusSome()
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetOrderToday_StatusSome?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sStatus", "12" }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderTodayRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult;
                }
                else
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// GetRealMileage sums credit orders from this list, so when the split-order filter below
        /// applies it also changes that sum. The filtered result is a deferred Where query over
        /// DtResult.
        /// </summary>
        public async Task<IEnumerable<OrderListData>> GetCustOrderToday(string custCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetCustOrderToday_ByCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderListRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    // Split orders (status 11 with "분할" in 적요) are hidden only when the user's
                    // Etc1 contains "분할".
                    if (AppShell.Instance.VM.Etc1?.Contains("분할") == true)
                    {
                        // 실시간 콜에선 분할오더 제외하도록 함
                        return rData.DtResult.Where(x => !(x.상태 == "11" && x.적요?.Contains("분할") == true));
                    }
                    return rData.DtResult;
                }
                else
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Same result shape and split-order filter as GetCustOrderToday, sent to the company
        /// endpoint with the same nCustCode parameter.
        /// </summary>
        public async Task<IEnumerable<OrderListData>> GetCompOrderToday(string custCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetCompOrderToday_ByCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderListRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    if (AppShell.Instance.VM.Etc1?.Contains("분할") == true)
                    {
                        // 실시간 콜에선 분할오더 제외하도록 함
                        return rData.DtResult.Where(x => !(x.상태 == "11" && x.적요?.Contains("분할") == true));
                    }
                    return rData.DtResult;
                }
                else
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Orders in a date range. No eResultCode is set on any path here, unlike the today lists.
        /// The dates are sent in whatever string form the caller gives.
        /// </summary>
        public async Task<IEnumerable<OrderListData>> GetCustOrderFromTo(string custCode, string fromDate, string toDate)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Order/RcptState/GetCustOrderFromTo_ByCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode },
                { "sFrom", fromDate },
                { "sTo", toDate }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderListRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult;
                }
                else
                {
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// GetCustMileageList builds its earned rows from this. A null here leaves that list with
        /// deduction rows only.
        /// </summary>
        public async Task<IEnumerable<OrderCustCalcData>> GetCustCalc(string custCode, string fromDate, string toDate)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CalcMng/CustomerCalc/GetCustomerCalc?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode },
                { "sFrom", fromDate },
                { "sTo", toDate }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderCustCalcRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult;
                }
                else
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// payGbn is added only when it is not null, so an empty string still goes out as
        /// "sPayGbn=". deptName is not encoded, so SetParam places it in the URL as given.
        /// </summary>
        public async Task<IEnumerable<OrderCompCalcData>> GetCompCalc(string compCode, string deptName, 
            string fromDate, string toDate, string payGbn = null)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CalcMng/CompanyCalc/GetCompCalcDetail?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCompCode", compCode },
                { "sDeptName", deptName },
                { "sFrom", fromDate },
                { "sTo", toDate }
            };
            if (!(payGbn is null))
            {
                param.Add("sPayGbn", payGbn);
            }
            string reqUrl = SetParam(url, param);
            var jsonSetting = new Newtonsoft.Json.JsonSerializerSettings();
            // The server sends dates as yyyyMMdd.
            jsonSetting.DateFormatString = "yyyyMMdd"; // datetime format parsing
            var rData = await Request<OrderCompCalcRoot>(HttpMethod.Get, reqUrl, setting: jsonSetting);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult;
                }
                else
                {
                    eResultCode = EResultCode.NODATA;
                    sErrorMsg = "오더내역 없음";
                }
            }
            else
            {
                eResultCode = EResultCode.NETWORK_ERROR;
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Takes the company name rather than a code and parses dates with the default settings.
        /// Only the first summary row is returned.
        /// </summary>
        public async Task<OrderCompSummaryData> GetCreditCompSummary(string compName, string deptName,
            string fromDate, string toDate, string payGbn = null)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CalcMng/CompanyCalc/GetCreditCompSummary?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "sCompName", compName },
                { "sDeptName", deptName },
                { "sFrom", fromDate },
                { "sTo", toDate }
            };
            if (!(payGbn is null))
            {
                param.Add("sPayGbn", payGbn);
            }
            string reqUrl = SetParam(url, param);
            var rData = await Request<OrderCompSummaryDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.DtResult != null)
                {
                    return rData.DtResult.First();
                }
                else
                {
                    sErrorMsg = "거래처 정산리스트 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// Never returns null: a failed request or a missing DtResult gives an empty collection.
        /// Failure then shows only in sErrorMsg, which a success does not clear.
        /// </summary>
        public async Task<ObservableCollection<MyCustomer>> GetStartDestList(string custCode, int page = 1)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/GetStDtListByCustOrCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustOrCompCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var dtResult = new ObservableCollection<MyCustomer>();
            var rData = await Request<StartDestDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null && rData.DtResult != null)
            {
                // Each kept row becomes a MyCustomer. 상세위치 goes through ToAddress for the display
                // line and through ToLocation for AddressDetail.
                foreach (var item in rData.DtResult.Where(x => x.사용구분 == "Y").OrderBy(x => x.고객명))
                {
                    dtResult.Add(new MyCustomer
                    {
                        MainText = item.고객명,
                        SubText = item.상세위치.ToAddress(),
                        CustCode = item.고객코드.ToString(),
                        CustName = item.고객명,
                        DeptName = item.부서명,
                        ChargeName = item.담당직위,
                        TelNumber = item.전화번호,
                        Dong = item.기준동,
                        AddressDetail = item.상세위치.ToLocation()
                    });
                }
            }
            return dtResult;
        }

        /// <summary>
        /// Adds newCustCode to myCustCode's start/destination list. The reply is read as
        /// StartDestDataRoot only for its SStatus.
        /// </summary>
        public async Task<bool> SaveStartDestList(string myCustCode, string newCustCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/SaveStDtByCustOrCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustOrCompCode", myCustCode },
                { "nStartDestCode", newCustCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<StartDestDataRoot>(HttpMethod.Post, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    return true;
                }
                else
                {
                    sErrorMsg = "결과 이상!";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return false;
        }

        public async Task<bool> DeleteStartDestList(string myCustCode, string newCustCode)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CompanyMng/DeleteStDtByCustOrCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustOrCompCode", myCustCode },
                { "nStartDestCode", newCustCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<StartDestDataRoot>(HttpMethod.Delete, reqUrl);
            if (rData != null)
            {
                // Delete success is read from OutOk, while save reads SStatus.
                if (rData.OutOk == "OK")
                {
                    return true;
                }
                else
                {
                    sErrorMsg = "결과 이상!";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return false;
        }

        //거래내역 조회(배송내역, 마일리지 조정)
        public async Task<List<MileageModel>> GetCustMileageList(string custCode,
            string fromDate, string toDate)
        {
            // Builds a mileage history from two requests. GetCustCalc gives one earned row per
            // order with a nonzero fare, and the mileage endpoint gives deduction rows, some of
            // which are folded into earned rows. The list is sorted newest first and given a
            // running Total worked back from the current VM balance. It starts empty and is
            // returned even if both requests fail, so the result is never null.
            List<MileageModel> mileageList = new List<MileageModel>();
            var mileageCalc = await GetCustCalc(custCode, fromDate, toDate);
            if (mileageCalc != null)
            {
                foreach (var item in mileageCalc)
                {
                    if (item.요금 == 0)
                    {
                        // 요금 없는 건 제외
                        continue;
                    }
                    var model = new MileageModel();
                    // OrderSeq is what the adjustment memos are matched against further down, by
                    // its string form.
                    model.OrderSeq = item.오더번호;
                    model.RegDate = item.주문일시;
                    // Mileage earned on an order is 10% of its fare, truncated. A fare of 12,345
                    // gives 1,234.
                    model.Amount = (int)(item.요금 * 0.1);
                    model.Memo = $"{item.출발동}  >  {item.도착동}";
                    mileageList.Add(model);
                }
            }

            // 마일리지 사용+조정건 추가
            string url = urlConfig.JalmenexNetwork + "/Synetec/CustomerMng/CustMilageMng/GetCustMileageList?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustCode", custCode },
                { "sFrom", fromDate },
                { "sTo", toDate }
            };
            string reqUrl = SetParam(url, param);
            // Requested only after the earned rows exist, because adjustments change those rows in
            // place.
            var rData = await Request<MileageRoot>(HttpMethod.Get, reqUrl);
            if (rData != null && rData.DtResult != null)
            {
                foreach (var item in rData.DtResult)
                {
                    // An adjustment entry is folded into the order it names, so no separate row
                    // appears for it. Only the first number of 9 or 10 digits in parentheses in
                    // the memo is used.
                    if (item.메모?.Contains("조정") == true)
                    {
                        // 주문번호(9~10) 매칭
                        var rMatch = new Regex(@"\(\d{9,10}\)").Match(item.메모);
                        if (rMatch.Success)
                        {
                            // Example: a memo "조정 (1234567890)" gives seq "1234567890".
                            string seq = rMatch.Value.TrimStart('(').TrimEnd(')');
                            // Only the first earned row with that number is changed.
                            var model = mileageList.Where(x => x.OrderSeq.ToString() == seq).FirstOrDefault();
                            if (model != null)
                            {
                                // If no earned row has that order number, the adjustment is
                                // dropped and shows in no row of the list.
                                model.Amount -= (int)item.차감마일리지;
                            }
                        }
                    }
                    else
                    {
                        // Any other deduction, such as mileage spent, becomes its own negative row
                        // with no order number.
                        var model = new MileageModel();
                        // The row's date is the deduction date, which sets its place in the sort
                        // below.
                        model.RegDate = item.차감일자;
                        model.Amount = -(int)item.차감마일리지;
                        model.Memo = item.메모;
                        mileageList.Add(model);
                    }
                }
            }

            if (mileageList.Count > 0)
            {
                // Newest first, because the total walk below starts from the current balance and
                // undoes each entry in turn.
                mileageList.Sort((x1, x2) => x2.RegDate.CompareTo(x1.RegDate)); //최신순 정렬
                // The cast drops any fraction of the VM balance.
                mileageList[0].Total = (int)AppShell.Instance.VM.Mileage;
                for (int i = 1; i < mileageList.Count; i++)
                {
                    // Running balance, walked back in time. The newest entry is given the current
                    // balance; each older entry's total is the total after it minus the amount it
                    // added. Example: current 5000, newest amount +300, next amount -1000 gives
                    // totals 5000, 4700, 5700.
                    mileageList[i].Total = mileageList[i - 1].Total - mileageList[i - 1].Amount;
                }
            }
            return mileageList;
        }

        /// <summary>
        /// Asks the dispatch server for a fare quote. It returns the distance in kilometers, the
        /// fee for the chosen car type and the server's flag. Degrees are scaled by 360,000 and
        /// rounded to whole numbers, so a value of 1.5 is sent as 540000. bReturn is "True" only
        /// for ECourseType.Two and bFast only for Urgent, since bool.ToString writes True or False.
        /// nBasicFee is fixed at 7000.
        /// </summary>
        public async Task<(double dist, int price, string weekday)> GetVirtualFeeDetail(
            double startLon, double startLat, double destLon, double destLat, DateTime rsvTime,
            ECarType carType, ECourseType courseType, bool isOverload)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Etc/Coordinates/GetVirtualFeeDetail?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nStartLon", (startLon * 360_000).ToString("0") },
                { "nStartLat", (startLat * 360_000).ToString("0") },
                { "nDestLon", (destLon * 360_000).ToString("0") },
                { "nDestLat", (destLat * 360_000).ToString("0") },
                { "bReturn", (courseType.Equals(ECourseType.Two)).ToString() },
                { "bFast", (courseType.Equals(ECourseType.Urgent)).ToString() },
                { "bOverLoad", isOverload.ToString() },
                { "nBasicFee", "7000" }
            };
            // If no reservation time is given, the default DateTime leaves sTime out, and the
            // server decides the time.
            if (rsvTime != default)
            {
                param.Add("sTime", rsvTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            string reqUrl = SetParam(url, param);
            var rData = await Request<VirtualFeeData>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    // A car type not listed in the switch keeps a fee of 0, even when the server
                    // answered OK.
                    int fee = 0;
                    // 차량타입별 가격 분류
                    switch (carType)
                    {
                        case ECarType.Auto:
                            fee = rData.NAutoFee;
                            break;
                        case ECarType.Damas:
                            fee = rData.NDamasFee;
                            break;
                        case ECarType.Truck:
                            fee = rData.N1tTruckFee;
                            break;
                        case ECarType.Van:
                            fee = rData.NVanFee;
                            break;
                        case ECarType.Labo:
                            fee = rData.NLaboFee;
                            break;
                    }
                    // The server's "없음" flag is turned into null, so callers only have to check
                    // for null.
                    if (rData.SFlag == "없음")
                    {
                        rData.SFlag = null;
                    }
                    // DDist is divided by 1000, so meters come back as kilometers. For example,
                    // 12345 becomes 12.345.
                    return (rData.DDist / 1000.0, fee, rData.SFlag);
                }
                else
                {
                    // The raw status becomes the error text.
                    sErrorMsg = rData.SStatus;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return (0, 0, null);
        }

        // 기사에게 메시지 보내기
        public async Task<bool> SendPdaMessage(string riderCode, string message)
        {
            // Posts a text message to a rider, and only the message is encoded. On a non-OK reply
            // the server's SError text is kept instead of a generic message.
            string url = urlConfig.JalmenexNetwork + "/Synetec/BasicInfo/DriverMng/SendPdaMessage?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nRiderCode", riderCode },
                { "sMsg", System.Web.HttpUtility.UrlEncode(message) }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<BaseData>(HttpMethod.Post, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    return true;
                }
                else
                {
                    sErrorMsg = rData.SError;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return false;
        }
        #endregion

        #region Address Processing

        /// <summary>
        /// Reuses the fee quote endpoint only to read DEnvFeeWeight. Start and destination are one
        /// fixed point and no sTime is sent. No error text is set here beyond what Request writes.
        /// </summary>
        public async Task<double> GetEnvFeeWeight()
        {
            // 실제 쓰이는 값은 DEnvFeeWeight 하나임
            string url = urlConfig.JalmenexNetwork + "/Synetec/Etc/Coordinates/GetVirtualFeeDetail?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nStartLon", "45733580" },
                { "nStartLat", "13500575" },
                { "nDestLon", "45733580" },
                { "nDestLat", "13500575" },
                { "bReturn", "False" },
                { "bFast", "False" },
                { "bOverLoad", "False" },
                { "nBasicFee", "7000" }
            };

            string reqUrl = SetParam(url, param);
            // A short 10 second timeout. This goes through the CancellationTokenSource path of
            // Request, not the client's 30 seconds.
            var rData = await Request<VirtualFeeData>(HttpMethod.Get, reqUrl, timeout: 10);
            if (rData?.SStatus == "OK")
            {
                return rData.DEnvFeeWeight;
            }
            // 9999 is the value returned on any failure. Callers get no error code from this
            // method to tell a failure apart from a real weight.
            return 9999;
        }

        /// <summary>
        /// Appends search results to srcList instead of returning them. A caller paging through
        /// results passes the same collection with page 2, 3 and so on until this returns true. The
        /// Authorization header comes from Request's Kakao URL rule. keyword is trimmed and
        /// encoded, and a null keyword throws at Trim.
        /// </summary>
        public async Task<bool> GetKakaoAddressData(string keyword, ObservableCollection<MySearch> srcList, int page = 1)
        {
            string url = @"https://dapi.kakao.com/v2/local/search/address.json?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "query", System.Web.HttpUtility.UrlEncode(keyword.Trim()) },
                { "page", page.ToString() }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<AddressData>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                foreach (var item in rData.Documents)
                {
                    if (item.AddressType == "REGION" || item.AddressType == "REGION_ADDR")
                    {
                        // Falls back to the administrative dong name when the legal one is blank.
                        // The second word, if any, is the ri.
                        string[] dongRiSplit = (string.IsNullOrWhiteSpace(item.Address.Region3depthName)
                            ? item.Address.Region3depthHName
                            : item.Address.Region3depthName).Split(' ');
                        string dong = dongRiSplit[0];
                        string ri = dongRiSplit.Length > 1 ? dongRiSplit[1] : null;
                        // The lot number is main-sub. The Trim drops the dash when the sub number
                        // is empty, so "12-" becomes "12".
                        string snumber = $"{item.Address.MainAddressNo}-{item.Address.SubAddressNo}".Trim('-');

                        // REGION results put the jibun address first. Ri joins the ri word and the
                        // lot number: ri null and lot "12-3" give " 12-3", which is trimmed to
                        // "12-3".
                        srcList.Add(new MySearch
                        {
                            MainText = item.Address.AddressName,
                            SubText = item.RoadAddress?.AddressName,
                            AddressJibun = item.Address.AddressName,
                            AddressRoad = item.RoadAddress?.AddressName,
                            Latitude = Convert.ToDouble(item.Y),
                            Longitude = Convert.ToDouble(item.X),
                            Sido = item.Address.Region1depthName,
                            GunGu = item.Address.Region2depthName,
                            Dong = dong,
                            Ri = $"{ri} {snumber}".Trim()
                        });
                    }
                    else  //ADDRESS, ROAD
                    {
                        // ADDRESS and ROAD results are assumed to carry a RoadAddress. A null one
                        // throws here.
                        string[] dongRiSplit = item.RoadAddress.Region3depthName.Split(' ');
                        string dong = dongRiSplit[0];
                        string ri = dongRiSplit.Length > 1 ? dongRiSplit[1] : null;
                        // Address may be null in this branch. Both parts then print empty, and "-"
                        // trims to "", so Ri holds only the ri word or nothing.
                        string snumber = $"{item.Address?.MainAddressNo}-{item.Address?.SubAddressNo}".Trim('-');

                        // Here the road address becomes MainText, and the jibun address, which may
                        // be null, becomes SubText.
                        srcList.Add(new MySearch
                        {
                            MainText = item.RoadAddress.AddressName,
                            SubText = item.Address?.AddressName,
                            AddressJibun = item.Address?.AddressName,
                            AddressRoad = item.RoadAddress.AddressName,
                            Latitude = Convert.ToDouble(item.Y),
                            Longitude = Convert.ToDouble(item.X),
                            Sido = item.RoadAddress.Region1depthName,
                            GunGu = item.RoadAddress.Region2depthName,
                            Dong = dong,
                            Ri = $"{ri} {snumber}".Trim()
                        });
                    }
                }

                // Returns whether this was the last page. On failure it returns true, so paging
                // stops.
                return rData.Meta.IsEnd;
            }
            sErrorMsg = "서버와의 통신중 에러 발생!";
            return true;
        }

        /// <summary>
        /// Place keyword search with the same paging contract as GetKakaoAddressData. Only names,
        /// phone, both addresses and coordinates are filled; Sido, GunGu, Dong and Ri stay unset.
        /// </summary>
        public async Task<bool> GetKakaoKeywordData(string keyword, ObservableCollection<MySearch> srcList, int page = 1)
        {
            string url = @"https://dapi.kakao.com/v2/local/search/keyword.json?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "query", System.Web.HttpUtility.UrlEncode(keyword.Trim()) },
                { "page", page.ToString() }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<KeywordData>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                foreach (var item in rData.Documents)
                {
                    srcList.Add(new MySearch
                    {
                        MainText = item.PlaceName,
                        SubText = item.AddressName,
                        PlaceName = item.PlaceName,
                        PlaceTel = item.Phone,
                        AddressJibun = item.AddressName,
                        AddressRoad = item.RoadAddressName,
                        Latitude = Convert.ToDouble(item.Y),
                        Longitude = Convert.ToDouble(item.X)
                    });
                }

                return rData.Meta.IsEnd;
            }
            sErrorMsg = "서버와의 통신중 에러 발생!";
            return true;
        }

        /// <summary>
        /// Takes (lat, lon) but sends lon as x and lat as y. Only the first document is used. Its
        /// Address part has to be present, while RoadAddress may be null.
        /// </summary>
        public async Task<AddressInfo> GetKakaoGeoData(double lat, double lon)
        {
            string url = @"https://dapi.kakao.com/v2/local/geo/coord2address.json?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "x", lon.ToString() },
                { "y", lat.ToString() }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<GeoDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.Documents.Count > 0)
                {
                    var item = rData.Documents[0];
                    // Example: Region3depthName "A B" splits into dong "A" and ri "B", and a
                    // single word leaves ri null.
                    string[] dongRiSplit = item.Address.Region3depthName.Split(' ');
                    string dong = dongRiSplit[0];
                    string ri = dongRiSplit.Length > 1 ? dongRiSplit[1] : null;
                    string snumber = $"{ item.Address.MainAddressNo}-{item.Address.SubAddressNo}".Trim('-');

                    return new AddressInfo()
                    {
                        AddressJibun = item.Address.AddressName,
                        AddressRoad = item.RoadAddress?.AddressName,
                        Sido = item.Address.Region1depthName,
                        GunGu = item.Address.Region2depthName,
                        Dong = dong,
                        Ri = $"{ri} {snumber}".Trim()
                    };
                }
                else
                {
                    sErrorMsg = "데이터 없음";
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }
        #endregion

        #region 아임포트 결제
        /// <summary>
        /// Returns a header dictionary ready to pass as headerKeys, or null on failure. The token
        /// itself is fetched with a GET to urlConfig.IamportToken carrying Defined.IAMPORT_HEADER.
        /// The Authorization value is the bare access token, with no scheme prefix. A Code other
        /// than 0 is also posted through SendSlack, titled with this method's name.
        /// </summary>
        public async Task<Dictionary<string, string>> GetTokenByIamport()
        {
            TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
            long currentTime = (long)t.TotalSeconds;
            // The cached token is reused until its ExpiredAt, counted in Unix seconds. After that
            // a new token is fetched and replaces it.
            if (tokenIamport != null && currentTime < tokenIamport.ExpiredAt)
            {
                return new Dictionary<string, string>
                {
                    { "Authorization", tokenIamport.AccessToken }
                };
            }
            else
            {
                //Access 토큰 획득
                var rData = await Request<CardTokenRoot>(HttpMethod.Get, urlConfig.IamportToken, Defined.IAMPORT_HEADER);
                if (rData != null)
                {
                    if (rData.Code == 0)
                    {
                        // Cached in the instance, so every payment call on this RestService shares
                        // one token.
                        tokenIamport = rData.Response; // 토큰 저장해둠
                        return new Dictionary<string, string>
                        {
                            { "Authorization", rData.Response.AccessToken }
                        };
                    }
                    else
                    {
                        sErrorMsg = rData.Message;
                        SendSlack("토큰에러", $"아임포트 토큰 불러오기 실패: {sErrorMsg}");
                    }
                }
                else
                {
                    sErrorMsg = "서버와의 통신중 에러 발생!";
                }
                return null;
            }
        }

        /// <summary>
        /// Needs the "tel_number" preference with at least 3 characters, since Remove(0, 3) throws
        /// on null or shorter text before any request is sent. The URL is built here rather than
        /// through SetParam because the same customer_uid[] key repeats.
        /// </summary>
        public async Task<List<CardData>> GetCardList()
        {
            StringBuilder builder = new StringBuilder();
            // The literal's trailing '/' is trimmed before '?' is added, so the query follows
            // "customers" directly.
            builder.Append($"https://api.iamport.kr/subscribe/customers/".TrimEnd('/') + "?");
            // Card keys are the stored phone number without its first 3 characters, plus "-00"
            // through "-09". All ten possible keys are asked for in one query.
            string telNumber = Preferences.Get("tel_number", null).Remove(0, 3);
            for (int i = 0; i < 10; i++)
            {
                // Example: a remainder of "12345678" gives customer_uid[]=12345678-00 up to
                // customer_uid[]=12345678-09.
                builder.Append($"customer_uid[]={telNumber}-0{i}&");
            }
            string url = builder.ToString().TrimEnd('&');

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            // sErrorMsg already holds the token error from GetTokenByIamport, so only the code is
            // set here.
            if (header == null)
            {
                eResultCode = EResultCode.API_ERROR;
                return null;
            }
            // 결제내역 획득
            var rData = await Request<CardDataListRoot>(HttpMethod.Get, url, header);

            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return rData.Response;
                }
                else
                {
                    eResultCode = EResultCode.API_ERROR;
                    sErrorMsg = rData.Message;
                    // Posted to SendSlack under the title GetCardList.
                    SendSlack("카드에러", sErrorMsg);
                }
            }
            else
            {
                // Request writes "Not Found(404)" into sErrorMsg. When that is the text, it means
                // no card has been saved yet, so an empty list is returned instead of null.
                if (sErrorMsg == "Not Found(404)")
                {
                    eResultCode = EResultCode.NODATA;
                    return new List<CardData>();
                }
                else
                {
                    eResultCode = EResultCode.NETWORK_ERROR;
                    sErrorMsg = "서버와의 통신중 에러 발생!";
                }
            }
            return null;
        }

        /// <summary>
        /// 아임포트 카드 저장
        /// isMember - true:회원카드 또는 정기결제 카드 저장시, false: 카드테스트시
        /// </summary>
        public async Task<CardData> SaveCardInfo(CardRegistInfo cardInfo, bool isMember)
        {
            // 카드키 생성, 전화번호(앞 3자리 제외) + 00 ~ 09
            string url = $"https://api.iamport.kr/subscribe/customers/";
            // For members the key is the phone remainder plus "-0" and a slot digit. Slots are
            // matched by their last digit only, so a saved key ending in "-99" also counts as slot
            // 9 taken. The test key always ends in "-99".
            if (isMember)
            {
                string cardIndex = null;
                for (int i = 0; i < 10; i++)
                {
                    // Picks the lowest free slot from 0 to 9 by the key's last digit. If all ten
                    // are taken, cardIndex stays null and the key ends in a bare "-0".
                    if (!AppShell.Instance.VM.MyCardList.Any(c => c.CardKey.EndsWith(i.ToString())))
                    {
                        // 카드키 존재하지 않으면 인덱스값 사용
                        cardIndex = i.ToString();
                        break;
                    }
                }
                // The URL is built before the token request. A missing "tel_number" preference
                // throws here, not in Request.
                url += Preferences.Get("tel_number", null).Remove(0, 3) + "-0" + cardIndex;
            }
            else
            {
                // 카드 테스트용 customer_uid(결제할 때 빌링키로 사용되지 않음, 99번 고정)
                url += Preferences.Get("tel_number", null).Remove(0, 3) + "-99";
            }

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            if (header == null)
            {
                return null;
            }

            // 카드정보 등록
            var content = new MultipartFormDataContent();
            content.Add(new StringContent(cardInfo.CardNumber), "card_number");
            content.Add(new StringContent(cardInfo.Expiry), "expiry");
            content.Add(new StringContent(cardInfo.BirthDay), "birth");
            content.Add(new StringContent(cardInfo.CardEndNumber), "customer_postcode"); // 테스트를 거쳐 임시로 우편번호 란에 마지막 4자리 넣기

            // pwd_2digit 입력 시 정기결제 승인창에서 [비밀번호 6자리 + 버튼 누름]을 하지 않아도 됨
            // 단, 비밀번호는 파싱 할 때 반드시 앞의 2자리만 읽어들여야 됨
            if (!string.IsNullOrWhiteSpace(cardInfo.Password))
            {
                // The card password is sent as it was entered. The comment above says the receiver
                // reads only its first 2 digits.
                content.Add(new StringContent(cardInfo.Password), "pwd_2digit");
            }
            // customer_name 입력 시 고객식별 별칭 추가, 미입력 시 "{CardCompany}(고객식별불가)"로 들어감
            if (!string.IsNullOrWhiteSpace(cardInfo.CardAlias))
            {
                content.Add(new StringContent(cardInfo.CardAlias), "customer_name");
            }

            // The customer key travels in the URL path, and the form holds only card details.
            var rData = await Request<CardDataRoot>(HttpMethod.Post, url: url, headerKeys: header, httpContent: content);
            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return rData.Response;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// 아임포트 카드 정보 삭제
        /// </summary>
        /// <param name="cardKey">카드키(customer_uid)</param>
        /// <returns></returns>
        public async Task<bool> DeleteCardInfo(string cardKey)
        {
            // cardKey is placed in the path as given, without encoding.
            string url = $"https://api.iamport.kr/subscribe/customers/{cardKey}";

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            if (header == null)
            {
                return false;
            }

            var rData = await Request<CardDataRoot>(HttpMethod.Delete, url, header);
            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return true;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return false;
        }

        /// <summary>
        /// 아임포트 영수증 링크 불러오기
        /// </summary>
        /// <param name="orderKey">예약번호</param>
        /// <returns></returns>
        public async Task<string> GetCardReceiptUrl(string orderKey)
        {
            // Looks up a paid payment by the orderKey in the path and returns only its ReceiptUrl.
            string url = $"https://api.iamport.kr/payments/find/{orderKey}/paid";

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            if (header == null)
            {
                return null;
            }

            var rData = await Request<PayResultDataRoot>(HttpMethod.Get, url, header);
            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return rData.Response.ReceiptUrl;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// 아임포트 재결제 정보 요청하기
        /// </summary>
        /// <param name="customerUid">카드키(customer_uid)</param>
        public async Task<PayResultData> ExecutePaymentsAgain(
            string customerUid,
            string merchantUid,
            string amount,
            string description,
            string email = "")
        {
            // Charges a saved card again. customer_uid and merchant_uid are passed through
            // unchanged. Every field, amount included, goes as text in a multipart form, and email
            // defaults to an empty field that is still sent.
            string url = $"https://api.iamport.kr/subscribe/payments/again/";

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            if (header == null)
            {
                return null;
            }
            // 결제 요청
            var content = new MultipartFormDataContent
            {
                { new StringContent(customerUid), "customer_uid" },
                { new StringContent(merchantUid), "merchant_uid" },
                { new StringContent(amount), "amount" },
                { new StringContent(description), "name" },
                { new StringContent(email), "email" }
            };
            var rData = await Request<PayResultDataRoot>(HttpMethod.Post, url, header, httpContent: content);
            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return rData.Response;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }

        /// <summary>
        /// 아임포트 결제 취소 요청하기
        /// </summary>
        /// <param name="impUid">아임포트 결제키</param>
        public async Task<PayResultData> ExecutePaymentsCancel(string impUid)
        {
            // Cancels by imp_uid alone. No amount or reason is put in the form.
            string url = $"https://api.iamport.kr/payments/cancel/";

            //Access 토큰 획득
            var header = await GetTokenByIamport();
            if (header == null)
            {
                return null;
            }
            // 취소 요청
            var content = new MultipartFormDataContent
            {
                { new StringContent(impUid), "imp_uid" }
            };
            var rData = await Request<PayResultDataRoot>(HttpMethod.Post, url, header, httpContent: content);
            if (rData != null)
            {
                if (rData.Code == 0)
                {
                    return rData.Response;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return null;
        }
        #endregion

        #region 지정콜, 고객정보
        /// <summary>
        /// Only content passes through JavaScriptStringEncode; category, title and the stored name
        /// and phone go into the JSON text as they are. title defaults to the calling method's name
        /// through CallerMemberName. The url goes through SettingsFile.MapHost, the same mapping
        /// Request uses, and MyHttp.Post gets 3000 as its last argument.
        /// </summary>
        public void SendSlack(string category, string content, [CallerMemberName] string title = null, string url = "https://hooks.slack.com/services/YOUR_WEBHOOK_PATH")
        {
            // Fire-and-forget on the thread pool. The caller never waits, and it never sees a
            // failure from the post itself.
            Task.Run(() =>
            {
                // Read inside the task, so the values are those stored when the task runs.
                // Fallback texts are used when they are unset.
                string custName = Preferences.Get("cust_name", "비회원");
                string telNumber = Preferences.Get("tel_number", "번호없음");

                // The doubled braces are literal { and } in the interpolated strings. The payload
                // is one attachment with one field holding title and content.
                string json = "{"
                            + $"\"attachments\":[{{\"fallback\":\"{category}:{custName}({telNumber})\","
                            + $"\"pretext\":\"{category}:{custName}({telNumber})\","
                            + $"\"color\":\"#D00000\",\"fields\":[{{\"title\":\"{title}\",\"value\":\"{System.Web.HttpUtility.JavaScriptStringEncode(content)}\",\"short\":false}}]}}]}}";
                MyHttp.Post(SettingsFile.MapHost(url), json, null, 3000);
            });
        }

        /// <summary>
        /// Joins app version(build), manufacturer, model, OS version, network access and connection
        /// profiles with '/'. If any property throws, the parts gathered so far are returned with
        /// the exception message in place of the rest.
        /// </summary>
        public string GetDeviceInfo()
        {
            string appInfo = string.Empty;
            string deviceInfo = string.Empty;
            try
            {
                appInfo = $"{AppInfo.VersionString}({AppInfo.BuildString})";

                deviceInfo = $"{DeviceInfo.Manufacturer}/{DeviceInfo.Model}/{DeviceInfo.VersionString}";

                return $"{appInfo}/{deviceInfo}"
                    + $"/{Connectivity.NetworkAccess}/{string.Join("/", Xamarin.Essentials.Connectivity.ConnectionProfiles)}";
            }
            catch (Exception e)
            {
                return $"{appInfo}/{deviceInfo}/{e.Message}";
            }
        }

        /// <summary>
        /// Same as GetStartDestList but sent to KoreaNetwork. Request adds sToken for this base
        /// too.
        /// </summary>
        public async Task<ObservableCollection<MyCustomer>> GetStartDestListKorea(string custCode, int page = 1)
        {
            string url = urlConfig.KoreaNetwork + "/Synetec/CustomerMng/CompanyMng/GetStDtListByCustOrCompCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nCustOrCompCode", custCode }
            };
            string reqUrl = SetParam(url, param);
            var dtResult = new ObservableCollection<MyCustomer>();
            var rData = await Request<StartDestDataRoot>(HttpMethod.Get, reqUrl);
            if (rData != null && rData.DtResult != null)
            {
                // Unlike GetStartDestList, entries are not filtered on 사용구분 here.
                foreach (var item in rData.DtResult.OrderBy(x => x.고객명))
                {
                    dtResult.Add(new MyCustomer
                    {
                        MainText = item.고객명,
                        SubText = item.상세위치.ToAddress(),
                        CustCode = item.고객코드.ToString(),
                        CustName = item.고객명,
                        DeptName = item.부서명,
                        ChargeName = item.담당직위,
                        TelNumber = item.전화번호,
                        Dong = item.기준동,
                        AddressDetail = item.상세위치.ToLocation()
                    });
                }
            }
            return dtResult;
        }

        /// <summary>
        /// DbMapping URLs match neither header rule in Request, so no auth header is sent. The 5
        /// second timeout takes Request's token path.
        /// </summary>
        public async Task<IEnumerable<ConvertData>> GetConvertedCustCodeAll()
        {
            string url = urlConfig.DbMapping + "/JalnoLix/Synetec/GetConvertedCustCodeAll";
            var rData = await Request<ConvertDataRoot>(HttpMethod.Get, url, timeout: 5);
            if (rData != null)
            {
                // NResult must be above 0. An empty mapping set is treated the same as a failure
                // and returns null.
                if (rData.BResult && rData.NResult > 0)
                {
                    return rData.ListConvertCustCode;
                }
            }
            sErrorMsg = "서버와의 통신중 에러 발생!";
            return null;
        }

        /// <summary>
        /// BResult is the success flag. When it is false, the server's SResult text becomes the
        /// error.
        /// </summary>
        public async Task<bool> SaveConvertedCustCode(string koreaCode, string jalmenexCode)
        {
            string url = urlConfig.DbMapping + "/JalnoLix/Synetec/SaveConvertedCustCode?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "nKoreaCode", koreaCode },
                { "nJalmenexCode", jalmenexCode }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<ConvertDataRoot>(HttpMethod.Post, reqUrl);
            if (rData != null)
            {
                if (rData.BResult)
                {
                    return true;
                }
                else
                {
                    sErrorMsg = rData.SResult;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Only page 1 is fetched, and the last-page flag is dropped. A failed search gives an
        /// empty list, not null, with the reason in sErrorMsg.
        /// </summary>
        public async Task<List<MySearch>> GetSearchAddress(string keyword)
        {
            ObservableCollection<MySearch> addrList = new ObservableCollection<MySearch>();
            await GetKakaoAddressData(keyword, addrList);
            // Only entries with a jibun address are kept. Road-type results from Kakao may have
            // none.
            return addrList.Where(addr => !string.IsNullOrEmpty(addr.AddressJibun)).ToList();
        }

        #region 마일리지, 요금계산
        /// <summary>
        /// Reads the balance from a separate mileage endpoint. The query carries fixed m_code and
        /// cc_code values, the stored user_id and Defined.SYNETEC_TOKEN. The host matches no header
        /// rule in Request, so the token travels only as a parameter. The reply is a JSON array,
        /// and the first element's Mileage text is parsed.
        /// </summary>
        public async Task<int> GetSynetecMileage()
        {
            string url = @"https://quick.api.insungdata.com/api/mileage?";

            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "m_code",  "6435" },
                { "cc_code", "10928" },
                { "user_id", Preferences.Get("user_id", string.Empty) },
                { "token", Defined.SYNETEC_TOKEN },
                { "type", "json" }
            };

            string reqUrl = SetParam(url, param);
            var rData = await Request<IEnumerable<MileageSynetec>>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                MileageSynetec data = rData?.FirstOrDefault();
                if (data != null)
                {
                    // If the value can't be parsed, mileage is 0. That 0 is returned, not the
                    // cached VM mileage.
                    int.TryParse(data.Mileage, out int mileage);
                    return mileage;
                }
            }
            // Falls back to the cached balance when the request fails or returns an empty list.
            return (int)AppShell.Instance.VM.Mileage;
        }

        // 현재 쿼리(인성)는 플레인 마일리지만 계산함, UI에서 계산 추가
        public async Task<int> GetRealMileage()
        {
            // Calls through App.RestService rather than this, so errors from these two calls land
            // in that instance's sErrorMsg. cust_code defaults to "0" when it is unset.
            int realMileage = await App.RestService.GetSynetecMileage();
            var list = await App.RestService.GetCustOrderToday(
                Preferences.Get("cust_code", "0"));
            if (list != null)
            {
                // Credit orders are deduplicated by OrderListComparer, so the same order counted
                // twice is not charged twice. Status "30" is excluded. The sum casts to int, so
                // any fraction is dropped.
                int credit = (int)list
                    .Distinct(new OrderListComparer())
                    .Where(o => o.상태 != "30" && o.요금구분 == "신용" && o.형태 == "M")
                    .Sum(x => x.기사요금); // 당일 신용거래 차감액
                // Example: a balance of 5000 and credit orders of 1200 and 800 give 3000.
                realMileage -= credit;
            }
            return realMileage;
        }

        /// <summary>
        /// Coordinates go as plain degrees through the default double.ToString, unlike the scaled
        /// integers in GetVirtualFeeDetail. The distance comes back as text in SMessage, and on a
        /// non-OK status that same SMessage becomes the error.
        /// </summary>
        public async Task<double> GetRouteDistance(
            double startLon, double startLat, double destLon, double destLat)
        {
            string url = urlConfig.JalmenexNetwork + "/Synetec/Etc/Coordinates/GetRouteDistanceDouble?";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "dStartLon", startLon.ToString() },
                { "dStartLat", startLat.ToString() },
                { "dDestLon", destLon.ToString() },
                { "dDestLat", destLat.ToString() }
            };
            string reqUrl = SetParam(url, param);
            var rData = await Request<BaseData>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK")
                {
                    double.TryParse(rData.SMessage, out double dist);
                    // Meters to kilometers, rounded to 2 places. For example, 12345 m becomes
                    // 12.35 km. A reply that can't be parsed gives 0.
                    return Math.Round(dist / 1000, 2); // 단위 M -> KM
                }
                else
                {
                    sErrorMsg = rData.SMessage;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }

            return 0;
        }

        /// <summary>
        /// '?' is appended to urlConfig.CargoFee before SetParam adds the pairs. The distance is
        /// returned as the server sent it, not divided by 1000 as in GetVirtualFeeDetail, and the
        /// flag is always null.
        /// </summary>
        public async Task<(double dist, int fee, string flag)> GetCargoFee(
            double distance, string truckWeight, string truckType)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "distance", distance.ToString() },
                { "vehicleWeight", truckWeight },
                { "vehicleType", truckType }
            };
            string reqUrl = SetParam(urlConfig.CargoFee + "?", param);
            var rData = await Request<CargoFeeRoot>(HttpMethod.Get, reqUrl);
            if (rData != null)
            {
                if (rData.SStatus == "OK" && rData.DtResult != null)
                {
                    return (rData.DtResult.Distance, rData.DtResult.FeeTotal, null);
                }
                else
                {
                    sErrorMsg = rData.SMessage;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return (0, 0, null);
        }

        public async Task<bool> ChangeOrderStatus(OrderInfoData order, string newStatus)
        {
            // A null rider code or rider company code is sent as 0.
            int riderCode = (int)(order.기사코드 == null ? 0 : order.기사코드);
            int riderCompCode = (int)(order.기사회원사코드 == null ? 0 : order.기사회원사코드);
            // Keeps the first 16 characters of the pickup time, for example "yyyy-MM-dd HH:mm". A
            // shorter string throws here.
            string pickTime = order.픽업일시?.Substring(0, 16);

            // Arguments are positional and must follow CreateUpdateOrderPureTable's parameter
            // order. newStatus, riderCode, riderCompCode and pickTime are the only values computed
            // here; everything else comes straight from order.
            var dt = Common_QuickStd.MySynetec.CreateUpdateOrderPureTable(
                    order.오더번호,
                    (int)order.고객코드, order.고객명, order.전화번호, order.고객부서명, order.고객담당자,
                    (int)order.출발지고객코드, order.출발지고객, order.출발지전화번호, order.출발지부서명, order.출발지담당직위,
                    order.출발지시도, order.출발지군구, order.출발지동명, order.출발지리,
                    (int)order.출발지LON, (int)order.출발지LAT, order.출발지위치,
                    (int)order.도착지고객코드, order.도착지고객, order.도착지전화번호, order.도착지부서, order.도착지담당자,
                    order.도착지시도, order.도착지군구, order.도착지동명, order.도착지리,
                    (int)order.도착지LON, (int)order.도착지LAT, order.도착지위치,
                    order.직접입력구분, order.기본요금, (int)order.추가요금, (int)order.할인금액,
                    (int)order.탁송료, (int)order.전체금액, (int)order.기사금액, (int)order.기사처리비,
                    order.전화번호2, order.출발지전화번호2, order.도착지전화번호2,
                    newStatus,
                    order.오더구분, order.메모, order.SMS번호, order.문자사절, order.오더메모, order.탁송구분, order.지정여부,
                    order.수수료무, order.공유여부, order.출도착거리, order.요금구분, order.물품종류, order.자동대기, order.차량종류, order.화물차량종류,
                    order.차중량, order.긴급구분, order.배송구분, order.계산서발행구분, order.차량톤수, order.당일택배, order.구간요금사용구분, order.배차거리,
                    order.오더처리율, order.세금계산서구분, order.공유2차, order.마일리지사용구분,
                    order.트럭구분,
                    riderCode, riderCompCode, order.기사콜센타코드, order.주선사기사ID, order.기사전화, order.기사사업자번호, order.차량번호,
                    order.예약구분, pickTime, (int)order.예약해제시간,
                    order.출발지동코드, order.도착지동코드, null
                );
            // Every field of the order is sent again with only the status changed. The server gets
            // a whole row, not a patch.
            return await UpdateOrderToday(dt);
        }
        #endregion

        // 파라미터 모델: ConnectRiderInfo
        // callType Canceled: 취소, PayChanged: 요금변경, PayDivided: 오더분할
        public async Task<bool> ConnectCallRider(ConnectRiderInfo info, ECallRiderType callType)
        {
            // Sets info.ContactFlowId from callType on the caller's own object, then posts info as
            // JSON to urlConfig.CallRider. A callType outside the three cases leaves ContactFlowId
            // as the caller set it. Success is the reply's Data being true; when it is false, the
            // server's Message is kept as the error.
            switch (callType)
            {
                case ECallRiderType.Canceled:
                    // 퀵주문접수_안내멘트
                    info.ContactFlowId = "d5943eb4-f2cd-4923-8d86-27993aa5b14d";
                    break;
                case ECallRiderType.PayChanged:
                    // 퀵주문요금변경오더_안내멘트
                    info.ContactFlowId = "571776ee-c5e5-4f4f-ad59-6e96765858f8";
                    break;
                case ECallRiderType.PayDivided:
                    // 퀵주문접수_오더분할
                    info.ContactFlowId = "9b7b5c9d-c372-4c5b-a9a9-ac8bf9c21d89";
                    break;
            }

            // The synetec token is sent here under "Authorization". CallRider URLs don't match the
            // automatic sToken rule in Request.
            var headerKeys = new Dictionary<string, string> { { "Authorization", Defined.SYNETEC_HEADER["sToken"] } };

            // Camel-case names for the call-rider endpoint. The other JSON bodies in this file use
            // default property names.
            var jsonSetting = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.Indented
            };

            HttpContent httpContent = new StringContent(
                JsonConvert.SerializeObject(info, jsonSetting), Encoding.UTF8, "application/json");

            // The reply is deserialized with Request's default settings, not the camel-case ones
            // used for the body.
            var rData = await Request<BaseResponse<bool>>(
                HttpMethod.Post, urlConfig.CallRider, headerKeys, httpContent);
            if (rData != null)
            {
                if (rData.Data)
                {
                    return true;
                }
                else
                {
                    sErrorMsg = rData.Message;
                }
            }
            else
            {
                sErrorMsg = "서버와의 통신중 에러 발생!";
            }
            return false;
        }
    }
}
