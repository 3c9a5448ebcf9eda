/*
 * Sends blocking HTTP GET and POST requests through HttpWebRequest and returns the response body
 * as a string; all exceptions are caught inside. The two methods report failure differently: Get
 * returns the literal "FAIL", while Post returns exception message text, so each result must be
 * tested in its own way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Common_QuickStd
{
    public class MyHttp
    {
        #region [ Http Static Function ]
        /// <summary>
        /// nTimeOut is in milliseconds, so the default 30000 waits 30 seconds. GetResponse throws
        /// for error statuses such as 404 or 500, so those end in the catch and yield "FAIL".
        /// </summary>
        public static string Get(string sUrl, Dictionary<string, string> dicHeader = null, int nTimeOut = 30000)
        {
            string sRes = "FAIL";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
                httpWebRequest.Method = "GET";
                httpWebRequest.Timeout = nTimeOut;

                if (dicHeader != null)
                    foreach (KeyValuePair<string, string> row in dicHeader)
                        httpWebRequest.Headers.Add(row.Key, row.Value);

                using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    var statusCode = response.StatusCode;
                    // Compares enum names, so any status other than 200 OK, including another 2xx
                    // such as 204, returns "FAIL" without reading the body.
                    if (!statusCode.ToString().Equals(HttpStatusCode.OK.ToString()))
                        return sRes;

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                        sRes = streamReader.ReadToEnd();
                }

                return sRes;
            }
            catch
            {
                return sRes;
            }
        }

        public static string Post(string sUrl, string sBody = "", Dictionary<string, string> dicHeader = null, int nTimeOut = 30000)
        {
            string sRes = "FAIL";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = nTimeOut;

                if (dicHeader != null)
                    foreach (KeyValuePair<string, string> row in dicHeader)
                        httpWebRequest.Headers.Add(row.Key, row.Value);

                // ContentLength must count UTF-8 bytes, not characters: a two-letter Korean body
                // such as "한글" is 6 bytes. It has to be set before GetRequestStream opens the
                // stream.
                var data = Encoding.UTF8.GetBytes(sBody);
                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                using (WebResponse response = httpWebRequest.GetResponse())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        sRes = streamReader.ReadToEnd();
                    }
                }

                return sRes;
            }
            catch (Exception err)
            {
                // The result reads "<message> -> <inner exception>", with nothing after the arrow
                // when there is no inner exception. Callers therefore cannot test for a fixed
                // sentinel as they can with Get.
                sRes = string.Format("{0} -> {1}", err.Message, err.InnerException);
                return sRes;
            }
        }
        #endregion
    }

}
