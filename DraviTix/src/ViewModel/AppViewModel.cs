/*
 * Holds the signed-in customer's profile, mileage state and saved payment cards for the app's
 * views, and keeps them in step with device Preferences. SaveCustInfo and UpdateCustInfo write the
 * server's customer record to Preferences and to bound properties, then classify the customer from
 * the S기타1/기타1 text. The mileage path runs in a background task, and its results are posted back
 * to the main thread. Each assignment to Mileage then re-runs CheckMileageStatus, which can query
 * today's withdrawal request status. The card methods keep exactly one list entry flagged
 * IsDefault, matching the "card_default" preference key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

using DraviTix.Model;
using DraviTix.Util;
using DraviTix.Util.JsonModel;

namespace DraviTix.ViewModel
{
    public class AppViewModel : BaseViewModel
    {
        #region Properties
        bool _isMember;
        /// <summary>
        /// Setting this also copies the value to App.IsMember, and OpenMileageRequest checks that
        /// flag rather than this property.
        /// </summary>
        public bool IsMember
        {
            get => _isMember;
            set
            {
                SetValue(ref _isMember, value);
                App.IsMember = value;
            }
        }

        bool _isMileageEnabled;
        public bool IsMileageEnabled
        {
            get => _isMileageEnabled;
            set => SetValue(ref _isMileageEnabled, value);
        }

        bool _isMileageVisible;
        public bool IsMileageVisible
        {
            get => _isMileageVisible;
            set => SetValue(ref _isMileageVisible, value);
        }

        string custCode;
        public string CustCode
        {
            get => custCode;
            set => SetValue(ref custCode, value);
        }
        
        string custName;
        public string CustName
        {
            get => custName;
            set => SetValue(ref custName, value);
        }

        string telNumber;
        public string TelNumber
        {
            get => telNumber;
            set => SetValue(ref telNumber, value);
        }

		string chargeName;
		public string ChargeName
		{
			get => chargeName; 
			set => SetValue(ref chargeName, value);
		}
        
        double mileage;
        public double Mileage
        {
            get => mileage;
            set
            {
                SetValue(ref mileage, value);
                // Every assignment re-evaluates the withdrawal status, so code that sets Mileage
                // should set IsMileageEnabled, IsMileageVisible, PayType and EtcCode first.
                CheckMileageStatus();
            }
        }

        public string Address { get; set; }

        public bool IsSubMember { get; set; }

        public string SubMemberCode { get; private set; }

        EMileageStatus mileageStatus;
        public EMileageStatus MileageStatus
        {
            get => mileageStatus;
            set => SetValue(ref mileageStatus, value);
        }

        public IAsyncCommand MileageRequestCommand { get; private set; }

        public List<CardData> MyCardList { get; set; }

        /// <summary>
        /// Settlement day of the month taken from a "D" code in the customer's etc text; it keeps
        /// its previous value when the parsed day is not below the current month's length.
        /// </summary>
        public int CalcDay { get; set; }
        public EtcCodes EtcCode { get; set; }
        public string Etc1 { get; set; }

        public EPayType PayType { get; set; }
        public EMileageType MileageType { get; set; }
        public ECustType CustType { get; set; }
        public ENoUsage NoUsage { get; set; }

        public double CompUsedAmountAdayAgo { get; set; }
        public double CompLimitAmount { get; set; }


        #endregion Properties

        #region Constructor

        public AppViewModel()
        {
            // Membership is inferred only from whether a customer code was saved earlier, and the
            // IsMember setter also updates App.IsMember.
            IsMember = !string.IsNullOrEmpty(Preferences.Get("cust_code", null));
            // Before any customer data is loaded, mileage is shown and enabled only for
            // non-members; CheckMileageType replaces both flags later.
            IsMileageVisible = IsMileageEnabled = !IsMember;
            TelNumber = Preferences.Get("tel_number", null);
            MileageRequestCommand = new AsyncCommand(() => OpenMileageRequest());

            MyCardList = new List<CardData>();
            EtcCode = new EtcCodes();
            // A new instance is treated as prepaid until a customer record supplies its own
            // payment type.
            PayType = EPayType.Pre;
        }

        #endregion Constructor

        #region Methods

        public void SaveCustInfo(CustTelData custInfo)
        {
            Preferences.Set("comp_code", custInfo.N거래처코드.ToString());
            Preferences.Set("cust_code", custInfo.N고객코드.ToString());
            Preferences.Set("cust_name", custInfo.S고객명);
            Preferences.Set("dept_name", custInfo.S부서명);
            Preferences.Set("charge_name", custInfo.S담당직위);
            Preferences.Set("location", custInfo.S상세위치.ToLocation());
            Preferences.Set("lat", Convert.ToDouble(custInfo.NLAT));
            Preferences.Set("lon", Convert.ToDouble(custInfo.NLON));
            Preferences.Set("sido", custInfo.S시도명);
            Preferences.Set("gungu", custInfo.S군구명);
            Preferences.Set("dong", custInfo.S기준동명);
            Preferences.Set("ri", custInfo.S리명);
            Preferences.Set("jukyo", custInfo.S메인적요);
            Preferences.Set("user_id", custInfo.S고객아이디);

            IsMember = true;
            CustCode = custInfo.N고객코드.ToString();
            CustName = custInfo.S고객명;
            ChargeName = custInfo.S담당직위;
            Address = custInfo.S상세위치.ToAddress();

            SubMemberCode = custInfo.N종속순번.ToString();
            Etc1 = custInfo.S기타1;
            // If the text does not parse, TryParse yields the enum's default value, and PayType is
            // still overwritten with it.
            Enum.TryParse(custInfo.S거래구분, out EPayType payType); PayType = payType;
            
            // CheckMileageType only queues background work, so CheckCustomerFlag runs first. When
            // this is called on the main thread, EtcCode is already filled before the posted
            // Mileage assignment triggers CheckMileageStatus.
            CheckMileageType(custInfo.N마일리지, custInfo.S기타1);
            CheckCustomerFlag(custInfo.S기타1);
        }

        /// <summary>
        /// Refreshes the stored profile from a customer-code lookup. It leaves IsMember unchanged,
        /// and it saves comp_code as "0" when 거래처번호 is null.
        /// </summary>
        public void UpdateCustInfo(CustCodeData custInfo)
        {
            Preferences.Set("comp_code", custInfo.거래처번호?.ToString() ?? "0");
            Preferences.Set("cust_code", custInfo.고객코드.ToString());
            Preferences.Set("cust_name", custInfo.고객명);
            Preferences.Set("dept_name", custInfo.부서명);
            Preferences.Set("charge_name", custInfo.담당직위);
            Preferences.Set("location", custInfo.상세위치.ToLocation());
            Preferences.Set("lat", custInfo.LAT);
            Preferences.Set("lon", custInfo.LON);
            Preferences.Set("sido", custInfo.시도명);
            Preferences.Set("gungu", custInfo.군구명);
            Preferences.Set("dong", custInfo.기준동명);
            Preferences.Set("ri", custInfo.리명);
            Preferences.Set("jukyo", custInfo.적요);
            Preferences.Set("user_id", custInfo.고객아이디);

            CustCode = custInfo.고객코드.ToString();
            CustName = custInfo.고객명;
            ChargeName = custInfo.담당직위;
            Address = custInfo.상세위치.ToAddress();

            SubMemberCode = custInfo.순번.ToString();
            Etc1 = custInfo.기타1;
            Enum.TryParse(custInfo.거래구분, out EPayType payType); PayType = payType;

            CheckMileageType(custInfo.현마일리지, custInfo.기타1);
            CheckCustomerFlag(custInfo.기타1);
        }
        
        /// <summary>
        /// Chooses how mileage is computed and shown from etc01. A "D" code computes a discount
        /// total for the current billing period from the server and shows it read-only. An "M" code
        /// sets visibility from IsSubMember. Empty text or text with neither code shows the passed
        /// mileage, enabled. All UI-bound updates are posted to the main thread.
        /// </summary>
        private void CheckMileageType(double mileage, string etc01)
        {
            Task.Run(async () => {
                // 정기계산서 회원
                if (!string.IsNullOrWhiteSpace(etc01))
                {
                    var match = new Regex(@"D\d{1,2}").Match(etc01);
                    if (match.Success)
                    {
                        MileageType = EMileageType.Discount;
                        int.TryParse(match.Value.TrimStart('D'), out int day);
                        // Example: "D15" gives day 15; in a 30-day month 15 < 30, so CalcDay
                        // becomes 15.
                        if (day < DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month)) CalcDay = day;

                        var total = 0d;
                        DateTime start;
                        // The period starts the day after CalcDay. With CalcDay 15 on the 20th,
                        // the offset is 15+1-20 = -4 days, so it starts on the 16th of this month.
                        // On the 10th, the offset is +6 days, giving the 16th, then AddMonths(-1)
                        // moves it to the 16th of last month.
                        if (CalcDay < DateTime.Now.Day) start = DateTime.Now.AddDays(CalcDay + 1 - DateTime.Now.Day);
                        else start = DateTime.Now.AddDays(CalcDay + 1 - DateTime.Now.Day).AddMonths(-1);

                        var list = await App.RestService.GetCustCalc(CustCode, start.ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd"));

                        if (list != null)
                        {
                            var 풀콜금액 = list.Where(x => x.차량코드 == "3" || x.차량코드 == "4").Sum(x => x.요금);
                            // Ten percent of all fares, minus five percent of fares whose 차량코드 is
                            // "3" or "4". For example, fares of 100000 with 20000 from those codes
                            // give 10000 - 1000 = 9000. If the server returns null, the total
                            // stays 0.
                            total = list.Sum(x => x.요금) * .1 - 풀콜금액 * .05;
                        }

                        Device.BeginInvokeOnMainThread(() => {
                            IsMileageEnabled = false;
                            IsMileageVisible = true;
                            Mileage = total;
                        });
                    }
                    else
                    {
                        var match2 = new Regex(@"M\d{2}").Match(etc01);
                        if (match2.Success)
                        {
                            var tmpIsEnabled = false;
                            var tmpIsVisible = false;
                            // M01 shows mileage only to sub-members and M10 only to
                            // non-sub-members. M00, M11 and any other two-digit code leave it
                            // hidden and disabled.
                            switch (match2.Value)
                            {
                                case "M01":
                                    tmpIsEnabled = IsSubMember;
                                    tmpIsVisible = IsSubMember;
                                    break;
                                case "M10":
                                    tmpIsEnabled = !IsSubMember;
                                    tmpIsVisible = !IsSubMember;
                                    break;
                                case "M00":
                                    break;
                                case "M11":
                                    break;
                            }
                            Device.BeginInvokeOnMainThread(() => {
                                IsMileageEnabled = tmpIsEnabled;
                                IsMileageVisible = tmpIsVisible;
                                Mileage = mileage;
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                IsMileageEnabled = true;
                                IsMileageVisible = true;
                                Mileage = mileage;
                            });
                        }
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => {
                        IsMileageEnabled = true;
                        IsMileageVisible = true;
                        Mileage = mileage;
                    });
                }
            });
        }

        /// <summary>
        /// Decides whether the user may request a mileage withdrawal. It returns early when mileage
        /// is hidden or disabled, when the pre-code is '9', when a credit customer lacks pre-code
        /// '1', or when today's transfer is already done. Below 30000 the status resets to
        /// NoStatus; otherwise it asks GoogleService for today's request status.
        /// </summary>
        public void CheckMileageStatus()
        {
            if (!IsMileageEnabled || !IsMileageVisible) return;
            if (EtcCode.MileagePreCode == '9') return;
            if (PayType == EPayType.Credit && EtcCode.MileagePreCode != '1') return;
            if (MileageStatus == EMileageStatus.Transfered) return;
            if (Mileage >= 30000)
            {
                Task.Run(async () =>
                {
                    var result = await GoogleService.CheckMileageRequestToday();
                    // The one-second wait delays the status update and any snackbar after the
                    // lookup returns.
                    await Task.Delay(1000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // NoStatus from the lookup means no request was made today, so the balance
                        // is offered as Available.
                        if (result == EMileageStatus.NoStatus) MileageStatus = EMileageStatus.Available;
                        else MileageStatus = result;

                        // At 100000 or more with nothing requested yet, a snackbar offers a
                        // shortcut to the same withdrawal view that OpenMileageRequest opens.
                        if (Mileage >= 100000 && MileageStatus == EMileageStatus.Available)
                        {
                            Common.SnackBar("마일리지가 누적중이므로 출금요청 부탁드립니다.", 5000, "출금요청", async () => {
                                var page = new SlideMileageBackView();
                                await page.Show();
                            });
                        }
                    });
                });
            }
            else MileageStatus = EMileageStatus.NoStatus;
        }

        /// <summary>
        /// Reads the first "#" followed by 2 to 5 digits (the match is greedy) into EtcCode, one
        /// character per field. For example, "#12391" gives NoUsage '1', CustType '2', Vip '3',
        /// MileagePre '9' and TruckByTen '1', while "#12" sets the last three to '\0'.
        /// </summary>
        private void CheckCustomerFlag(string etc01)
        {
            if (etc01 == null) return;

            var match = new Regex(@"#\d{2,5}").Match(etc01);
            if (match.Success)
            {
                var code = match.Value.TrimStart('#');
                // The regex guarantees at least two digits, so indexes 0 and 1 are always present.
                EtcCode.NoUsageCode = code[0];
                EtcCode.CustTypeCode = code[1];
                EtcCode.VipCode = code.Length > 2 ? code[2] : '\0';
                EtcCode.MileagePreCode = code.Length > 3 ? code[3] : '\0';
                EtcCode.TruckByTenCode = code.Length > 4 ? code[4] : '\0';

                // Digits other than 1 to 3 leave NoUsage as it was. Code '3' combines two flags,
                // so ENoUsage is used as a bit set.
                switch (EtcCode.NoUsageCode)
                {
                    case '1':
                        NoUsage = ENoUsage.NoTrans;
                        break;
                    case '2':
                        NoUsage = ENoUsage.NoOrder;
                        break;
                    case '3':
                        NoUsage = ENoUsage.NoOrder | ENoUsage.NoLogin;
                        break;
                }

                // As with NoUsage, an unlisted digit leaves the previous CustType in place.
                switch (EtcCode.CustTypeCode)
                {
                    case '1':
                        CustType = ECustType.PhoneSeller;
                        break;
                    case '2':
                        CustType = ECustType.PlusAlpha;
                        break;
                    case '3':
                        CustType = ECustType.SharingTelNumber;
                        break;
                }
            }
        }

        /// <summary>
        /// Fetches cards only when a default card key was saved before; otherwise MyCardList keeps
        /// its current contents. A null result keeps MyCardList null, so SetDefaultCard and
        /// GetDefaultCard then do nothing.
        /// </summary>
        public async Task LoadCardList()
        {
            if (Preferences.Get("card_default", null) == null) return;

            MyCardList = await App.RestService.GetCardList();
            if (MyCardList == null)
            {
                Common.Toast("카드정보 불러오기가 실패하였습니다.", EToastDuration.SHORT);
            }
            else
            {
                SetDefaultCard();
            }
        }
        
        /// <summary>
        /// With no argument, reconciles the list with the saved default. An empty list clears the
        /// preference, and a single card becomes the default. Several cards keep the saved one, or
        /// fall back to the first when the saved key is missing. With a card argument, that card
        /// becomes the only default if its key is in the list; otherwise nothing changes.
        /// </summary>
        public void SetDefaultCard(CardData card = null)
        {
            if (MyCardList == null) return;

            if (MyCardList.Count == 0)
            {
                Preferences.Remove("card_default");
                return;
            }
            else if (MyCardList.Count == 1)
            {
                MyCardList[0].IsDefault = true;
                Preferences.Set("card_default", MyCardList[0].CardKey);
                return;
            }
            else
            {
                if (card == null)
                {
                    // This branch only sets a flag and never clears others, so it assumes no card
                    // in the list is flagged yet.
                    var defaultCard = MyCardList.Find(x => x.CardKey == Preferences.Get("card_default", null));

                    if (defaultCard == null)
                    {
                        MyCardList[0].IsDefault = true;
                        Preferences.Set("card_default", MyCardList[0].CardKey);
                    }
                    else
                    {
                        defaultCard.IsDefault = true;
                    }
                }
                else
                {
                    var currentDefaultCard = MyCardList.Find(x => x.CardKey == card.CardKey);
                    if (currentDefaultCard != null)
                    {
                        // Clearing every current flag first keeps the one-default rule when
                        // switching cards.
                        MyCardList.FindAll(x => x.IsDefault).ForEach(x => x.IsDefault = false);
                        currentDefaultCard.IsDefault = true;
                        Preferences.Set("card_default", currentDefaultCard.CardKey);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the flagged card, but if the preference now names a different card in the list,
        /// the flags move to that card and it is returned. With no flagged card, the preference is
        /// not consulted and null is returned.
        /// </summary>
        public CardData GetDefaultCard()
        {
            var card = MyCardList?.Find(x => x.IsDefault);
            if (card != null && card.CardKey != Preferences.Get("card_default", null))
            {
                // 다른 곳에서 변경된 기본 지정 카드 체크
                var def = MyCardList.Find(x => x.CardKey == Preferences.Get("card_default", null));
                if (def != null)
                {
                    MyCardList.FindAll(x => x.IsDefault).ForEach(x => x.IsDefault = false);
                    def.IsDefault = true;
                    return def;
                }
            }
            return card;
        }
        
        /// <summary>
        /// Runs the same eligibility checks as CheckMileageStatus, each failure showing a short
        /// toast, and opens the withdrawal view only when all pass.
        /// </summary>
        private async Task OpenMileageRequest()
        {
            if (!App.IsMember)
            {
                Common.Toast("로그인이 필요합니다.", EToastDuration.SHORT);
                return;
            }

            if (Mileage < 30000)
            {
                Common.Toast($"{30000:n0}원부터 출금요청이 가능합니다.", EToastDuration.SHORT);
                return;
            }

            if (EtcCode.MileagePreCode == '9')
            {
                Common.Toast("특정사유로 인해 출금요청이 불가합니다.", EToastDuration.SHORT);
                return;
            }

            if (PayType == EPayType.Credit && EtcCode.MileagePreCode != '1')
            {
                Common.Toast("신용고객은 정산후 입금될 예정입니다.", EToastDuration.SHORT);
                return;
            }

            // Waiting is checked here but not in CheckMileageStatus, so a request that is pending
            // stops a second withdrawal from this command.
            if (MileageStatus == EMileageStatus.Waiting)
            {
                Common.Toast("이미 출금요청 하였습니다. 입금 대기중입니다.", EToastDuration.SHORT);
                return;
            }

            if (MileageStatus == EMileageStatus.Transfered)
            {
                Common.Toast("입금이 완료되었으며 출금요청은 하루에 한번만 가능합니다.", EToastDuration.SHORT);
                return;
            }

            var page = new SlideMileageBackView();
            await page.Show();
        }
        #endregion Methods
    }
}
