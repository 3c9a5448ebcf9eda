/*
 * Shows a popup for changing an order's running fee and, for non-mileage payment, its connection
 * fee, and hands the result back to the caller that awaits Show. One constructor works on an
 * OrderViewModel and writes the chosen fees straight into it. The other works on an OrderInfoData
 * and returns base, added, discount and connection fees as a tuple. Fee edits come from typing,
 * from press-and-hold plus/minus buttons driven by a timer, and from preset fee chips, and all of
 * them update the shared runFee, connFee and feeType fields. Apply checks the fee against the
 * limits worked out in the constructor, completes the pending task and closes the popup.
 */
using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using DraviTix.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideFeeView : PopupPage
    {
        /// <summary>
        /// Completed once by whichever of apply, back, background tap or close happens first;
        /// TrySetResult makes any later completion a no-op.
        /// </summary>
        private TaskCompletionSource<(int defFee, int addFee, int disFee, int connFee)> _tcs;
        private OrderViewModel VM { get; set; }
        private OrderInfoData OrderInfo { get; set; }

        /// <summary>
        /// Repeat timer for a held plus or minus button; it is replaced on each press and stopped
        /// on release or when a limit is hit.
        /// </summary>
        private System.Timers.Timer timer;

        private EFeeType feeType;
        private bool isPayMileage;
        private int runFee;
        private int connFee;
        /// <summary>
        /// Limits and step size for runFee, set once in the constructor from the car type or the
        /// mileage balance.
        /// </summary>
        private int curMinFee;
        private int curMaxFee;
        private int curFeeUnit;
        private string curCarName;
        public SlideFeeView(OrderViewModel vm, bool isOrderEdit = false)
        {
            InitializeComponent();

            this.BackgroundColor = Color.Transparent;
            lbTitle.Text = "요금 직접 입력";

            VM = vm;

            feeType = vm.FeeType;
            runFee = vm.RunFee;
            isPayMileage = vm.PayType.ID.Equals(EPayType.Mileage);
            if (isPayMileage)
            {
                // Mileage balance is rounded down to whole thousands, e.g. 12,345 gives a maximum
                // of 12,000.
                curMaxFee = (int)(System.Math.Truncate(AppShell.Instance.VM.Mileage / 1000d) * 1000d);
                if (isOrderEdit)
                {
                    // When editing an order, the fee already charged is added back to the limit,
                    // e.g. 12,000 + 20,000 = 32,000.
                    curMaxFee += runFee;
                }
                slConn.IsVisible = false;
            }
            else
            {
                connFee = vm.ConnFee;
                curMaxFee = CarType.GetMaxFee(vm.CarType.ID);
                chkBox.IsChecked = connFee > 0;
            }

            curMinFee = CarType.GetMinFee(vm.CarType.ID);
            curFeeUnit = CarType.GetControlFeeUnit(vm.CarType.ID);
            curCarName = vm.CarType.Display;

            ChangeCommaTextOneWay(etRunFee, vm.RunFee);
            ChangeCommaTextOneWay(etConnFee, vm.ConnFee);

            List<FeeType> feeTypes = new List<FeeType>();
            // Chips are offered only for positive suggested fees, so the list may be empty.
            if (vm.VirtualFee > 0)
            {
                feeTypes.Add(new FeeType { Id = EFeeType.Virtual, Name = "추천요금", Fee = vm.VirtualFee });
            }
            if (vm.HistoryFee > 0)
            {
                feeTypes.Add(new FeeType { Id = EFeeType.History, Name = "최근요금", Fee = vm.HistoryFee });
            }
            BindableLayout.SetItemsSource(slFeeType, feeTypes);

            // First throws when no chip matches, e.g. FeeType is Virtual while VirtualFee is 0;
            // the catch then leaves every chip in the Normal state.
            try
            {
                switch (vm.FeeType)
                {
                    case EFeeType.Virtual:
                        VisualStateManager.GoToState(slFeeType.Children.First(x => (x.BindingContext as FeeType).Id == EFeeType.Virtual), "Selected");
                        break;
                    case EFeeType.History:
                        VisualStateManager.GoToState(slFeeType.Children.First(x => (x.BindingContext as FeeType).Id == EFeeType.History), "Selected");
                        break;
                }
            }
            catch (Exception) { }
        }

        public SlideFeeView(OrderInfoData orderInfo)
        {
            InitializeComponent();

            this.BackgroundColor = Color.FromHex("b3000000");
            lbTitle.Text = "요금 변경";
            OrderInfo = orderInfo;

            // Read-only order path: the title and backdrop differ, and the result goes out through
            // the tuple instead of a view model.
            ECarType carType = orderInfo.차량종류.CodeToECarType();
            connFee = (int)orderInfo.탁송료;
            isPayMileage = orderInfo.긴급구분 == "M";
            if (isPayMileage)
            {
                // The running fee excludes 탁송료; in the mileage case it is taken from 기사금액 rather
                // than 전체금액.
                runFee = (int)(orderInfo.기사금액 - orderInfo.탁송료);
                curMaxFee = (int)(System.Math.Truncate(AppShell.Instance.VM.Mileage / 1000d) * 1000d);
                curMaxFee += runFee;
                slConn.IsVisible = false;
            }
            else
            {
                runFee = (int)(orderInfo.전체금액 - orderInfo.탁송료);
                curMaxFee = CarType.GetMaxFee(carType);
                chkBox.IsChecked = connFee > 0;
            }
            
            curMinFee = CarType.GetMinFee(carType);
            curFeeUnit = CarType.GetControlFeeUnit(carType);
            curCarName = CarType.GetCarType(carType).Display;

            ChangeCommaTextOneWay(etRunFee, runFee);
            ChangeCommaTextOneWay(etConnFee, connFee);

            List<FeeType> feeTypes = new List<FeeType>();
            // A single chip holding the current fee is added and preselected, so tapping it
            // restores the starting value.
            feeTypes.Add(new FeeType { Id = EFeeType.Normal, Name = "현재요금", Fee = runFee });
            
            BindableLayout.SetItemsSource(slFeeType, feeTypes);
            VisualStateManager.GoToState(slFeeType.Children[0], "Selected");
        }

        public async Task<(int defFee, int addFee, int disFee, int connFee)> Show()
        {
            // A new source is created per call; the popup is pushed and the caller waits until an
            // event handler sets the result.
            _tcs = new TaskCompletionSource<(int defFee, int addFee, int disFee, int connFee)>();

            await PopupNavigation.Instance.PushAsync(this);

            return await _tcs.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // A zero tuple is returned when the popup is dismissed without applying.
            _tcs?.TrySetResult((0, 0, 0, 0));

            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            _tcs?.TrySetResult((0, 0, 0, 0));

            return base.OnBackgroundClicked();
        }

        #region EventHandler

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // The result is set before popping so the awaiting caller resumes with zeros even
            // while the pop animation runs.
            _tcs?.TrySetResult((0, 0, 0, 0));
            await PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }

        private void ConnFeeCheckArea_Tapped(object sender, EventArgs e)
        {
            chkBox.IsChecked = !chkBox.IsChecked;
        }

        //커서 하나를 기준으로 자릿수를 설정하기 위해서는 
        //change는 Text, 지금만시는 Comma 텍스트를 갱신하는것만 수행한다.
        //이벤트가 중첩 호출 될 수 있기 때문에 구독취소 해준다.
        private void ChangeCommaTextOneWay(Entry entry, int fee)
        {
            // The handler is detached while the formatted text is written back, so the assignment
            // does not re-enter TextChanged and loop. An Entry other than the two fee fields is
            // ignored.
            if (entry == etRunFee)
            {
                etRunFee.TextChanged -= RunFee_TextChanged;
                etRunFee.Text = string.Format("{0:n0}", fee);
                etRunFee.TextChanged += RunFee_TextChanged;
            }
            else if (entry == etConnFee)
            {
                etConnFee.TextChanged -= ConnFee_TextChanged;
                etConnFee.Text = string.Format("{0:n0}", fee);
                etConnFee.TextChanged += ConnFee_TextChanged;
            }
        }

        /// <summary>
        /// Puts every chip back to Normal; it is called whenever the fee is changed by anything
        /// other than a chip tap.
        /// </summary>
        private void ClearVisualState()
        {
            foreach (View child in slFeeType.Children)
            {
                VisualStateManager.GoToState(child, "Normal");
            }
        }

        //포커스가 Entry에 위치하도록 0.1초 대기, 네자리 콤마 보정
        private async void RunFee_Focused(object sender, FocusEventArgs e)
        {
            await Task.Delay(100);

            // Places the cursor before the last four characters, the ",000" part. For "25,000"
            // (length 6) the cursor goes to 2, between "25" and ",000"; short texts fall back to
            // 1.
            int cursorPosition = etRunFee.Text.Length - 4;
            etRunFee.CursorPosition = cursorPosition > 0 ? cursorPosition : 1;
        }

        private void RunFee_Unfocused(object sender, FocusEventArgs e)
        {
            // Rounds down to a multiple of 1,000 when focus leaves, e.g. 25,500 has an error of
            // 500 and becomes 25,000.
            int error = runFee % 1000;
            if (error != 0)
            {
                Common.Toast("1,000원 단위만 가능합니다.", EToastDuration.SHORT);
                runFee -= error;
                ChangeCommaTextOneWay(etRunFee, runFee);
                ClearVisualState();

                feeType = EFeeType.Edited;
            }
        }

        private void RunFee_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Commas are stripped before parsing and put back by the reformat. If parsing fails,
            // the out argument sets runFee to 0 and the text is left unchanged.
            if (int.TryParse(e.NewTextValue.Replace(",", ""), out runFee))
            {
                ChangeCommaTextOneWay(etRunFee, runFee);
                ClearVisualState();

                feeType = EFeeType.Edited;
            }
        }

        private void RunFeeMinus()
        {
            lbWarning.IsVisible = true;

            // A step below the car type minimum clamps to the minimum and stops the hold timer, so
            // holding the button does not keep showing the toast.
            int fee = runFee - curFeeUnit;
            if (fee < curMinFee)
            {
                Common.Toast($"{curCarName} 최소요금 {curMinFee:n0}원 이상만 가능합니다.", EToastDuration.SHORT);
                runFee = curMinFee;

                timer?.Stop();
                timer?.Dispose();
            }
            else
            {
                runFee = fee;
            }

            ChangeCommaTextOneWay(etRunFee, runFee);
            ClearVisualState();

            feeType = EFeeType.Edited;
        }

        private void RunFeePlus()
        {
            int fee = runFee + curFeeUnit;
            // Over the limit, runFee clamps to curMaxFee; the toast wording depends on whether the
            // limit came from the mileage balance or the car type.
            if (fee > curMaxFee)
            {
                runFee = curMaxFee;
                if (isPayMileage)
                {
                    Common.Toast($"마일리지 보유금액인 {curMaxFee:n0}원 이하만 가능합니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast($"{curCarName} 최대요금 {curMaxFee:n0}원 이하만 가능합니다.", EToastDuration.SHORT);
                }

                timer?.Stop();
                timer?.Dispose();
            }
            else
            {
                runFee = fee;
            }

            ChangeCommaTextOneWay(etRunFee, runFee);
            ClearVisualState();

            feeType = EFeeType.Edited;
        }

        private void RunFeeMinus_Pressed(object sender, EventArgs e)
        {
            // One step is applied on press, then the timer repeats it every 300 ms while the
            // button is held.
            RunFeeMinus();
            timer = new System.Timers.Timer
            {
                Interval = 300,
                AutoReset = true,
                Enabled = true
            };
            // Elapsed fires on a thread-pool thread, so the step is posted to the main thread
            // before it touches the Entry.
            timer.Elapsed += (s, args) => Device.BeginInvokeOnMainThread(() => RunFeeMinus());
        }

        private void RunFeeMinus_Released(object sender, EventArgs e)
        {
            timer?.Stop();
            timer?.Dispose();
        }

        private void RunFeePlus_Pressed(object sender, EventArgs e)
        {
            RunFeePlus();
            timer = new System.Timers.Timer
            {
                Interval = 300,
                AutoReset = true,
                Enabled = true
            };
            timer.Elapsed += (s, args) => Device.BeginInvokeOnMainThread(() => RunFeePlus());
        }

        private void RunFeePlus_Released(object sender, EventArgs e)
        {
            timer?.Stop();
            timer?.Dispose();
        }

        private void ConnFee_Focused(object sender, FocusEventArgs e)
        {
        }

        private void ConnFee_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same parse-and-reformat as the running fee, but with no chip or feeType change.
            if (int.TryParse(e.NewTextValue.Replace(",", ""), out connFee))
            {
                ChangeCommaTextOneWay(etConnFee, connFee);
            }
        }

        private void ConnFeeMinus_Clicked(object sender, EventArgs e)
        {
            // The fee is clamped to 0 when it would go negative; the 1,000 step is fixed and does
            // not depend on the car type.
            connFee -= 1000;
            if (connFee < 0)
            {
                connFee = 0;
                return;
            }
            ChangeCommaTextOneWay(etConnFee, connFee);
        }

        private void ConnFeePlus_Clicked(object sender, EventArgs e)
        {
            // No upper limit is checked for the connection fee.
            connFee += 1000;
            ChangeCommaTextOneWay(etConnFee, connFee);
        }

        private void FeeType_Tapped(object sender, EventArgs e)
        {
            ClearVisualState();

            StackLayout selectedView = sender as StackLayout;
            // The tapped layout is found in slFeeType so that only it is marked Selected after the
            // reset.
            int idx = slFeeType.Children.IndexOf(selectedView);
            VisualStateManager.GoToState(slFeeType.Children[idx], "Selected");

            FeeType feeType = (selectedView.BindingContext as FeeType);
            runFee = feeType.Fee;
            ChangeCommaTextOneWay(etRunFee, runFee);
            // The chip's Id becomes the fee type, which decides below how Apply splits the fee.
            this.feeType = feeType.Id;
        }

        private async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            (sender as View).IsEnabled = false;

            // Limits are checked only when the running fee Entry is editable; the button is
            // re-enabled on every early return.
            if (!etRunFee.IsReadOnly)
            {
                if (runFee < curMinFee)
                {
                    Common.Toast($"{curCarName} 최소요금 {curMinFee:n0}원 이상만 가능합니다.", EToastDuration.SHORT);

                    (sender as View).IsEnabled = true;
                    return;
                }
                else if (runFee > curMaxFee)
                {
                    if (isPayMileage)
                    {
                        Common.Toast($"마일리지 보유금액인 {curMaxFee:n0}원 이하만 가능합니다.", EToastDuration.SHORT);
                    }
                    else
                    {
                        Common.Toast($"{curCarName} 최대요금 {curMaxFee:n0}원 이하만 가능합니다.", EToastDuration.SHORT);
                    }
                    (sender as View).IsEnabled = true;
                    return;
                }
            }

            if (VM == null)
            {
                // Gap between the new and the current running fee, e.g. current 30,000 and new
                // 33,000 add 3,000 to addFee, while new 28,000 gives -2,000 and adds 2,000 to
                // disFee.
                int error = (int)(runFee - (OrderInfo.전체금액 - OrderInfo.탁송료));
                int addFee = (int)OrderInfo.추가요금;
                int disFee = (int)OrderInfo.할인금액;
                if (error > 0)
                {
                    addFee += error;
                }
                else if (error < 0)
                {
                    disFee -= error;
                }
                // The base fee is passed back unchanged, so the change is carried only by the
                // added and discount amounts.
                _tcs?.TrySetResult(((int)OrderInfo.기본요금, addFee, disFee, connFee));
            }
            else
            {
                // Mileage orders carry the whole fee as RunFee and TotalFee, with the base, plus,
                // minus and connection parts set to zero.
                if (VM.PayType.ID == EPayType.Mileage)
                {
                    VM.FeeType = feeType;
                    VM.BasicFee = 0;
                    VM.PlusFee = 0;
                    VM.MinusFee = 0;
                    VM.ConnFee = 0;
                    VM.TotalFee = runFee;
                    VM.RunFee = runFee;
                }
                else
                {
                    // A chosen preset replaces the base fee outright and clears earlier
                    // adjustments.
                    if (feeType == EFeeType.History || feeType == EFeeType.Virtual)
                    {
                        VM.BasicFee = runFee;
                        VM.PlusFee = 0;
                        VM.MinusFee = 0;
                    }
                    else
                    {
                        // With no previous running fee there is nothing to compare against, so the
                        // new fee becomes the base fee.
                        if(VM.RunFee == 0)
                        {
                            VM.BasicFee = runFee;
                            VM.PlusFee = 0;
                            VM.MinusFee = 0;
                        }
                        else
                        {
                            // The difference from the previous fee accumulates on top of earlier
                            // adjustments, e.g. 20,000 to 23,000 adds 3,000 to PlusFee.
                            int error = runFee - VM.RunFee;
                            if (error > 0)
                            {
                                VM.PlusFee += error;
                            }
                            else if (error < 0)
                            {
                                // When Status is "12", a lower fee is refused and the view model
                                // keeps its values.
                                if (VM.Status == "12")
                                {
                                    Common.Toast("운행중인 오더의 요금은 하향조정이 불가합니다.", EToastDuration.SHORT);

                                    (sender as View).IsEnabled = true;
                                    return;
                                }

                                VM.MinusFee -= error;
                            }
                        }
                    }

                    VM.FeeType = feeType;
                    VM.RunFee = runFee;
                    VM.ConnFee = connFee;
                    VM.TotalFee = VM.RunFee + VM.ConnFee;
                    //카드 수수료
                    if (VM.PayType.ID == EPayType.Card)
                    {
                        // Integer division, e.g. 23,456 gives 2,345.
                        VM.TaxFee = VM.TotalFee / 10;
                    }
                }
                // In the view model path the values are already written, so the tuple is zeros,
                // just as on cancel.
                _tcs?.TrySetResult((0, 0, 0, 0));
            }


            // The popup is closed only after the result is set, so the caller's await has already
            // been released.
            await PopupNavigation.Instance.PopAsync();

            (sender as View).IsEnabled = true;
        }

        #endregion EventHandler
    }
}
