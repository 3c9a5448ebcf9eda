/*
 * Shows the timeline of one order. On construction it fetches that customer's orders from the REST
 * service and picks the one matching the order number. It then fills the 접수시간, 배차, 픽업 and 완료 rows,
 * showing each optional row only when it has a value. A busy indicator stays visible for the whole
 * fetch.
 */
using DraviTix.Util;
using DraviTix.Util.JsonModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeLapsView : ContentView
    {
        public TimeLapsView(OrderInfoData orderInfo)
        {
            InitializeComponent();
            LoadTimeHistory(orderInfo);
        }

        /// <summary>
        /// This is async void so the constructor can start it without waiting: the view appears
        /// first and fills in when the request returns. Exceptions from the service calls are not
        /// caught here.
        /// </summary>
        private async void LoadTimeHistory(OrderInfoData orderInfo)
        {
            indicator.IsVisible = true;

            string custCode = orderInfo.고객코드.ToString();
            OrderListData order;

            // An order dated today uses the today query. Older orders query a one-day range from
            // 오더일자 to itself.
            if (DateTime.Now.Date.ToString("yyyyMMdd") == orderInfo.오더일자)
            {
                IEnumerable<OrderListData> datas = await App.RestService.GetCustOrderToday(custCode);
                order = datas?.Where(x => x.SEQNO == orderInfo.오더번호).FirstOrDefault();
            }
            else
            {
                IEnumerable<OrderListData> datas = await App.RestService.GetCustOrderFromTo(custCode, orderInfo.오더일자, orderInfo.오더일자);
                // Only the range query skips orders whose 상태 is "40".
                order = datas?.Where(x => x.상태 != "40" && x.SEQNO == orderInfo.오더번호).FirstOrDefault();
            }

            // This is null when the service returned null or no order matched 오더번호.
            if (order == null)
            {
                Common.Toast("오류로 인해 시간기록 요청이 실패했습니다.", EToastDuration.SHORT);
            }
            else
            {
                slOrderTime.IsVisible = true;
                lbOrderTime.Text = order.접수시간.ToString("yyyy-MM-dd  HH:mm");
                // An optional stage's row stays hidden while that stage has no timestamp.
                if (order.배차.HasValue)
                {
                    slAllocTime.IsVisible = true;
                    lbAllocTime.Text = order.배차?.ToString("yyyy-MM-dd  HH:mm");
                }
                if (order.픽업.HasValue)
                {
                    slPickupTime.IsVisible = true;
                    lbPickupTime.Text = order.픽업?.ToString("yyyy-MM-dd  HH:mm");
                }
                if (order.완료.HasValue)
                {
                    slCompleteTime.IsVisible = true;
                    lbCompleteTime.Text = order.완료?.ToString("yyyy-MM-dd  HH:mm");
                }
            }

            // The indicator is hidden on both the success path and the failure path.
            indicator.IsVisible = false;
        }
    }
}
