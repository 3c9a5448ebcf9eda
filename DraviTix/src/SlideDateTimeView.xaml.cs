/*
 * A popup picker for a reservation date and time, with four scrollable columns (date, AM/PM, hour,
 * minute) filled from arrays that carry sentinel entries at both ends of the date, hour and minute
 * lists. The constructor starts from the view model's reservation, or from the current time when
 * there is none, rounds the minute up to a ten-minute step and remembers the selected Label in
 * each column. Tap handlers swap a column's selected Label and route through DateNow_CheckChanged,
 * which recolors the four selections and scrolls to them. ApplyButton_Clicked rebuilds a 24-hour
 * time, rejects past or out-of-service times, stores it on the view model and recalculates the
 * fee.
 */
using System;
using System.Threading.Tasks;
using DraviTix.Util;
using DraviTix.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideDateTimeView : Rg.Plugins.Popup.Pages.PopupPage
    {
        // 뷰모델
        private OrderViewModel VM { get; set; }

        /// <summary>
        /// Indices 0–3 and 34–37 hold default DateTime sentinels, and indices 4–33 hold today
        /// through today plus 29 days.
        /// </summary>
        private readonly DateTime[] dates;
        private readonly string[] ampm;
        /// <summary>
        /// Indices 4–15 hold 1–12, and every other index holds -1.
        /// </summary>
        private readonly int[] hours;
        /// <summary>
        /// Indices 4–9 hold 0, 10, …, 50, and every other index holds -1.
        /// </summary>
        private readonly int[] minutes;
        private DateTime curDate;
        private string curAmPm;
        /// <summary>
        /// Kept in 12-hour form, from 1 to 12, and combined with curAmPm only when Apply is
        /// clicked.
        /// </summary>
        private int curHour;
        private int curMinute;
        /// <summary>
        /// The Label of the current pick in each column; its index in the layout matches the
        /// value's index in the backing array.
        /// </summary>
        private Label lbDate, lbAmPm, lbHour, lbMinute;
        /// <summary>
        /// When true, Apply stores a default DateTime instead of a picked time.
        /// </summary>
        public bool IsDateTimeNow { get; set; }

        public SlideDateTimeView(OrderViewModel vm)
        {
            InitializeComponent();

            VM = vm;
            // 38 = 4 sentinels + 30 days + 4 sentinels.
            dates = new DateTime[38];
            // AM/PM designators are taken from the current culture so they match the "tt" strings
            // of the picked time; ApplyButton_Clicked compares the pick with them.
            ampm = new string[] { DateTime.Now.Date.ToString("tt"),
                                  DateTime.Now.Date.AddHours(12).ToString("tt") };
            hours = new int[20];
            minutes = new int[14];

            for (int i = 0; i < 4; i++)
                dates[i] = new DateTime();
            for (int i = 4; i < 34; i++)
                dates[i] = DateTime.Now.Date.AddDays(i - 4);
            for (int i = 34; i < 38; i++)
                dates[i] = new DateTime();

            for (int i = 0; i < 4; i++)
                hours[i] = -1;
            for (int i = 4; i < 16; i++)
                hours[i] = i - 3;
            for (int i = 16; i < 20; i++)
                hours[i] = -1;

            for (int i = 0; i < 4; i++)
                minutes[i] = -1;
            for (int i = 4; i < 10; i++)
                minutes[i] = (i - 4) * 10;
            for (int i = 10; i < 14; i++)
                minutes[i] = -1;

            // BindableLayout creates one child per item in array order, which lets the IndexOf
            // results below index Children directly.
            BindableLayout.SetItemsSource(slDates, dates);
            BindableLayout.SetItemsSource(slAmPm, ampm);
            BindableLayout.SetItemsSource(slHours, hours);
            BindableLayout.SetItemsSource(slMinutes, minutes);

            // 예약일시 없으면 현재 기준
            if (vm.RsvDateTime == new DateTime())
            {
                IsDateTimeNow = true;
                chkDateNow.IsChecked = true;
                curDate = DateTime.Now;
            }
            else // 예약일시 있으면 참조
                curDate = vm.RsvDateTime;

            curAmPm = curDate.ToString("tt");
            curHour = HoursConverter(curDate.Hour);
            // Rounds up to the next multiple of ten: 37 gives 40, 40 stays 40, 0 stays 0, and 51
            // gives 60, which the next block handles.
            curMinute = (int)(Math.Ceiling(curDate.Minute / 10d) * 10);

            // 60 is not in minutes, so the value carries into the next hour. For example, 11:55 PM
            // becomes 12:00 AM on the next day, with AM/PM and the hour recomputed.
            if (curMinute == 60)
            {
                curDate = curDate.AddHours(1);
                curAmPm = curDate.ToString("tt");
                curHour = HoursConverter(curDate.Hour);
                curMinute = 0;
            }

            // IndexOf returns -1 if the date falls outside the 30-day window (an older stored
            // reservation or a roll past midnight on the last day), so the nearest day in the
            // window is selected instead.
            int dateIndex = dates.IndexOf(curDate.Date);
            if (dateIndex < 0)
            {
                // A date before the window picks the first real day (index 4), and any other date
                // picks the last (index 33). The AM/PM, hour and minute picks are kept.
                dateIndex = curDate.Date < dates[4] ? 4 : 33;
                curDate = dates[dateIndex];
            }
            lbDate = slDates.Children[dateIndex] as Label;
            lbAmPm = slAmPm.Children[ampm.IndexOf(curAmPm)] as Label;
            lbHour = slHours.Children[hours.IndexOf(curHour)] as Label;
            lbMinute = slMinutes.Children[minutes.IndexOf(curMinute)] as Label;

            // Only a reservation that already exists shows its selections in black. In now mode
            // they keep their layout color.
            if (!IsDateTimeNow)
            {
                lbDate.TextColor = Color.Black;
                lbAmPm.TextColor = Color.Black;
                lbHour.TextColor = Color.Black;
                lbMinute.TextColor = Color.Black;
            }
        }

        // 날짜 스크롤
        public async Task Show()
        {
            // Pushes the popup first, then centers each column on its selected Label.
            await PopupNavigation.Instance.PushAsync(this);
            await Scrolling();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            await Common.PreventDoubleTapAsync(sender, PopupNavigation.Instance.PopAsync());
        }

        private async void DateNow_CheckChanged(object sender, bool e)
        {
            IsDateTimeNow = e;
            chkDateNow.IsChecked = e;

            // Checked shows all four selections in the action color; unchecked shows them in black
            // and scrolls them into view.
            if (IsDateTimeNow)
            {
                lbDate.TextColor = (Color)Application.Current.Resources["colorTextAction"];
                lbAmPm.TextColor = (Color)Application.Current.Resources["colorTextAction"];
                lbHour.TextColor = (Color)Application.Current.Resources["colorTextAction"];
                lbMinute.TextColor = (Color)Application.Current.Resources["colorTextAction"];
            }
            else
            {
                lbDate.TextColor = Color.Black;
                lbAmPm.TextColor = Color.Black;
                lbHour.TextColor = Color.Black;
                lbMinute.TextColor = Color.Black;
                await Scrolling();
            }
        }

        private void DateNowArea_Tapped(object sender, EventArgs e)
        {
            // Toggles the now state.
            DateNow_CheckChanged(null, !IsDateTimeNow);
        }

        private void Date_Tapped(object sender, EventArgs e)
        {
            // Labels with blank text are ignored.
            if (string.IsNullOrWhiteSpace((sender as Label).Text))
                return;
            // The previous selection reverts to the action color. The DateNow_CheckChanged(false)
            // call then turns the new one black and scrolls to it.
            lbDate.TextColor = (Color)Application.Current.Resources["colorTextAction"];
            lbDate = sender as Label;
            curDate = (DateTime)lbDate.BindingContext;
            DateNow_CheckChanged(null, false);
        }

        private void AmPm_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace((sender as Label).Text))
                return;
            lbAmPm.TextColor = (Color)Application.Current.Resources["colorTextAction"];
            lbAmPm = sender as Label;
            curAmPm = (string)lbAmPm.BindingContext;
            DateNow_CheckChanged(null, false);
        }

        private void Hour_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace((sender as Label).Text))
                return;
            lbHour.TextColor = (Color)Application.Current.Resources["colorTextAction"];
            lbHour = sender as Label;
            curHour = (int)lbHour.BindingContext;
            DateNow_CheckChanged(null, false);
        }

        private void Minute_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace((sender as Label).Text))
                return;
            lbMinute.TextColor = (Color)Application.Current.Resources["colorTextAction"];
            lbMinute = sender as Label;
            curMinute = (int)lbMinute.BindingContext;
            DateNow_CheckChanged(null, false);
        }

        private async void ApplyButton_Clicked(object sender, EventArgs e)
        {
            // 중복 클릭 방지.
            (sender as View).IsEnabled = false;

            if (IsDateTimeNow)
            {
                VM.RsvDateTime = new DateTime();
            }
            else
            {
                int hour = curHour;
                int minute = curMinute;
                string ap = curAmPm;

                // Converts back to 24-hour time: 12 AM gives 0, 3 PM gives 15 and 12 PM stays 12.
                // A designator matching neither entry leaves the hour unchanged.
                if (ap == ampm[0])
                {
                    if (hour == 12)
                        hour = 0;
                }
                else if (ap == ampm[1])
                {
                    if (hour != 12)
                        hour += 12;
                }
                // Only the date part of curDate is used, so any time part left on curDate is
                // dropped.
                var newTime = curDate.Date.AddHours(hour).AddMinutes(minute);

                // Past or current times are refused with a toast, and the button is re-enabled so
                // the user can pick again while the popup stays open.
                if (newTime <= DateTime.Now)
                {
                    Common.Toast("현재시간 이후로 설정 바랍니다.", EToastDuration.SHORT);
                    (sender as View).IsEnabled = true;
                    return;
                }

                // If the view model reports the time as out of service, the popup stays open and
                // the button is re-enabled.
                if (VM.IsOutOfService(newTime))
                {
                    (sender as View).IsEnabled = true;
                    return;
                }

                VM.RsvDateTime = newTime;
            }
            // The popup is closed before the fee recalculation is awaited.
            await PopupNavigation.Instance.PopAsync();
            await VM.CalcStartDestFee();
            (sender as View).IsEnabled = true;
        }

        // 24시간제 -> 12시간제
        private int HoursConverter(int hour)
        {
            // For example, 13 gives 1, 0 gives 12, 12 stays 12 and 5 stays 5.
            if (hour > 12)
                return hour - 12;
            else if (hour == 0)
                return 12;
            else
                return hour;
        }

        private async Task Scrolling()
        {
            // All four columns scroll at once, without animation, so that each selection sits in
            // the center.
            await Task.WhenAll(svDates.ScrollToAsync(lbDate, ScrollToPosition.Center, false),
                               svAmPm.ScrollToAsync(lbAmPm, ScrollToPosition.Center, false),
                               svHours.ScrollToAsync(lbHour, ScrollToPosition.Center, false),
                               svMinutes.ScrollToAsync(lbMinute, ScrollToPosition.Center, false));
        }
    }
}
