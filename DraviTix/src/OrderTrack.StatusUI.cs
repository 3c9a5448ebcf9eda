using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common_QuickStd;
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace DraviTix {
    public partial class OrderTrack : ContentPage {
        async void ChangeStatusUI(EOrderStatus status) {
            if(cts_Status != null) {
                lbStatus.AbortAnimation("FadeTo");
                // Cancelling asks the running status update to stop; awaiting tcs_Status holds the
                // new update until that one has finished, so two updates never change the status
                // label at once.
                cts_Status.Cancel();

                // 스레드에 의한 Status 변경 Wait 하기
                await tcs_Status.Task;
            }
            // None and Finding get no new token source or completion source (their worker runs no
            // status loop to complete it), so a later call will still find the previous pair here.
            // RunDelay gets its own pair, so a later status cancels its fall-back to Finding.
            switch (status) {
                case EOrderStatus.None:
                case EOrderStatus.Finding: break;
                default: {
                    cts_Status = new CancellationTokenSource();
                    tcs_Status = new TaskCompletionSource<bool> ();
                }
                break;
            }
            await Task.Run(() => {
                ChangeStatusUI(status, false);
            });
        }
        void ChangeFeeUI() {
            lbCurFee.Text = $"{m_CurRunFee:n0}원으로 배차중";
            lbNewFee.Text = $"{m_NewRunFee:n0}원으로 재요청";

            // The sign picks the wording: with 5,000 now and 6,000 requested the difference is
            // +1,000, and a negative difference already prints its own minus sign.
            int iDiff = m_NewRunFee - m_CurRunFee;
            if (iDiff > 0)
                lbDiffFee.Text = $"현재요금 +{iDiff:n0}원";
            else if (iDiff < 0)
                lbDiffFee.Text = $"현재요금 {iDiff:n0}원";
            else
                lbDiffFee.Text = "운행요금 변경없음";
        }
        public void SetRunDelayUI() {
            ChangeStatusUI(EOrderStatus.RunDelay);
        }

        async void MyMap_CameraMoveStarted(object sender, CameraMoveStartedEventArgs e) {
            await SetAnimationInvisible();
        }
                  
        void SetAnimationFinding() {
            // Removing before adding keeps the handler attached exactly once, however often the
            // finding animation is started.
            myMap.CameraMoveStarted -= MyMap_CameraMoveStarted;
            myMap.CameraMoveStarted += MyMap_CameraMoveStarted;

            animationView.Opacity = 1;
            animationView.IsVisible = true;
            animationView.Animation = "Resources.finding.json";
            animationView.RepeatMode = RepeatMode.Infinite;
        }
        void SetAnimationRunSure() {
            // The success animation must stay up while the map moves, so camera movement no longer
            // hides it.
            myMap.CameraMoveStarted -= MyMap_CameraMoveStarted;

            animationView.Opacity = 1;
            animationView.IsVisible = true;
            animationView.Animation = "Resources.success.json";
            animationView.RepeatMode = RepeatMode.Restart;
            animationView.OnFinishedAnimation += async (s, e) => {
                await animationView.FadeTo(0, 500);
                animationView.IsVisible = false;
            };
        }
        async Task SetAnimationInvisible() {
            // Skips the fade when nothing is shown, so the handler is only detached after a
            // visible animation has been hidden.
            if (animationView.IsVisible) {
                await animationView.FadeTo(0, 250);
                animationView.IsVisible = false;
                myMap.CameraMoveStarted -= MyMap_CameraMoveStarted;
            }
        }

        // Button Event Handle ------------------------------------------------------------------------------------------
        async void BackButton_Clicked(object sender, EventArgs e) {
            var v = (sender as View);
            // Disabling the button blocks a second tap from starting another pop while this one is
            // still running.
            v.IsEnabled = false;

            // The rider check timer is stopped before leaving, the same as in the hardware back
            // path below.
            TimerChkRider?.Stop();
            await Navigation.PopAsync();

            v.IsEnabled = true;
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnBackButtonPressed() {
            TimerChkRider?.Stop();
            return base.OnBackButtonPressed();
        }
    }
}
