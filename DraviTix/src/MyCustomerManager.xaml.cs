/*
 * Runs the customer list page. The list view is bound to App.MyCustomers and filtered by the
 * search text. PopupCustInfo opens to view a customer or add one. The delete handler goes through
 * the selected customers one at a time: it may save a copy of the customer's main info, then
 * removes the start/destination link, then drops the customer from the in-memory collections and
 * from any matching bookmark in SQLite. The isRunning flag and the two failure lists are page
 * state that only the delete handler uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using DraviTix.Model;
using DraviTix.Util;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JsonModel = DraviTix.Util.JsonModel;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCustomerManager : ContentPage
    {
        /// <summary>
        /// Set while a delete is in progress so that a second tap during the awaits below is
        /// refused instead of running a second delete loop over the same selection.
        /// </summary>
        private bool isRunning = false;

        /// <summary>
        /// A separate collection built from the search result, so a deleted customer must be
        /// removed from it as well as from App.MyCustomers.
        /// </summary>
        private ObservableCollection<MyCustomer> m_SearchedList;
        /// <summary>
        /// Customer codes collected during one delete run and reported through SendSlack at the end
        /// of the run, then cleared.
        /// </summary>
        private List<string> m_SaveMainInfoFailed;
        private List<string> m_DeleteStartDestFailed;

        public MyCustomerManager()
        {
            InitializeComponent();

            m_SaveMainInfoFailed = new List<string>();
            m_DeleteStartDestFailed = new List<string>();

            // Only members get the search handler, the delete and add buttons, and the bound list.
            // Other users see the empty view text only.
            if (App.IsMember == true)
            {
                etSearchBar.TextChanged += SearchBar_TextChanged;
                btDelete.IsVisible = true;
                btAdd.IsVisible = true;
                clvMyCustList.ItemsSource = App.MyCustomers;
                clvMyCustList.EmptyView = "등록된 거래처 정보가 없습니다.";
            }
            else
            {
                clvMyCustList.EmptyView = "로그인이 필요한 서비스 입니다.";
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A blank query goes back to the shared collection, so the list shows every customer
            // again.
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                clvMyCustList.ItemsSource = App.MyCustomers;
            }
            else
            {
                // An empty collection has nothing to search, so the current ItemsSource stays as
                // it is.
                if (App.MyCustomers.Count > 0)
                {
                    m_SearchedList = App.MyCustomers.SearchHan(e.NewTextValue).ToObservableCollection();
                    clvMyCustList.ItemsSource = m_SearchedList;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press with search text present only clears the text. Clearing fires
            // TextChanged, which restores the full list, and returning true consumes the press.
            if (string.IsNullOrWhiteSpace(etSearchBar.Text) == false)
            {
                etSearchBar.Text = string.Empty;
                return true;
            }

            return base.OnBackButtonPressed();
        }

        private void CustDetailInfo_Tapped(object sender, EventArgs e)
        {
            // Opens nothing if a PopupCustInfo is already on the popup stack, so rapid taps cannot
            // stack duplicate popups.
            if (PopupNavigation.Instance.PopupStack.Any(x => x is PopupCustInfo))
            {
                return;
            }

            // The tapped Grid's BindingContext is the row's MyCustomer, and it is passed to the
            // popup.
            PopupCustInfo info = new PopupCustInfo((sender as Grid).BindingContext as MyCustomer);
            info.Show();
        }

        private void AddButton_Clicked(object sender, EventArgs e)
        {
            if (PopupNavigation.Instance.PopupStack.Any(x => x is PopupCustInfo))
            {
                return;
            }

            PopupCustInfo info = new PopupCustInfo();
            info.Show();
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            // The user confirms before the running check, so a second tap still shows the prompt
            // before being refused.
            if (await DisplayAlert("", "정말로 삭제할까요?", "예", "아니요") == false)
            {
                return;
            }

            if (isRunning == true)
            {
                Common.Toast("요청하신 작업이 진행중입니다.", EToastDuration.SHORT);
                return;
            }

            isRunning = true;
            indicator.IsVisible = true;

            try
            {
                // The selection count is captured before the loop so the result toast can compare
                // it with what is left selected afterwards.
                int totalCount = clvMyCustList.SelectedItems.Count;

                for(int i = 0; i < clvMyCustList.SelectedItems.Count; i++)
                {
                    MyCustomer deleteCust = (MyCustomer)clvMyCustList.SelectedItems[i];

                    // 해제 고객에 추가
                    var cust = await App.RestService.GetMainInfo(deleteCust.CustCode);

                    if (cust != null)
                    {
                        // A copy is saved through SaveMainInfo only when the customer's ID is null
                        // or does not start with "m". It is saved with the in-use flag "N", a
                        // fixed department name, and a memo that appends the logged-in cust_code.
                        // A failed save is recorded but does not stop the deletion.
                        if ((cust.고객아이디 == null) || (cust.고객아이디.StartsWith("m") == false))
                        {
                            JsonModel.CustTelData save = new JsonModel.CustTelData();
                            save.S사용여부 = "N";
                            save.S거래구분 = "1";
                            save.N고객코드 = (int)cust.고객코드;
                            save.S고객명 = cust.고객명;
                            save.S부서명 = "해제고객";
                            save.S담당직위 = cust.담당직위;
                            save.S전화번호 = cust.전화번호;
                            save.S전화번호2 = cust.전화번호2;
                            save.S기준동명 = cust.기준동명;
                            save.NLON = (int)cust.LON;
                            save.NLAT = (int)cust.LAT;
                            save.S시도명 = cust.시도명;
                            save.S군구명 = cust.군구명;
                            save.S동명 = cust.동이름;
                            save.S리명 = cust.리명;
                            save.S상세위치 = cust.상세위치;
                            save.S메모 = $"{cust.메모}/주거래처 해제({Preferences.Get("cust_code", null)})";
                            save.S고객아이디 = cust.고객아이디;

                            var saveResult = await App.RestService.SaveMainInfo(save);

                            if (saveResult == null)
                            {
                                m_SaveMainInfoFailed.Add(deleteCust.CustCode);
                            }
                        }
                    }

                    // If this call fails, the code is recorded and the loop stops. That customer
                    // and every later one stay selected and are not removed.
                    var deleteResult = await App.RestService.DeleteStartDestList(Preferences.Get("cust_code", null), deleteCust.CustCode);

                    if (deleteResult == false)
                    {
                        m_DeleteStartDestFailed.Add(deleteCust.CustCode);
                        break;
                    }

                    App.MyCustomers.Remove(deleteCust);
                    clvMyCustList.SelectedItems.Remove(deleteCust);
                    // The current item was just removed from SelectedItems, so stepping i back
                    // makes the next pass read the item that moved into this index.
                    i--;

                    if (clvMyCustList.ItemsSource == m_SearchedList)
                    {
                        m_SearchedList.Remove(deleteCust);
                    }

                    // Only the first bookmark with the same CustCode is removed, from both the
                    // in-memory list and the SQLite table.
                    var bookmark = App.MyBookmarks.FirstOrDefault(x => x.CustCode == deleteCust.CustCode);

                    if (bookmark != null)
                    {
                        App.MyBookmarks.Remove(bookmark);
                        await App.SqliteService.DatabaseAsync.DeleteAsync(bookmark);
                    }
                }

                // Every selected item is removed on success, so an empty selection means all
                // deletes went through, and an unchanged count means none did.
                if (clvMyCustList.SelectedItems.Count == 0)
                {
                    Common.Toast("거래처가 삭제되었습니다.", EToastDuration.SHORT);
                }
                else if (clvMyCustList.SelectedItems.Count == totalCount)
                {
                    Common.Toast("거래처 삭제가 실패하였습니다.", EToastDuration.SHORT);
                }
                else
                {
                    Common.Toast($"거래처 삭제가 {totalCount - clvMyCustList.SelectedItems.Count}건 실패하였습니다.", EToastDuration.SHORT);
                }

                if (m_SaveMainInfoFailed.Any())
                {
                    App.RestService.SendSlack("거래처 삭제 실패(SaveMainInfo)", string.Join("\n", m_SaveMainInfoFailed), 
                        "DeleteButton_Clicked", "https://hooks.slack.com/services/<WEBHOOK_PATH>");
                }

                if (m_DeleteStartDestFailed.Any())
                {
                    App.RestService.SendSlack("거래처 삭제 실패(DeleteStartDest)", string.Join("\n", m_DeleteStartDestFailed),
                        "DeleteButton_Clicked", "https://hooks.slack.com/services/<WEBHOOK_PATH>");
                }

                // The lists are cleared so the next delete run reports only its own failures.
                m_SaveMainInfoFailed.Clear();
                m_DeleteStartDestFailed.Clear();
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
            
            // This runs after both a normal finish and a caught exception, so the page never stays
            // locked with the indicator showing.
            isRunning = false;
            indicator.IsVisible = false;
        }
    }
}
