/*
 * Static UI and device helpers built on Xamarin.Forms, the Xamarin Community Toolkit and
 * Xamarin.Essentials, so callers can fire them without their own error handling. The message
 * helpers show snack bars and toasts on Application.Current.MainPage, the page helpers work on
 * that page's navigation stack, and the device helpers vibrate, give haptic feedback or open the
 * phone dialer. Everything except the two animation helpers runs inside a try block that catches
 * Exception and either reports it to App Center Crashes or drops it, so those failures do not
 * reach the caller.
 */
using Common_QuickStd;
using Microsoft.AppCenter.Crashes;
using DraviTix.NativeService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DraviTix.Util
{
    class Common
    {
        #region 스넥바
        /// <summary>
        /// Duration is in milliseconds; the default 5000 keeps the bar up for five seconds unless
        /// the action button is tapped first.
        /// </summary>
        public static void SnackBar (string message, int duration = 5000, string actionText = null, Func<Task> action = null)
        {
            try
            {
                var snackBarOptions = new SnackBarOptions
                {
                    MessageOptions = new MessageOptions
                    {
                        Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(15) : new Thickness(),
                        Foreground = Color.White,
                        Font = Font.SystemFontOfSize(18),
                        Message = message
                    },
                    BackgroundColor = Color.FromHex("#333333"),
                    Duration = TimeSpan.FromMilliseconds(duration),
                    Actions = new List<SnackBarActionOptions>
                    {
                        new SnackBarActionOptions
                        {
                            // Only iOS gets extra padding here and on the message; other platforms
                            // use an empty Thickness.
                            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0,0,15,0) : new Thickness(),
                            ForegroundColor = Color.DeepSkyBlue,
                            Font = Font.SystemFontOfSize(18),
                            Text = actionText ?? "닫기",
                            Action = action ?? new Func<Task>(()=> { return Task.CompletedTask; })
                        }
                    }
                };

                // The returned task is not awaited, so the method returns while the bar is still
                // showing.
                Application.Current.MainPage.DisplaySnackBarAsync(snackBarOptions);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region 토스트
        public static void Toast (string message, EToastDuration duration = EToastDuration.SHORT)
        {
            try
            {
                // Android shows a native toast through the IToast service; every other platform
                // uses the toolkit toast built below.
                if (Device.RuntimePlatform == "Android")
                {
                    if (duration == EToastDuration.SHORT)
                    {
                        DependencyService.Get<IToast>().ShortShow(message);
                    }
                    else
                    {
                        DependencyService.Get<IToast>().LongShow(message);
                    }
                }
                else
                {
                    // Durations are fixed here: LONG shows for 4000 ms and anything else for 2500
                    // ms.
                    var toastOptions = new ToastOptions
                    {
                        MessageOptions = new MessageOptions
                        {
                            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(15) : new Thickness(),
                            Foreground = Color.White,
                            Font = Font.SystemFontOfSize(18),
                            Message = message
                        },
                        BackgroundColor = Color.FromHex("#333333"),
                        Duration = duration == EToastDuration.LONG ? TimeSpan.FromMilliseconds(4000) : TimeSpan.FromMilliseconds(2500)
                    };

                    Application.Current.MainPage.DisplayToastAsync(toastOptions);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region 단일 페이지 열기
        public static async Task SinglePagePushAsync<T> () where T : Page, new()
        {
            try
            {
                // A page is pushed only when no page of type T (or a subclass of it) is already on
                // the stack, so a repeated tap cannot open a second copy.
                if (!Application.Current.MainPage.Navigation.NavigationStack.Any(x => x is T))
                {
                    T page = new T();

                    await Application.Current.MainPage.Navigation.PushAsync(page);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region 연타 방지
        /// <summary>
        /// The task is expected to be started already; the sender stays disabled only while this
        /// method awaits it.
        /// </summary>
        public static async Task PreventDoubleTapAsync (object sender, Task task)
        {
            try
            {
                // A task still in the Created state has never been started, so it is neither
                // awaited nor started here and the method returns at once.
                if (task.Status != TaskStatus.Created)
                {
                    if (sender is Xamarin.Forms.View)
                    {
                        (sender as Xamarin.Forms.View).IsEnabled = false;

                        // The finally block re-enables the view even when the task faults, so a
                        // failed action cannot leave the control disabled.
                        try
                        {
                            await task;
                        }
                        finally
                        {
                            (sender as Xamarin.Forms.View).IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Senders that are not Views have nothing to disable, so the task is
                        // simply awaited.
                        await task;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the awaited task end up here and are reported rather than
                // rethrown.
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region 지원, 미지원 기능
        #region 진동
        public static void Vibrate()
        {
            try
            {
                // Vibrates for 100 milliseconds; devices without vibration fall into the empty
                // catch blocks.
                Vibration.Vibrate(100);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
        #endregion

        #region haptic Feedback
        // refer https://docs.microsoft.com/ko-kr/xamarin/essentials/haptic-feedback?context=xamarin%2Fxamarin-forms&tabs=android
        // stronginged type https://docs.microsoft.com/ko-kr/dotnet/api/xamarin.essentials.hapticfeedbacktype?view=xamarin-essentials#definition
        public static void Feedback()
        {
            try
            {
                // A single click-type haptic pulse; unsupported devices fail silently like
                // Vibrate.
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }

        }
        #endregion
        #endregion

        #region 폰다이얼로 열기
        public static void OpenPhoneDialer(string phoneNumber)
        {
            try
            {
                PhoneDialer.Open(phoneNumber);
            }
            catch (FeatureNotSupportedException)
            {
                // Only the unsupported case tells the user to call by hand; the alert is not
                // awaited and other failures are silent.
                Application.Current.MainPage.DisplayAlert("", "자동 전화걸기를 지원하지 않는 상태입니다. 수동으로 연락바랍니다.", "확인");
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
        #endregion

        #region 애니메이션
        public static async Task ShakeAnimate(VisualElement view)
        {
            // Each step lasts 50 ms, and the offsets shrink from 15 to 10 to 5 pixels, so the
            // shake takes about 300 ms and fades out.
            uint timeout = 50;
            await view.TranslateTo(-15, 0, timeout);
            await view.TranslateTo(15, 0, timeout);
            await view.TranslateTo(-10, 0, timeout);
            await view.TranslateTo(10, 0, timeout);
            await view.TranslateTo(-5, 0, timeout);
            await view.TranslateTo(5, 0, timeout);

            // The last step leaves the view 5 pixels to the right, so it is put back at its
            // resting position.
            view.TranslationX = 0;
        }

        public static void BounceAnimate(VisualElement view)
        {
            var testChildAnimations = new Animation();

            // The parent animation's progress runs from 0 to 1; this child lifts the view 40 units
            // upward during the first quarter.
            testChildAnimations.Add(0, 0.25, new Animation(v => view.TranslationY = v, 0, -40));

            // The second quarter drops it back to 0 with a bounce ease; the remaining half of each
            // cycle is a pause at rest.
            testChildAnimations.Add(0.25, 0.5, new Animation(v => view.TranslationY = v, -40, 0, Easing.BounceOut));

            // Frames every 16 ms over a 1000 ms cycle, and repeat always returns true, so the
            // bounce loops until the animation with this name is aborted.
            testChildAnimations.Commit(view, "AppleIconBounceChildAnimations", 16, 1000, repeat: () => true);
        }
        #endregion
    }
}
