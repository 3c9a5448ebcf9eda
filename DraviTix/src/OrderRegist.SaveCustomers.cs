/*
 * Saves the order's start and destination as customer records in the background for members. Each
 * side is sent with SaveMainInfo, and the code that comes back is linked to the user's stored
 * cust_code with SaveStartDestList. The record is then appended to App.MyCustomers. Start is
 * processed fully before destination, and a failure on one side does not stop the other.
 */
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms;
using DraviTix.ViewModel;
using DraviTix.Model;
using Newtonsoft.Json;
using DraviTix.Util;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DraviTix.Util.JsonModel;
using Newtonsoft.Json.Linq;
using Plugin.CloudFirestore;
using System.Security.Cryptography;
using Rg.Plugins.Popup.Services;

namespace DraviTix {
    public partial class OrderRegist : global::Xamarin.Forms.ContentPage {

        private void SaveCustomerList() {
            // Non-members return here, so nothing is sent and App.MyCustomers is left unchanged.
            if (!App.IsMember) return;
            // The form resets (a new VM) right after this call, so the task reads the order's own VM.
            var VM = this.VM;
            // The task is not awaited, so the caller continues at once. Any exception thrown
            // inside it is not seen by the caller.
            Task.Run(async () => {
                if(VM.ShouldSaveStart) {
                    // SelectNameOrDong receives both the name and the address parts; the result is
                    // used as both S고객명 and the later MainText/CustName, so the server record and
                    // the local entry carry the same name.
                    var name = TextExtensions.SelectNameOrDong(VM.StartCustName, VM.StartSiGuDong);
                    // StartSiGuDong is indexed 0 to 3, so it must hold at least four parts. The
                    // coordinates are scaled by 360000 and truncated by the int cast; for example,
                    // a longitude of 127.5 becomes 45900000.
                    var c = new CustTelData {
                        S거래구분 = "1",
                        S고객명 = name,
                        S부서명 = VM.StartDeptName,
                        S담당직위 = VM.StartChargeName,
                        S전화번호 = VM.MyTelToZero(VM.StartTelNum),
                        S기준동명 = VM.StartSiGuDong[2],
                        NLON = (int)(VM.StartPosition.Longitude * 360000),
                        NLAT = (int)(VM.StartPosition.Latitude * 360000),
                        S시도명 = VM.StartSiGuDong[0],
                        S군구명 = VM.StartSiGuDong[1],
                        S동명 = VM.StartSiGuDong[2],
                        S리명 = VM.StartSiGuDong[3],
                        S상세위치 = $"{VM.StartSiGuDong[0]} {VM.StartSiGuDong[1]} {VM.StartSiGuDong[2]} {VM.StartSiGuDong[3]} / {VM.StartAddressExt}"
                    };
                    // Runs after the record is fully built and before it is sent, so whatever it
                    // adds to c goes out with SaveMainInfo.
                    TextExtensions.AddCustIdJukyo(c, false);
                    var resultCode = await App.RestService.SaveMainInfo(c);
                    // A null result code means the main save produced no customer code; in that
                    // case the side is skipped silently, with no list save and no report.
                    if (resultCode != null) {
                        //거래처리스트 저장
                        if(await App.RestService.SaveStartDestList(Preferences.Get("cust_code", (string)null), resultCode)) {
                            // Only reached when both server calls succeed, so the local list never
                            // holds a customer that the server did not link.
                            App.MyCustomers.Add(new MyCustomer {
                                MainText = name,
                                SubText = VM.StartAddress,
                                CustCode = resultCode,
                                CustName = name,
                                DeptName = VM.StartDeptName,
                                ChargeName = VM.StartChargeName,
                                TelNumber = VM.MyTelToZero(VM.StartTelNum),
                                Dong = VM.StartSiGuDong[2],
                                AddressDetail = VM.StartAddressExt
                            });
                        } else {
                            // Reports the failed link with the user's cust_code and the new code,
                            // but the main record saved above is kept.
                            App.RestService.SendSlack("출발지 거래처 저장 실패", $"{Preferences.Get("cust_code", (string)null)} -> {resultCode}", nameof(SaveCustomerList), "https://hooks.slack.com/services/YOUR_WORKSPACE/YOUR_CHANNEL/YOUR_WEBHOOK_TOKEN");
                        }
                    }
                    
                }
                // Checked independently of the start side, so the destination is saved even if the
                // start failed or was not requested.
                if (VM.ShouldSaveDest) {
                    var name = TextExtensions.SelectNameOrDong(VM.DestCustName, VM.DestSiGuDong);
                    var c = new CustTelData {
                        S거래구분 = "1",
                        S고객명 = name,
                        S부서명 = VM.DestDeptName,
                        S담당직위 = VM.DestChargeName,
                        S전화번호 = VM.MyTelToZero(VM.DestTelNum),
                        S기준동명 = VM.DestSiGuDong[2],
                        NLON = (int)(VM.DestPosition.Longitude * 360000),
                        NLAT = (int)(VM.DestPosition.Latitude * 360000),
                        S시도명 = VM.DestSiGuDong[0],
                        S군구명 = VM.DestSiGuDong[1],
                        S동명 = VM.DestSiGuDong[2],
                        S리명 = VM.DestSiGuDong[3],
                        S상세위치 = $"{VM.DestSiGuDong[0]} {VM.DestSiGuDong[1]} {VM.DestSiGuDong[2]} {VM.DestSiGuDong[3]} / {VM.DestAddressExt}"
                    };
                    TextExtensions.AddCustIdJukyo(c, false);
                    string resultCode = await App.RestService.SaveMainInfo(c);
                    if (resultCode != null) {
                        //거래처리스트 저장
                        if(await App.RestService.SaveStartDestList(Preferences.Get("cust_code", (string)null), resultCode)) {
                            App.MyCustomers.Add(new MyCustomer {
                                MainText = name,
                                SubText = VM.DestAddress,
                                CustCode = resultCode,
                                CustName = name,
                                DeptName = VM.DestDeptName,
                                ChargeName = VM.DestChargeName,
                                TelNumber = VM.MyTelToZero(VM.DestTelNum),
                                Dong = VM.DestSiGuDong[2],
                                AddressDetail = VM.DestAddressExt
                            });
                        } else {
                            // Same reporting as the start side, labelled for the destination.
                            App.RestService.SendSlack("도착지 거래처 저장 실패", $"{Preferences.Get("cust_code", (string)null)} -> {resultCode}", nameof(SaveCustomerList), "https://hooks.slack.com/services/YOUR_WORKSPACE/YOUR_CHANNEL/YOUR_WEBHOOK_TOKEN");
                        }
                    }
                }
            });
        }
    }
}
