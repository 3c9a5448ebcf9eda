/*
 * Sends edits of an existing order to the server from the OrderEdit page, as part of that page
 * class. UpdateOrder confirms twice with the user. It can then copy edited start, end and stop
 * address fields from OrderList into LoadDataOriginal, update the local settlement record, post
 * OrderList as JSON and mark the local order as requested. UpdateNoNewOrderRequest follows the
 * same confirm, settle and post path, then inserts OrderList as a new local record and increments
 * the update-request count of the original order. Both methods are async void, so callers cannot
 * await them, and both turn a thrown exception into a logged error and an alert.
 */
using Common.Util;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderEdit : ContentPage
    {

        /// <summary>
        /// Callers in UpdateOrder do not await this, so they reset btRequest and return while the
        /// popup push may still be in progress.
        /// </summary>
        public async void DialogBoxMsg()
        {
            await this.Navigation.PushPopupAsync(new DialogLoader1("<완료> 배차요청 시 수정할 수 있습니다.", false));
        }

        /// <summary>
        /// 업데이트 시 확인 메세지 박스 노출 및 조건부 업데이트실행
        /// </summary>
        public async void UpdateOrder(bool DateUpdated, bool Direction)
        {
            // DateUpdated decides whether the credit check and the copying of address fields into
            // LoadDataOriginal run at all. When it is false, the code goes straight to the
            // settlement update and the post.
            try
            {
                await Navigation.PopAllPopupAsync();
                var answer1 = await DisplayAlert("수정요청", "입력정보를 배차실에 요청하시겠습니까?", "요청", "취소");

                // Declining the first prompt closes popups and returns. Declining the second
                // returns without closing them.
                if (answer1)
                {
                    var answer2 = await DisplayAlert("수정요청", "요청되었을 때 시간 변경 또는 금액 변경 시 추가금이 발생하실 수 있습니다. 진행하시겠습니까?", "요청", "취소");

                    if (answer2)
                    {
                        if (DateUpdated)
                        {
                            /*-------------------신용여부 변경시 기사재배차--------------------*/
                            var afterAllocData = OrderList.Where(o => o.요금구분 == "신용" && o.형태 != "M");
                            // The extra popup appears only if at least one entry has 요금구분 "신용" and
                            // a 형태 other than "M", and their 요금 values sum above zero. For
                            // example, two such entries with 요금 0 skip it.
                            if (afterAllocData.Count() > 0 && afterAllocData.Sum(x => x.요금) > 0)
                            {
                                await Task.Delay(100);
                                await Navigation.PopAllPopupAsync();
                                await Task.Delay(100);

                                var popUp = new PopUpMessage("업데이트 요청", "수정할 주문건이 진행중인 자동배차건일 경우\n진행상황이 바뀔 수 있으며,\n배차완료된 거리제 건의 경우 업데이트가 거절될 수 있습니다.\n\n본 주문건을 진행하시겠습니까?", "업데이트요청", "취소");
                                await Navigation.PushPopupAsync(popUp);
                                // Any result other than true closes the popups and cancels the
                                // whole update before anything is sent.
                                var popResult = await popUp.PopUpTaskCompletionSource();

                                if (popResult == true)
                                {
                                    await Navigation.PopAllPopupAsync();
                                }
                                else
                                {
                                    await Navigation.PopAllPopupAsync();
                                    return;
                                }

                            }

                            /* 출발지 정보요청*/
                            var originalStartData = LoadDataOriginal.FirstOrDefault();
                            // The first entry of LoadDataOriginal is changed in place with the
                            // start fields of the first OrderList entry. On an empty list
                            // FirstOrDefault gives null, the field access throws, and the catch
                            // block shows the error alert.
                            var afterStartData = OrderList.FirstOrDefault();
                            // The old search string is kept before it is overwritten, because the
                            // 광역 check below compares old and new values.
                            var originalStartSearch = originalStartData.출발지검색;

                            originalStartData.출발지 = afterStartData.출발지;
                            originalStartData.출발지검색 = afterStartData.출발지검색;
                            originalStartData.출발지도로명코드 = afterStartData.출발지도로명코드;
                            originalStartData.출발지건물번호본번 = afterStartData.출발지건물번호본번;
                            originalStartData.출발지건물번호부번 = afterStartData.출발지건물번호부번;
                            originalStartData.출발지X좌표 = afterStartData.출발지X좌표;
                            originalStartData.출발지Y좌표 = afterStartData.출발지Y좌표;
                            originalStartData.출발지층수 = afterStartData.출발지층수;
                            originalStartData.출발지연락처 = afterStartData.출발지연락처;
                            originalStartData.요청대리점 = afterStartData.요청대리점;
                            originalStartData.예약여부 = afterStartData.예약여부;
                            originalStartData.서브타이틀 = afterStartData.서브타이틀;

                            /* 도착지 정보요청*/
                            var originalEndData = LoadDataOriginal.LastOrDefault();
                            // End fields come from the last entries of each list. When a list
                            // holds one entry, that is the same object that just received the
                            // start fields.
                            var afterEndData = OrderList.LastOrDefault();
                            var originalEndSearch = originalEndData.도착지검색;

                            originalEndData.도착지 = afterEndData.도착지;
                            originalEndData.도착지검색 = afterEndData.도착지검색;
                            originalEndData.도착지도로명코드 = afterEndData.도착지도로명코드;
                            originalEndData.도착지건물번호본번 = afterEndData.도착지건물번호본번;
                            originalEndData.도착지건물번호부번 = afterEndData.도착지건물번호부번;
                            originalEndData.도착지층수 = afterEndData.도착지층수;
                            originalEndData.도착지X좌표 = afterEndData.도착지X좌표;
                            originalEndData.도착지Y좌표 = afterEndData.도착지Y좌표;
                            originalEndData.도착지연락처 = afterEndData.도착지연락처;

                            //광역여부를 보내기전에 체크해준다... 
                            //기존에 출발지검색, 도착지검색이 서울시가 아니며 출발지 도착지가 광역리스트 우선 담당구역에 포함되있으면 바꿔줌

                            if (!GlobalConstant.EnableRemoteAllocIndicators.Contains(originalStartSearch.Substring(0, 2)) && GlobalConstant.EnableRemoteAllocIndicators.Contains(afterStartData.출발지검색.Substring(0, 2)))
                            {
                                // This runs only when the first two characters of the old start
                                // search are not in EnableRemoteAllocIndicators and those of the
                                // new start search are. The result is written to the end entry,
                                // not the start entry. A search string shorter than two characters
                                // makes Substring throw, which ends in the catch block.
                                originalEndData.담당GIS구역 = JsonParse.GetGisArea(afterStartData.출발지검색);
                                originalEndData.광역일반여부 = "G";
                            }

                            // This mirrors the check above for the end address, writing 담당GIS구역
                            // and 광역일반여부 "G" into the start entry.
                            if (!GlobalConstant.EnableRemoteAllocIndicators.Contains(originalEndSearch.Substring(0, 2)) && GlobalConstant.EnableRemoteAllocIndicators.Contains(afterEndData.도착지검색.Substring(0, 2)))
                            {
                                originalStartData.담당GIS구역 = JsonParse.GetGisArea(afterEndData.도착지검색);
                                originalStartData.광역일반여부 = "G";
                            }



                            /* 경유지(stop1) 정보요청*/
                            if (LoadDataOriginal.Count() == 5 && LoadDataOriginal.Count() == OrderList.Count())
                            {
                                // With five entries in both lists, indices 1 to 3 sit between the
                                // first and last entries, and only their 출발지 fields are copied.
                                var originalStop1Data = LoadDataOriginal[1];
                                var afterStop2oint1Data = OrderList[1];

                                originalStop1Data.출발지 = afterStop2oint1Data.출발지;
                                originalStop1Data.출발지검색 = afterStop2oint1Data.출발지검색;
                                originalStop1Data.출발지도로명코드 = afterStop2oint1Data.출발지도로명코드;
                                originalStop1Data.출발지건물번호본번 = afterStop2oint1Data.출발지건물번호본번;
                                originalStop1Data.출발지건물번호부번 = afterStop2oint1Data.출발지건물번호부번;
                                originalStop1Data.출발지층수 = afterStop2oint1Data.출발지층수;
                                originalStop1Data.출발지X좌표 = afterStop2oint1Data.출발지X좌표;
                                originalStop1Data.출발지Y좌표 = afterStop2oint1Data.출발지Y좌표;
                                originalStop1Data.출발지연락처 = afterStop2oint1Data.출발지연락처;
                            }
                            else if ((LoadDataOriginal.Count() == 4 && OrderList.Count() == 5) || (LoadDataOriginal.Count() == 5 && OrderList.Count() == 4))
                            {
                                // A change between four and five entries stops the update: the
                                // dialog is shown, the button text is reset and nothing is sent.
                                // Other count pairs, such as three and four, match neither branch
                                // and go on to the post without copying stops.
                                DialogBoxMsg();
                                btRequest.Text = "접수요청하기";
                                return;
                            }

                            /* 경유지(stop2) 정보요청*/
                            if (LoadDataOriginal.Count() == 5 && LoadDataOriginal.Count() == OrderList.Count())
                            {
                                var originalStop2Data = LoadDataOriginal[2];
                                var afterStop2Data = OrderList[2];

                                originalStop2Data.출발지 = afterStop2Data.출발지;
                                originalStop2Data.출발지검색 = afterStop2Data.출발지검색;
                                originalStop2Data.출발지도로명코드 = afterStop2Data.출발지도로명코드;
                                originalStop2Data.출발지건물번호본번 = afterStop2Data.출발지건물번호본번;
                                originalStop2Data.출발지건물번호부번 = afterStop2Data.출발지건물번호부번;
                                originalStop2Data.출발지층수 = afterStop2Data.출발지층수;
                                originalStop2Data.출발지X좌표 = afterStop2Data.출발지X좌표;
                                originalStop2Data.출발지Y좌표 = afterStop2Data.출발지Y좌표;
                                originalStop2Data.출발지연락처 = afterStop2Data.출발지연락처;
                            }
                            else if ((LoadDataOriginal.Count() == 4 && OrderList.Count() == 5) || (LoadDataOriginal.Count() == 5 && OrderList.Count() == 4))
                            {
                                DialogBoxMsg();
                                btRequest.Text = "접수요청하기";
                                return;
                            }

                            /* 경유지(stop3) 정보요청*/
                            if (LoadDataOriginal.Count() == 5 && LoadDataOriginal.Count() == OrderList.Count())
                            {
                                var originalStop3Data = LoadDataOriginal[3];
                                var afterStop3Data = OrderList[3];

                                originalStop3Data.출발지 = afterStop3Data.출발지;
                                originalStop3Data.출발지검색 = afterStop3Data.출발지검색;
                                originalStop3Data.출발지도로명코드 = afterStop3Data.출발지도로명코드;
                                originalStop3Data.출발지건물번호본번 = afterStop3Data.출발지건물번호본번;
                                originalStop3Data.출발지건물번호부번 = afterStop3Data.출발지건물번호부번;
                                originalStop3Data.출발지층수 = afterStop3Data.출발지층수;
                                originalStop3Data.출발지X좌표 = afterStop3Data.출발지X좌표;
                                originalStop3Data.출발지Y좌표 = afterStop3Data.출발지Y좌표;
                                originalStop3Data.출발지연락처 = afterStop3Data.출발지연락처;
                            }
                            else if ((LoadDataOriginal.Count() == 4 && OrderList.Count() == 5) || (LoadDataOriginal.Count() == 5 && OrderList.Count() == 4))
                            {
                                DialogBoxMsg();
                                btRequest.Text = "접수요청하기";
                                return;
                            }

                            /* 경유지(4,5) 도막배송에는 없음*/
                            if (LoadDataOriginal.Count() == 4 && LoadDataOriginal.Count() == OrderList.Count())
                            {

                            }
                            else if ((LoadDataOriginal.Count() == 4 && OrderList.Count() == 5) || (LoadDataOriginal.Count() == 5 && OrderList.Count() == 4))
                            {
                                DialogBoxMsg();
                                btRequest.Text = "접수요청하기";
                                return;
                            }
                        }

                        // The local settlement record for AppSettings.RequestAgent is written
                        // before the post, so it stays changed even if the post below fails.
                        await DataBase.Instance.Update대리점정산내역(AppSettings.RequestAgent, OrderViewModel.Instance.요금계산각.총요금, OrderViewModel.Instance.요금계산각.핸드링피);
                        // These fees are set only on the first entry of OrderList, the list that
                        // is serialised below.
                        OrderList[0].대리점요금 = OrderViewModel.Instance.요금계산각.총요금;
                        OrderList[0].추가금 = OrderViewModel.Instance.요금계산각.핸드링피;

                        // 기본요금 is the total minus the destination surcharge and the handling fee.
                        // For example, 총요금 50000, 도착지초과요금 8000 and 핸드링피 2000 give 42000.
                        double 기본요금 = OrderViewModel.Instance.요금계산각.총요금 - (OrderViewModel.Instance.요금계산각.도착지초과요금 + OrderViewModel.Instance.요금계산각.핸드링피);
                        // The JSON is built from OrderList, not from the updated LoadDataOriginal
                        // entries, with the phone number, device platform and the three fee parts
                        // passed separately.
                        string jsonOrderform = JsonParse.ToOrderJson(OrderList, false, UserData.GetPhone(), UserData.Instance.CurrentDevice.Platform, 기본요금, OrderViewModel.Instance.요금계산각.도착지초과요금, OrderViewModel.Instance.요금계산각.핸드링피);

                        var stringContent = new StringContent(content: jsonOrderform, encoding: Encoding.UTF8, mediaType: "application/json");

                        HttpClient httpClient;

                        // The timeout is GlobalConstant.CONNECTION_TIMEOUT seconds. When it
                        // elapses, PostAsync throws and the catch block shows the error alert.
                        httpClient = new HttpClient()
                        {
                            Timeout = TimeSpan.FromSeconds(GlobalConstant.CONNECTION_TIMEOUT),
                        };

                        // The client is disposed when this block ends, whether the post succeeds
                        // or throws.
                        using (httpClient)
                        {
                            // EnsureSuccessStatusCode throws on a non-success status, so the local
                            // state updates below run only after the server accepted the post.
                            var postURL = await AppConfigService.Instance.OrderSendURL();
                            (await httpClient.PostAsync(postURL, stringContent)).EnsureSuccessStatusCode();
                        }

                        // The local order keyed by StartData.주문번호 is moved to ORDER_STATE.주문요청,
                        // and the data linked by StartData.서버DB입력 is then updated.
                        await DataBase.Instance.UpdateAfterOrderSend(ORDER_STATE.주문요청, StartData.주문번호);
                        await App.Database.Update주문연동데이터S2K(StartData.서버DB입력);
                        btRequest.Text = "접수요청하기";
                        await Navigation.PopAllPopupAsync();
                    }
                    else
                    {
                        return;
                    }              
                }
                else
                {
                    await Navigation.PopAllPopupAsync();
                    return;
                }

                // This is reached only when both prompts were accepted and no check returned
                // early, and ODEClick runs last.
                await Navigation.PopAllPopupAsync();
                ODEClick();
            }
            catch (Exception ex)
            {
                // Every failure, from a null entry to a rejected post, gets the same log and
                // alert. Local writes made before the failure are not undone.
                App.DebugExLog(ex);
                await DisplayAlert("API 전송오류", "API 전송 처리에 오류가 발생하였습니다. 관리자에게 문의하시기 바랍니다.", "닫기");
            }
        }

        /// <summary>
        /// This confirms twice, updates the settlement record and posts OrderList. It then stores
        /// OrderList locally as a new order under a new 임시번호 and counts the update request against
        /// StartData.주문번호. Declining the first prompt still closes popups, ends loading and
        /// refreshes the indicator, while declining the second returns without doing so.
        /// </summary>
        public async void UpdateNoNewOrderRequest()
        {
            try
            {
                var answer1 = await DisplayAlert("수정요청", "결제상황을 변경하여 신규주문으로 요청하시겠습니까?", "요청", "취소");

                if (answer1)
                {
                    var answer2 = await DisplayAlert("수정요청", "요청되었을 때 시간 변경 또는 금액 변경 시 추가금이 발생하실 수 있습니다. 진행하시겠습니까?", "요청", "취소");

                    if (answer2)
                    {
                        Log.Logger.Debug("inh_defend_count : " + OrderViewModel.Instance.SummaryUnit.inh_defend_count.ToString());

                        //대리점 정산금액 업데이트
                        Log.Logger.Debug("업데이트 전 대리점정산내역 : " + await DataBase.Instance.Get대리점정산내역(AppSettings.RequestAgent));
                        await DataBase.Instance.Update대리점정산내역(AppSettings.RequestAgent, OrderViewModel.Instance.요금계산각.총요금, OrderViewModel.Instance.요금계산각.핸드링피);
                        Log.Logger.Debug("업데이트 후 대리점정산내역 : " + await DataBase.Instance.Get대리점정산내역(AppSettings.RequestAgent));

                        OrderList[0].대리점요금 = OrderViewModel.Instance.요금계산각.총요금;
                        OrderList[0].추가금 = OrderViewModel.Instance.요금계산각.핸드링피;
                        // Unlike UpdateOrder, the first entry also gets 거리제보험 from
                        // SummaryUnit.inh_defend_count before it is serialised.
                        OrderList[0].거리제보험 = OrderViewModel.Instance.SummaryUnit.inh_defend_count;

                        // This uses the same split as UpdateOrder: the total minus the destination
                        // surcharge and the handling fee.
                        double 기본요금 = OrderViewModel.Instance.요금계산각.총요금 - (OrderViewModel.Instance.요금계산각.도착지초과요금 + OrderViewModel.Instance.요금계산각.핸드링피);
                        string jsonOrderform = JsonParse.ToOrderJson(OrderList, false, UserData.GetPhone(), UserData.Instance.CurrentDevice.Platform, 기본요금, OrderViewModel.Instance.요금계산각.도착지초과요금, OrderViewModel.Instance.요금계산각.핸드링피);

                        var stringContent = new StringContent(content: jsonOrderform, encoding: Encoding.UTF8, mediaType: "application/json");

                        HttpClient httpClient;

                        httpClient = new HttpClient()
                        {
                            Timeout = TimeSpan.FromSeconds(GlobalConstant.CONNECTION_TIMEOUT),
                        };

                        using (httpClient)
                        {
                            var postURL = await AppConfigService.Instance.OrderSendURL();
                            (await httpClient.PostAsync(postURL, stringContent)).EnsureSuccessStatusCode();
                        }
                        // This runs only after a successful post, because EnsureSuccessStatusCode
                        // throws otherwise.
                        await App.Database.Update주문연동데이터S2K(StartData.서버DB입력);
                        // InsertAsync stores OrderList as a new local record with the phone number
                        // and the encrypted platform, then returns its number. The 주문중 state is
                        // set on that new number, not on StartData.주문번호.
                        var 임시번호 = await DataBase.Instance.InsertAsync(OrderList, UserData.GetPhone(), EncryptData(UserData.Instance.CurrentDevice.Platform));
                        await DataBase.Instance.UpdateAfterOrderSend(ORDER_STATE.주문중, 임시번호);
                        Log.Logger.Debug("업데이트 횟수 조회 : " + await DataBase.Instance.Get접수요청건업데이트요청(StartData.주문번호.ToString()));
                        // The update-request count is incremented for the original order number,
                        // passed as a string.
                        await DataBase.Instance.Update접수요청건업데이트요청(StartData.주문번호.ToString());
                        Log.Logger.Debug("업데이트 성공 후 횟수 조회 : " + await DataBase.Instance.Get접수요청건업데이트요청(StartData.주문번호.ToString()));
                    }
                    else
                    {
                        return;
                    }
                }

                // This is reached both after a successful send and when the first prompt is
                // declined.
                await Navigation.PopAllPopupAsync();
                Loading(false);
                UpdateIndicator();
                return;
            }
            catch (Exception ex)
            {
                // Failures get the same handling as in UpdateOrder: the settlement update may
                // already be written when the post fails.
                App.DebugExLog(ex);
                await DisplayAlert("API 전송오류", "API 전송 처리에 오류가 발생하였습니다. 관리자에게 문의하시기 바랍니다.", "닫기");
            }
        }
    }
}
