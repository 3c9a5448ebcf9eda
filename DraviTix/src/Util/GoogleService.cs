/*
 * Reads and writes the app's Cloud Firestore data for mileage requests and error logs, using the
 * customer code saved in Preferences to tie a device to its documents. SendMileageRequest writes
 * one document per customer per day into the mileage collection, and CheckMileageRequestToday
 * reads the newest of them back to report its state. Log writes to the log collection on a
 * background task. Each catches its exceptions, reports them to App Center Crashes and stores the
 * message in the shared sErrorMsg field.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.CloudFirestore;
using DraviTix.Model.Firestore;
using DraviTix.NativeService;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DraviTix.Util
{
    public static class GoogleService
    {
        /// <summary>
        /// Holds the message of the last exception caught by any method here; none of them clears
        /// it, so a later success leaves an old message in place.
        /// </summary>
        public static string sErrorMsg = null;

        public static async Task<EMileageStatus> CheckMileageRequestToday()
        {
            try
            {
                var sCustCode = Preferences.Get("cust_code", null);

                // Filters on this customer's code, sorts by request date and keeps one document,
                // so only the latest request is examined.
                var lstMileageRequest = (
                    await CrossCloudFirestore.Current
                        .Instance
                        .Collection("mileage")
                        .WhereEqualsTo("custCode", sCustCode)
                        .OrderBy("requestDate", true)
                        .LimitTo(1)
                        .GetAsync())
                    .ToObjects<MileageRequestData>();

                if (lstMileageRequest.Any())
                {
                    var mReq = lstMileageRequest.First();

                    // A request with no transfer date has not been paid out yet and counts as
                    // waiting.
                    if (mReq.TransferDate is null)
                    {
                        return EMileageStatus.Waiting;
                    }
                    else if (mReq.TransferDate?.AddHours(9).Date == DateTime.Today) // server time is utc
                    {
                        return EMileageStatus.Transfered;
                    }
                }
            }
            catch (Exception ex)
            {
                sErrorMsg = ex.Message;

                Crashes.TrackError(ex);
            }

            // Reached when there is no request, when the latest one was transferred on an earlier
            // day, or after an error.
            return EMileageStatus.NoStatus;
        }

        public static async Task<bool> SendMileageRequest(MileageRequestData request)
        {
            try
            {
                // The ID is today's date as yyyyMMdd followed by the customer code (or
                // "00000000"), so a second request on the same day overwrites the first.
                string sKey = $"{DateTime.Today:yyyyMMdd}{Preferences.Get("cust_code", "00000000")}";

                await CrossCloudFirestore
                    .Current
                    .Instance
                    .Collection("mileage")
                    .Document(sKey)
                    .SetAsync(request);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMsg = ex.Message;

                Crashes.TrackError(ex);

                return false;
            }
        }

        public static void Log(string deviceInfo, string errorMsg, string errorUrl, string exMsg, string exMsg2, string requestContent = null, string responseContent = null)
        {
            // Only device info that contains "Internet" is logged; null device info throws here,
            // outside the try block.
            if (!deviceInfo.Contains("Internet"))
            {
                return;
            }

            // The write runs in a fire-and-forget task, so the caller returns before the log is
            // stored.
            Task.Run(async () =>
            {
                try
                {
                    var log = new LogData
                    {
                        CustCode = Preferences.Get("cust_code", null),
                        CustName = Preferences.Get("cust_name", "비회원"),
                        CustTel = Preferences.Get("tel_number", null),
                        DeviceInfo = deviceInfo,
                        ErrorMessage = errorMsg,
                        ErrorUrl = errorUrl,
                        ExceptionMessage = exMsg,
                        ExceptionInnerMessage = exMsg2,
                        RequestContent = requestContent,
                        ResponseContent = responseContent
                    };

                    // The ID is local time down to hundredths of a second, so two logs within the
                    // same 10 ms share one document and the later write replaces the earlier.
                    await CrossCloudFirestore.Current.Instance
                        .Collection("log")
                        .Document(DateTime.Now.ToString("yyyyMMddHHmmssff"))
                        .SetAsync(log);
                }
                catch (Exception ex)
                {
                    sErrorMsg = ex.Message;

                    Crashes.TrackError(ex);
                }
            });
        }
    }
}
