/*
 * Sends and checks a one-time code over HTTP for phone verification, registered through the
 * Dependency attribute as the Android IAccountService. SendOtpCodeAsync keeps the phone number in
 * an instance field and VerifyOtpCodeAsync reads it back, so a send must come before verification
 * on the same instance. Both methods build a small JSON body by string concatenation and hand it
 * to PostAsync, which returns the server's success flag.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using DraviTix.NativeService;

[assembly: Xamarin.Forms.Dependency(typeof(DraviTix.Droid.AccountService))]
namespace DraviTix.Droid
{
    public class AccountService : IAccountService
    {
        const string OTP_SEND_URL   = "https://api.example:20009/otp/send";
        const string OTP_VERIFY_URL = "https://api.example:20009/otp/verify";
        const string OTP_API_KEY    = "YOUR_OTP_API_KEY";

        /// <summary>
        /// Only SendOtpCodeAsync sets this, after its blank check. While it is null or blank,
        /// VerifyOtpCodeAsync returns false without making any request.
        /// </summary>
        string _phoneNumber = null;

        public async Task<bool> SendOtpCodeAsync(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return false;

            // The number is stored before the request, so it is kept even when the send fails, and
            // a later verify still uses it.
            _phoneNumber = phoneNumber;

            string json    = "{\"phone\":\"" + Escape(phoneNumber) + "\"}";
            bool   success = await PostAsync(OTP_SEND_URL, json);
            return success;
        }

        public async Task<bool> VerifyOtpCodeAsync(string code)
        {
            if (string.IsNullOrWhiteSpace(_phoneNumber) || string.IsNullOrWhiteSpace(code))
                return false;

            // Only the code is trimmed, so " 1234 " is sent as "1234", while the stored phone
            // number is sent as it was given.
            string json    = "{\"phone\":\"" + Escape(_phoneNumber) + "\",\"code\":\"" + Escape(code.Trim()) + "\"}";
            bool   success = await PostAsync(OTP_VERIFY_URL, json);
            return success;
        }

        /// <summary>
        /// JSON 본문을 POST하고 응답 {"success": bool} 을 파싱해 true/false를 돌려준다.
        /// 네트워크/서버 오류(null)는 false로 처리해 다음 단계로 넘어가지 않도록 한다.
        /// </summary>
        static async Task<bool> PostAsync(string url, string json)
        {
            try
            {
                HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "X-Api-Key", OTP_API_KEY }
                };

                var response = await App.RestService.Request<OtpResponse>(
                    HttpMethod.Post, url, (Dictionary<string, string>)headers, content, 30, null);

                return response != null ? response.success : false;
            }
            catch (Exception)
            {
                // Any exception, including one thrown by the request itself, becomes false instead
                // of reaching the caller.
                return false;
            }
        }

        // 전화번호/OTP 값에 따옴표·백슬래시가 들어와도 JSON이 깨지지 않도록 최소한의 이스케이프
        static string Escape(string s)
        {
            // Backslashes are doubled first so the backslashes added before quotes are not doubled
            // again, so a"b\c becomes a\"b\\c.
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        // 응답 {"success": bool, ...} 에서 success 필드만 사용
        class OtpResponse
        {
            public bool success { get; set; }
        }
    }
}
