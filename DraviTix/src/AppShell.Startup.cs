/*
 * Runs the app's first-load sequence once, when the flyout item first appears. It stops the app
 * during the Seoul-time maintenance window and waits for remote config. It enforces the minimum
 * build, then either checks a guest's phone number against a fixed sub-list or reloads the
 * member's customer record. For a member it resolves sub-member details and starts background
 * loads. App.IsBasicInfoCompleted and then App.IsFirstLoadingCompleted are completed only when
 * execution reaches the end; every early return leaves both unset.
 */
using DraviTix.Util;
using System;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DraviTix.NativeService;
using Xamarin.Forms.Xaml;
using System.Data.SqlTypes;
using DraviTix.Util.JsonModel;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using System.Timers;
using System.Linq.Expressions;

namespace DraviTix
{
    public partial class AppShell : Shell
    {
        async void FlyoutItem_Appearing(object sender, EventArgs e)
        {
            var item = sender as FlyoutItem;
            // Unsubscribing first means later appearances of the item do not repeat the checks and
            // network calls.
            item.Appearing -= FlyoutItem_Appearing;
            //서버 점검시간 00:00이후~07:00(KST) 전까지는, 안내문만 띄우고 앱 끄기.
            try
            {
                TimeZoneInfo timeZone_SEOUL = TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul");
                DateTime nowTime_SEOUL = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone_SEOUL);
                // The first test is always true, so only the hour matters: 06:59 KST shows the
                // alert and exits, while 07:00 continues.
                if (nowTime_SEOUL.Hour >= 0 && nowTime_SEOUL.Hour < 7)
                {
                    await DisplayAlert("서버점검중", $"서버점검 시간입니다. (00:00~07:00)", "확인");
                    DependencyService.Get<IExitService>().ExitApp();
                    return;
                }
            }
            catch (Exception ex)
            {
                // If the time zone lookup or conversion throws, the error is reported and startup
                // continues without the maintenance check.
                Crashes.TrackError(ex);
            }

            // 팝업창 표시
            var loadingIndi = new PopupIndicator();
            loadingIndi.Show();

            // Read Firebase 완료될때까지 대기
            await App.IsRemoteConfigFetched.Task;

            // Builds that are plain numbers are compared numerically; any other form falls back
            // to a string comparison. A null MinimumBuild disables the gate.
            if (null != App.ConfigManager.MyVersion.MinimumBuild && AppSetting.CompareBuild(AppInfo.BuildString, App.ConfigManager.MyVersion.MinimumBuild) < 0)
            {
                // The indicator is closed before MainPage is replaced, because this return skips
                // the close near the end.
                await loadingIndi.Close();
                Application.Current.MainPage = new UpdatePage();
                return;
            }

            // 미로그인유저는 회원정보 체크하지 않기.
            if (!App.IsMember)
            {
                // Swapping the handlers makes a tap on the user section open login instead of the
                // user's own info.
                tgrUserSection.Tapped -= MyInfo_Tapped;
                tgrUserSection.Tapped += Login_Tapped;

                // A null list counts as no match. A matching phone whose position is "송금불가" gets
                // NoTrans, and any other match gets NoOrder and NoLogin combined as flags.
                var memberList = await App.RestService.GetSubList("95385669");
                var checkUser = memberList?.FirstOrDefault(x => x.전화번호 == VM.TelNumber);
                if (null != checkUser)
                {
                    //송금가능여부.
                    if (checkUser.담당직위 == "송금불가")
                    {
                        VM.NoUsage = ENoUsage.NoTrans;
                    }
                    else
                    {
                        VM.NoUsage = ENoUsage.NoOrder | ENoUsage.NoLogin;
                    }
                }
            }
            else
            {
                // 회원정보 다시 불러오기
                CustCodeData custCodeInfo;
                // The loop ends when a record arrives or on a return. NODATA and a suspended
                // record both force a logout, and other failures let the user retry or exit.
                do
                {
                    custCodeInfo = await App.RestService.GetMainInfo(Preferences.Get("cust_code", null));
                    if (null == custCodeInfo)
                    {
                        if (EResultCode.NODATA == App.RestService.eResultCode)
                        {
                            await ForceLogout();

                            await loadingIndi.Close();
                            return;
                        }
                        else
                        {
                            // 고객정보조회에 실패하였습니다. 재시도 or 앱종료
                            if (!await DisplayAlert("고객정보 조회실패", "서버에서 고객정보를 불러오기가 실패하였습니다.", "재시도", "앱종료"))
                            {
                                await loadingIndi.Close();
                                DependencyService.Get<IExitService>().ExitApp();
                                return;
                            }
                        }
                    }
                    // 정지처리된 고객일때
                    else if (custCodeInfo.사용여부 == "N")
                    {
                        await ForceLogout();

                        await loadingIndi.Close();
                        return;
                    }
                }
                while (null == custCodeInfo);

                // The user counts as a sub-member when the device number matches neither phone on
                // the record. For example, a record holding A and B with device number C gives
                // true.
                VM.IsSubMember = ((custCodeInfo.전화번호 != VM.TelNumber) && (custCodeInfo.전화번호2 != VM.TelNumber));

                // 서브유저면 서브유저정보도 업데이트 시킨다.
                if (VM.IsSubMember)
                {
                    var SubUserInfoList = await App.RestService.GetSubList(Preferences.Get("cust_code", null));
                    // A null list with any result code other than NODATA falls through, and the
                    // main record is used unchanged.
                    if (null == SubUserInfoList)
                    {
                        if (EResultCode.NODATA == App.RestService.eResultCode)
                        {
                            await ForceLogout();

                            await loadingIndi.Close();
                            return;
                        }
                    }
                    else
                    {
                        var subChildInfo = (from m in SubUserInfoList
                                            where m.전화번호 == VM.TelNumber
                                            select m).FirstOrDefault();

                        if (null == subChildInfo)
                        {
                            await ForceLogout();

                            await loadingIndi.Close();
                            return;
                        }
                        else
                        {
                            // The sub-user's own sequence, department and position overwrite the
                            // main record's values before VM receives it.
                            custCodeInfo.순번 = subChildInfo.순번;
                            custCodeInfo.부서명 = subChildInfo.부서명;
                            custCodeInfo.담당직위 = subChildInfo.담당직위;
                        }
                    }
                }
                VM.UpdateCustInfo(custCodeInfo);

                // These three loads run without being awaited, so their failures are not seen
                // here; only the card list is awaited before continuing.
                _ = Task.Run(LoadStartDestList);
                _ = Task.Run(async () =>
                {
                    await SaveDeviceInfoToMemo(custCodeInfo);
                });
                _ = Task.Run(async () => 
                {
                    await LoadCompInfo(custCodeInfo);
                });
                await VM.LoadCardList();
            }

            // Unlike the earlier closes, this one is not awaited.
            loadingIndi.Close();
            App.IsBasicInfoCompleted.TrySetResult(true);

            // A build below StoreBuild only offers an update through a slide alert and does not
            // block the app the way MinimumBuild does.
            if (null != App.ConfigManager.MyVersion.StoreBuild && AppSetting.CompareBuild(AppInfo.BuildString, App.ConfigManager.MyVersion.StoreBuild) < 0)
            {
                var newVersionAlert = new SlideAlertView("업데이트 알림", $"앱의 새로운 버전이 있습니다.\n업데이트를 진행할까요?");
                newVersionAlert.Show();
            }

            // 오늘 공지사항 X표시 했으면 공지사항 보여주지 않는다.
            if (false == string.IsNullOrWhiteSpace(App.ConfigManager.MyNotice.Content))
            {
                var ignoreDate = Preferences.Get("ignore_date_notice", null);
                // A stored yyyy-MM-dd value from an earlier day sorts below today's string, so a
                // notice dismissed yesterday shows again today.
                if (ignoreDate == null || String.Compare(ignoreDate, DateTime.Now.ToString("yyyy-MM-dd")) < 0)
                {
                    var noticeAlert = new SlideAlertView(string.IsNullOrWhiteSpace(App.ConfigManager.MyNotice.Title) ? "공지사항" : App.ConfigManager.MyNotice.Title, $"{App.ConfigManager.MyNotice.Content}");
                    noticeAlert.Show();
                }
            }

            // The alerts are shown without being awaited, so this completes while they may still
            // be on screen.
            App.IsFirstLoadingCompleted.TrySetResult(true);
        }
    }
}
