/*
 * Holds one delivery order as bindable properties: the start and destination parties and
 * addresses, vehicle, course, item, payment method and the fee breakdown. Most properties raise
 * change notifications through SetValue. An instance starts either as a new order, seeded from
 * preferences and the shell view model, or from a server order record whose coordinates, codes and
 * memo text are mapped back into the same fields. When a place is picked, CheckLocationToVM copies
 * it into one side, may switch the vehicle away from Auto, clears the other side if both ends
 * match, and awaits CalcStartDestFee. CalcStartDestFee zeroes every fee field, asks the REST
 * service for distance and fee, looks up a recent matching order price, fills the fees and raises
 * OnCalcFeeCompleted.
 */
using DraviTix.Model;
using DraviTix.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using JsonModel = DraviTix.Util.JsonModel;

namespace DraviTix.ViewModel
{
    /// <summary>
    /// 주문 정보 전달목적
    /// </summary>
    public class OrderViewModel : BaseViewModel
    {
        #region 출발지정보
        private string _startCustName;          // 출발지 고객명
        /// <summary>
        /// 출발지 고객명
        /// </summary>
        public string StartCustName
        {
            get => _startCustName;
            set
            {
                // The value passes through CheckStringLength(20) before it is stored, so the
                // stored text can differ from what was assigned. SetValue then raises the change
                // notification. Every name, department and charge setter on both sides follows
                // this pattern.
                SetValue(ref _startCustName, value.CheckStringLength(20));
            }
        }

        private string _startDeptName;          // 출발지 부서명
        /// <summary>
        /// 출발지 부서명
        /// </summary>
        public string StartDeptName
        {
            get => _startDeptName;
            set
            {
                SetValue(ref _startDeptName, value.CheckStringLength(20));
            }
        }

        private string _startChargeName;        // 출발지 담당자 및 직위
        /// <summary>
        /// 출발지 담당자 및 직위
        /// </summary>
        public string StartChargeName
        {
            get => _startChargeName;
            set
            {
                SetValue(ref _startChargeName, value.CheckStringLength(20));
            }
        }

        private string _startTelNum;            // 출발지 전화번호
        /// <summary>
        /// 출발지 전화번호
        /// </summary>
        public string StartTelNum
        {
            get => _startTelNum;
            set
            {
                // Phone numbers go through RemoveString instead of the length check before they
                // are stored.
                SetValue(ref _startTelNum, value.RemoveString());
            }
        }

        private string _startAddress;           // 출발지 시군구동리
        /// <summary>
        /// 출발지 시군구동리
        /// </summary>
        public string StartAddress
        {
            get => _startAddress;
            set
            {
                // Stored as given. The constructors and SetMyInfo compose it from the four
                // StartSiGuDong parts joined by spaces. CheckStartEndSame compares this exact
                // string.
                SetValue(ref _startAddress, value);
            }
        }

        /// <summary>
        /// 출발지 상세주소정보
        /// </summary>
        public string StartAddressExt { get; set; }
        /// <summary>
        /// 출발지 전체 주소지 표시
        /// </summary>
        public string StartLocation => $"{StartAddress} / {StartAddressExt.CheckNewLineCharacter()}";

        private Position _startPosition;        // 출발지 좌표
        /// <summary>
        /// 출발지 좌표
        /// </summary>
        public Position StartPosition {
            get => _startPosition;
            set
            {
                // CalcStartDestFee only sends a request when both StartPosition and DestPosition
                // differ from default. Clearing a side resets its position to default, so clearing
                // a side also blocks fee requests.
                SetValue(ref _startPosition, value);
            }
        }

        /// <summary>
        /// 출발지 시도시군구동리 개별
        /// </summary>
        public string[] StartSiGuDong { get; set; }

        private string _startCCode;             // 출발지 저장된 경우 고객코드
        /// <summary>
        /// 출발지 저장된 경우 고객코드
        /// </summary>
        public string StartCCode
        {
            get => _startCCode;
            set
            {
                // Set from the picked location, from the stored "cust_code" preference, or from
                // the server record's customer code converted to text.
                SetValue(ref _startCCode, value);
            }
        }

        private bool _shouldSaveStart;          // 출발지 저장여부
        /// <summary>
        /// 출발지 저장여부
        /// </summary>
        public bool ShouldSaveStart
        {
            get => _shouldSaveStart;
            set
            {
                // Notifies and toasts only on a real change. Switching on shows a toast; switching
                // off is silent. InterChangeStartDest depends on this: it clears the destination
                // before reassigning, so a true value still counts as a change.
                if (_shouldSaveStart != value)
                {
                    _shouldSaveStart = value;
                    OnPropertyChanged();

                    if (_shouldSaveStart)
                        Common.Toast("출발지를 거래처로 등록합니다.");
                }
            }
        }
        #endregion

        #region 도착지정보
        private string _destCustName;           // 도착지 고객명
        /// <summary>
        /// 도착지 고객명
        /// </summary>
        public string DestCustName
        {
            get => _destCustName;
            set
            {
                // Same CheckStringLength(20) step as the start side.
                SetValue(ref _destCustName, value.CheckStringLength(20));
            }
        }

        private string _destDeptName;           // 도착지 부서명
        /// <summary>
        /// 도착지 부서명
        /// </summary>
        public string DestDeptName
        {
            get => _destDeptName;
            set
            {
                SetValue(ref _destDeptName, value.CheckStringLength(20));
            }
        }

        private string _destChargeName;         // 도착지 담당자 및 직위
        /// <summary>
        /// 도착지 담당자 및 직위
        /// </summary>
        public string DestChargeName
        {
            get => _destChargeName;
            set
            {
                SetValue(ref _destChargeName, value.CheckStringLength(20));
            }
        }

        private string _destTelNum;             // 도착지 전화번호
        /// <summary>
        /// 도착지 전화번호
        /// </summary>
        public string DestTelNum
        {
            get => _destTelNum;
            set
            {
                // Same RemoveString step as StartTelNum.
                SetValue(ref _destTelNum, value.RemoveString());
            }
        }

        private string _destAddress;            // 도착지 시군구동리
        /// <summary>
        /// 도착지 시군구동리
        /// </summary>
        public string DestAddress
        {
            get => _destAddress;
            set
            {
                SetValue(ref _destAddress, value);
            }
        }
        /// <summary>
        /// 도착지 상세 주소정보
        /// </summary>
        public string DestAddressExt { get; set; }
        /// <summary>
        /// 도착지 전체 주소지 표시
        /// </summary>
        public string DestLocation => $"{DestAddress} / {DestAddressExt.CheckNewLineCharacter()}";

        private Position _destPosition;         // 도착지 좌표
        /// <summary>
        /// 도착지 좌표
        /// </summary>
        public Position DestPosition {
            get => _destPosition;
            set
            {
                // Same default-position rule as StartPosition: the fee request needs both
                // positions set.
                SetValue(ref _destPosition, value);
            }
        }

        /// <summary>
        /// 도착지 시도시군구동리 개별
        /// </summary>
        public string[] DestSiGuDong { get; set; }

        private string _destCCode;              // 도착지 저장된 경우 고객코드
        /// <summary>
        /// 도착지 저장된 경우 고객코드
        /// </summary>
        public string DestCCode
        {
            get => _destCCode;
            set
            {
                SetValue(ref _destCCode, value);
            }
        }

        private bool _shouldSaveDest;          // 도착지 저장여부
        /// <summary>
        /// 도착지 저장여부
        /// </summary>
        public bool ShouldSaveDest
        {
            get => _shouldSaveDest;
            set
            {
                // Mirrors ShouldSaveStart. It notifies and toasts only when the value actually
                // changes to true.
                if (_shouldSaveDest != value)
                {
                    _shouldSaveDest = value;
                    OnPropertyChanged();

                    if (_shouldSaveDest)
                        Common.Toast("도착지를 거래처로 등록합니다.");
                }
            }
        }
        #endregion

        #region 요금정보
        private PayType _payType;
        /// <summary>
        /// 결제방식
        /// </summary>
        public PayType PayType
        {
            get => _payType;
            set
            {
                // The body runs on a real change, and also whenever the current type is Card.
                // Assigning Card again therefore rebuilds the card label and recomputes the tax
                // from the current TotalFee.
                if (_payType != value || _payType.ID == EPayType.Card)
                {
                    if(value.ID == EPayType.Card)
                    {
                        // Card requires a CardDetail. Without one, Pre is stored instead and the
                        // method returns, so the Card object passed in is never kept.
                        if(CardDetail == null)
                        {
                            _payType = PayType.GetPayType(EPayType.Pre);
                            OnPropertyChanged();

                            return;
                        }
                        else
                        {
                            // Rewrites Display on the passed object. The label is the company plus
                            // the alias when there is one, otherwise the company plus the card end
                            // number, otherwise the company alone.
                            if(!string.IsNullOrWhiteSpace(CardDetail.CardAlias))
                                value.Display = $"{CardDetail.CardCompany} ({CardDetail.CardAlias})";
                            else if(!string.IsNullOrWhiteSpace(CardDetail.CardEndNumber))
                                value.Display = $"{CardDetail.CardCompany} ({CardDetail.CardEndNumber})";
                            else
                                value.Display = $"{CardDetail.CardCompany}";

                            // Tax is one tenth of the TotalFee at this moment, using integer
                            // division: 15,000 gives 1,500 and 15,009 also gives 1,500. TotalFee
                            // itself is not changed.
                            TaxFee = TotalFee / 10;
                        }
                            
                    }
                    else
                    {
                        // Every non-card type carries zero tax.
                        TaxFee = 0;
                    }

                    _payType = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Plain property with no notification. Set it before PayType is assigned Card, because the
        /// setter reads it. Both constructors set CardDetail first.
        /// </summary>
        public JsonModel.CardData CardDetail { get; set; }

        private CarType _carType;
        /// <summary>
        /// Starts as Auto for a new order. CheckLocationToVM may change it to Damas, and it selects
        /// the fee route in CalcStartDestFee.
        /// </summary>
        public CarType CarType
        {
            get => _carType;
            set
            {
                SetValue(ref _carType, value);
            }
        }

        /// <summary>
        /// 화물차량종류 [0]적재량 [1]차량종류코드 [2]차량종류명 [3]상차방법 [4]하차방법 [5]내용물
        /// </summary>
        public string[] TruckDetail { get; set; }

        private CourseType _courseType;
        public CourseType CourseType
        {
            get => _courseType;
            set
            {
                SetValue(ref _courseType, value);
            }
        }

        private ItemType _itemType;
        /// <summary>
        /// 물품종류
        /// </summary>
        public ItemType ItemType
        {
            get => _itemType;
            set
            {
                SetValue(ref _itemType, value);
            }
        }

        private string _jukyo;           // 비고
        /// <summary>
        /// New orders preload it from the "jukyo_saved" preference. Server orders take the first
        /// part returned by ExtractJukyoCargo, or null when that part is blank.
        /// </summary>
        public string Jukyo
        {
            get => _jukyo;
            set
            {
                SetValue(ref _jukyo, value);
            }
        }

        /// <summary>
        /// M화물전용
        /// </summary>
        public string JukyoCargo { get; set; }

        private double _totalLength;
        /// <summary>
        /// 기사님이 이동하는 거리
        /// </summary>
        public double TotalLength
        {
            get => _totalLength;
            set
            {
                SetValue(ref _totalLength, value);
            }
        }

        private EFeeType _feeType;
        /// <summary>
        /// FC: 아이템 과적
        /// FD: 층수
        /// </summary>
        public EFeeType FeeType
        {
            get => _feeType;
            set
            {
                SetValue(ref _feeType, value);
            }
        }

        private string _feeFlag;
        /// <summary>
        /// 특정지역명(조조, 야간, 휴일, 공휴일)
        /// </summary>
        public string FeeFlag
        {
            get => _feeFlag;
            set
            {
                SetValue(ref _feeFlag, value);
            }
        }

        /// <summary>
        /// 오토: 퀵 기본요금, 쿨: 배차 기본요금, 다마/라보밴: 테일러 개별요청
        /// </summary>
        public int VirtualFee { get; set; }
        private int _historyFee;
        /// <summary>
        /// 이력 오더정보 기반 요금
        /// </summary>
        public int HistoryFee
        {
            get => _historyFee;
            set
            {
                SetValue(ref _historyFee, value);
            }
        }

        private int _runFee;
        /// <summary>
        /// 운송비 (기족님 이동에 대한 비용)
        /// </summary>
        public int RunFee
        {
            get => _runFee;
            set
            {
                SetValue(ref _runFee, value);
            }
        }

        private int _taxFee;
        /// <summary>
        /// 세금 (카드결제시 부가세 추가됨)
        /// </summary>
        public int TaxFee
        {
            get => _taxFee;
            set
            {
                SetValue(ref _taxFee, value);
            }
        }

        /// <summary>
        /// 기본 운임
        /// </summary>
        public int BasicFee { get; set; }
        /// <summary>
        /// 추가 비용
        /// </summary>
        public int PlusFee { get; set; }
        /// <summary>
        /// 할인 비용
        /// </summary>
        public int MinusFee { get; set; }

        private int _connFee;
        /// <summary>
        /// 인건비
        /// </summary>
        public int ConnFee
        {
            get => _connFee;
            set
            {
                SetValue(ref _connFee, value);
            }
        }

        private int _totalFee;
        /// <summary>
        /// 최종 운임 (받을 금액)
        /// </summary>
        public int TotalFee
        {
            get => _totalFee;
            set
            {
                SetValue(ref _totalFee, value);
            }
        }

        public int RiderCharge
        {
            get
            {
                // RunFee times a config rate: truck and van use one rate, every other vehicle uses
                // the other. The int cast truncates; with a rate of 0.75, a RunFee of 12,345 gives
                // 9,258.75, returned as 9,258. The value is computed on each read and never
                // notified.
                if (CarType.ID == ECarType.Truck || CarType.ID == ECarType.Van)
                    return (int)(RunFee * App.ConfigManager.MyConfig.RateChargeTruckVan);
                else
                    return (int)(RunFee * App.ConfigManager.MyConfig.RateChargeNormal);
            }
        }
        #endregion

        private DateTime _rsvDateTime;      // 예약일자 및 시간
        /// <summary>
        /// 예약일자 및 시간
        /// </summary>
        public DateTime RsvDateTime
        {
            get => _rsvDateTime;
            set
            {
                SetValue(ref _rsvDateTime, value);
            }
        }

        private bool _isVisibleAutoJukyo;
        /// <summary>
        /// 비고 자동입력 섹션 활성화
        /// </summary>
        public bool IsVisibleAutoJukyo
        {
            get => _isVisibleAutoJukyo;
            set
            {
                SetValue(ref _isVisibleAutoJukyo, value);
            }
        }

        private bool _isLoading;
        /// <summary>
        /// 주소정보 및 운임 로드 상태
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                SetValue(ref _isLoading, value);
            }
        }

        /// <summary>
        /// 이력 오더정보 상태
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 현금영수증 요청 대상
        /// </summary>
        public bool IsTaxOrder
        {
            get
            {
                // True only when the vehicle is not Auto and the pay type is none of Pre, After or
                // Mileage. For example, a Damas paid by Card is true, while an Auto paid by Card
                // is false.
                if (CarType.ID != ECarType.Auto && PayType.ID != EPayType.Pre && PayType.ID != EPayType.After && PayType.ID != EPayType.Mileage)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// Gate for CalcStartDestFee. It stays false until the last line of each constructor, and
        /// nothing in this class sets it back to false.
        /// </summary>
        bool canRequestCalcFee;
        /// <summary>
        /// Raised with null event args at the end of CalcStartDestFee, but only when the fee query
        /// actually ran, whether or not a fee came back.
        /// </summary>
        public event EventHandler OnCalcFeeCompleted;

        /// <summary>
        /// 일반적인 오더 생성
        /// </summary>
        public OrderViewModel()
        {
            // 로그인한 상태면 출발지
            if(!App.IsMember)
            {
                // Non-members get a fixed name and the stored phone number only. Members get the
                // whole start side from SetMyInfo(true).
                StartCustName = "비회원고객";
                StartTelNum = Preferences.Get("tel_number", null);
            }
            else
            {
                SetMyInfo(true);
            }
            

            // Uses the stored default card key. If the shell's card list is not loaded yet, a
            // placeholder CardData holding only that key and a fixed company label is used;
            // otherwise the shell's default card is used.
            if (Preferences.Get("card_default", null) != null)
            {
                if (AppShell.Instance.VM.MyCardList == null)
                {
                    CardDetail = new JsonModel.CardData { CardKey = Preferences.Get("card_default", null), CardCompany = "기본카드" };
                }
                else
                    CardDetail = AppShell.Instance.VM.GetDefaultCard();
            }

            // Starts from the shell view model's pay type. A stored "pay_type" name replaces it
            // when present.
            var payType = AppShell.Instance.VM.PayType;
            string pay_type = Preferences.Get("pay_type", null);
            if (pay_type != null)
                Enum.TryParse(pay_type, out payType);

            // Credit and Trans fall back to Pre when the shell's NoUsage flags include NoTrans.
            if(payType == EPayType.Credit || payType == EPayType.Trans)
            {
                if (AppShell.Instance.VM.NoUsage.HasFlag(ENoUsage.NoTrans))
                    payType = EPayType.Pre;
            }

            // Assigned after CardDetail so the Card check in the setter sees the card. With no
            // card, Card becomes Pre here.
            PayType = PayType.GetPayType(payType);
            CarType = CarType.GetCarType(ECarType.Auto);
            CourseType = CourseType.GetCourseType(ECourseType.One);
            ItemType = ItemType.GetItemType(EItemType.XSmall);
            Jukyo = Preferences.Get("jukyo_saved", null);
            // Set last, so any fee calculation requested during construction returns without doing
            // anything.
            canRequestCalcFee = true;
        }

        /// <summary>
        /// 오더 상세정보 및 회사정보 로드시 생성
        /// </summary>
        public OrderViewModel(JsonModel.OrderInfoData orderInfo)
        {
            #region 출발지정보
            // Maps the server record field by field. Names and phone numbers go through the same
            // length and RemoveString setters as user input.
            StartCustName = orderInfo.출발지고객;
            StartDeptName = orderInfo.출발지부서명;
            StartChargeName = orderInfo.출발지담당직위;
            StartTelNum = orderInfo.출발지전화번호;
            // Stored coordinates are divided by 360000, the same scale SetMyInfo uses for
            // preference values.
            StartPosition = new Position(orderInfo.출발지LAT / 360000, orderInfo.출발지LON / 360000);
            // Part order is province, district, dong reduced by ToSingleDong, then ri.
            // CheckDongName, CheckCarOnly and the fee history filter read indexes 0, 1 and 2 in
            // this order.
            StartSiGuDong = new string[] {
                orderInfo.출발지시도 ,
                orderInfo.출발지군구,
                orderInfo.출발지동명.ToSingleDong(),
                orderInfo.출발지리,
            };
            // Null parts interpolate as empty strings, so a missing ri leaves a trailing space.
            // This string must match DestAddress exactly for CheckStartEndSame to treat the two
            // ends as the same.
            StartAddress = $"{StartSiGuDong[0]} {StartSiGuDong[1]} {StartSiGuDong[2]} {StartSiGuDong[3]}";
            StartAddressExt = orderInfo.출발지위치.ToLocation();
            StartCCode = orderInfo.출발지고객코드.ToString();
            #endregion

            #region 도착지정보
            DestCustName = orderInfo.도착지고객;
            DestDeptName = orderInfo.도착지부서;
            DestChargeName = orderInfo.도착지담당자;
            DestTelNum = orderInfo.도착지전화번호;
            DestPosition = new Position(orderInfo.도착지LAT / 360000, orderInfo.도착지LON / 360000);
            DestSiGuDong = new string[] {
                orderInfo.도착지시도 ,
                orderInfo.도착지군구,
                orderInfo.도착지동명.ToSingleDong(),
                orderInfo.도착지리,
            };
            DestAddress = $"{DestSiGuDong[0]} {DestSiGuDong[1]} {DestSiGuDong[2]} {DestSiGuDong[3]}";
            DestAddressExt = orderInfo.도착지위치.ToLocation();
            DestCCode = orderInfo.도착지고객코드.ToString();
            #endregion

            #region 요금정보
            // For 요금구분 "6", the card key is pulled from the memo. A missing key falls back to the
            // default card with a toast. An unloaded card list gives a placeholder holding the
            // key. A key not in the list also falls back to the default card with a toast.
            if(orderInfo.요금구분 == "6")
            {
                // 기사님 String: kilometer||card_Key||maxRriceYN||tollGatePayment||statusToShow||paymentResult
                string cardKey = orderInfo.오더메모.ExtractCardKey();
                if (cardKey == null)
                {
                    CardDetail = AppShell.Instance.VM.GetDefaultCard();
                    Common.Toast("카드정보를 불러올 수 없어 기본카드로 입력됩니다.");
                }
                else
                {
                    if (AppShell.Instance.VM.MyCardList == null)
                        CardDetail = new JsonModel.CardData { CardKey = cardKey, CardCompany = "카드" };
                    else
                    {
                        CardDetail = AppShell.Instance.VM.MyCardList.Find(x => x.CardKey == cardKey);
                        if (CardDetail == null)
                        {
                            CardDetail = AppShell.Instance.VM.GetDefaultCard();
                            Common.Toast("카드정보를 불러올 수 없어 기본카드로 입력됩니다.");
                        }
                    }
                }
            }
            else
            {
                // Other pay codes still get the default card, so a later switch to Card has one
                // available if the customer has a default card.
                CardDetail = AppShell.Instance.VM.GetDefaultCard();
            }


            // Order of precedence: 긴급구분 "M" means Mileage, a fixed memo phrase means Trans,
            // otherwise the numeric 요금구분 is matched in GetPayList(false). A non-numeric code makes
            // int.Parse throw, and no match makes First throw.
            if (orderInfo.긴급구분 == "M")
            {
                PayType = PayType.GetPayType(EPayType.Mileage);
            }
            else if (orderInfo.메모 != null && orderInfo.메모.Contains("운임은 기사님께 계좌이체"))
            {
                PayType = PayType.GetPayType(EPayType.Trans);
            }
            else
            {
                PayType = PayType.GetPayList(false).Where(x => (int)x.ID == int.Parse(orderInfo.요금구분)).First();
            }

            // Vehicle and course codes use the same parse-and-First lookup, so an unknown code
            // throws here.
            CarType = CarType.GetList().Where(x => (int)x.ID == int.Parse(orderInfo.차량종류)).First();
            CourseType = CourseType.GetList().Where(x => (int)x.ID == int.Parse(orderInfo.배송구분)).First();

            Status = orderInfo.상태;

            // The server amounts are cast to int, which truncates any fraction.
            BasicFee = (int)orderInfo.기본요금;
            PlusFee = (int)orderInfo.추가요금;
            MinusFee = (int)orderInfo.할인금액;
            ConnFee = (int)orderInfo.탁송료;
            // SelectTotalFee picks between the driver amount and the full amount based on 긴급구분.
            TotalFee = (int)TextExtensions.SelectTotalFee(orderInfo.긴급구분, orderInfo.기사금액, orderInfo.전체금액);
            // RunFee is what is left after ConnFee: a 20,000 total with a 5,000 ConnFee gives
            // 15,000.
            RunFee = TotalFee - ConnFee;
            // PayType was assigned above while TotalFee was still 0, so the card tax is
            // recalculated here from the real total.
            TaxFee = PayType.ID == EPayType.Card ? TotalFee / 10 : 0;
            TotalLength = orderInfo.출도착거리;
            #endregion

            #region 비고 및 메모정보
            if (orderInfo.메모 != null)
            {
                // ExtractJukyoCargo returns two parts. A blank first part becomes a null Jukyo,
                // and the second part becomes JukyoCargo.
                var result = orderInfo.메모.ExtractJukyoCargo();
                Jukyo = string.IsNullOrWhiteSpace(result[0]) ? null : result[0];
                JukyoCargo = result[1];
            }

            // For vehicle code "3", TruckDetail is rebuilt using the index layout in its summary.
            // When CarType is Truck, CalcStartDestFee reads [0] and [2].
            if (orderInfo.차량종류 == "3")
            {
                string loadingMethod = "";
                string unloadingMethod = "";
                string content = "";
                if(JukyoCargo != null)
                {
                    // JukyoCargo is split on commas, and each piece is found by its prefix with
                    // the prefix removed. For "상차:A,하차:B", loading is "A", unloading is "B" and
                    // content is null, because FirstOrDefault finds no piece and ?. yields null.
                    // When JukyoCargo is null, all three stay empty strings.
                    var arrJk = JukyoCargo.Split(',');

                    loadingMethod = arrJk.FirstOrDefault(x => x.StartsWith("상차:"))?.Replace("상차:", "");
                    unloadingMethod = arrJk.FirstOrDefault(x => x.StartsWith("하차:"))?.Replace("하차:", "");
                    content = arrJk.FirstOrDefault(x => x.StartsWith("내용:"))?.Replace("내용:", "");
                }
                
                // Looks up the truck type code. An unknown code falls back to code "10" with a
                // fixed name.
                var item = TruckModel.List.Where(x => x.TypeCode == orderInfo.화물차량종류).FirstOrDefault();

                // 화물차 정보
                if (item == null)
                {
                    TruckDetail = new string[] { orderInfo.차중량, "10", "전체", loadingMethod, unloadingMethod, content };
                }
                else
                {
                    TruckDetail = new string[] { orderInfo.차중량, item.TypeCode, item.TypeName, loadingMethod, unloadingMethod, content };
                }    
            }

            // A blank item name or one specific label maps to XSmall. Any other name must match an
            // ItemType name exactly, or First throws.
            if (string.IsNullOrWhiteSpace(orderInfo.물품종류) || orderInfo.물품종류 == "서류봉투")
            {
                ItemType = ItemType.GetItemType(EItemType.XSmall);
            }
            else
            {
                ItemType = ItemType.GetList().Where(x => x.Name == orderInfo.물품종류).First();
            }
            #endregion

            #region 예약일시
            DateTime parsedDT;
            // The reservation time is set only for 예약구분 "3" with a parseable pickup time.
            // Otherwise it stays default(DateTime), which CalcStartDestFee passes to the fee
            // service unchanged.
            if(orderInfo.예약구분 == "3" && DateTime.TryParse(orderInfo.픽업일시, out parsedDT))
            {
                RsvDateTime = parsedDT;
            }
            #endregion

            // Enables fee calculation only after every field above has been mapped.
            canRequestCalcFee = true;
        }

        /// <summary>
        /// 출발지 초기화
        /// </summary>
        public void ClearOrderStart()
        {
            // Resets every start field, including those without notification. The position goes
            // back to default, so later fee requests are skipped until a new start is chosen.
            StartCustName = null;
            StartDeptName = null;
            StartChargeName = null;
            StartTelNum = null;
            StartAddress = null;
            StartAddressExt = null;
            StartPosition = default;
            StartSiGuDong = null;
            StartCCode = null;
            ShouldSaveStart = false;
        }

        /// <summary>
        /// 도착지 초기화
        /// </summary>
        public void ClearOrderDest()
        {
            // Same reset for the destination side, including turning ShouldSaveDest off silently.
            DestCustName = null;
            DestDeptName = null;
            DestChargeName = null;
            DestTelNum = null;
            DestAddress = null;
            DestAddressExt = null;
            DestPosition = default;
            DestSiGuDong = null;
            DestCCode = null;
            ShouldSaveDest = false;
        }

        /// <summary>
        /// 출발지 도착지 서로맞바꾸기
        /// </summary>
        public void InterChangeStartDest()
        {
            // Snapshot of the start side taken before anything is overwritten. The SiGuDong array
            // reference is swapped between sides, not copied.
            string startCustName = StartCustName;
            string startDeptName = StartDeptName;
            string startChargeName = StartChargeName;
            string startTelNum = StartTelNum;
            string startAddress = StartAddress;
            string startAddressExt = StartAddressExt;
            Position startPosition = StartPosition;
            string[] startSiGuDong = StartSiGuDong;
            string startCCode = StartCCode;
            bool shouldSaveStart = ShouldSaveStart;

            // Copies the destination onto the start. The name and phone values pass through their
            // setters' length and RemoveString steps again.
            StartCustName = DestCustName;
            StartDeptName = DestDeptName;
            StartChargeName = DestChargeName;
            StartTelNum = DestTelNum;
            StartAddress = DestAddress;
            StartAddressExt = DestAddressExt;
            StartPosition = DestPosition;
            StartSiGuDong = DestSiGuDong;
            StartCCode = DestCCode;
            ShouldSaveStart = ShouldSaveDest;

            // Clearing between the two halves resets ShouldSaveDest to false. Reassigning a saved
            // true value then counts as a change, which notifies and toasts.
            ClearOrderDest();

            DestCustName = startCustName;
            DestDeptName = startDeptName;
            DestChargeName = startChargeName;
            DestTelNum = startTelNum;
            DestAddress = startAddress;
            DestAddressExt = startAddressExt;
            DestPosition = startPosition;
            DestSiGuDong = startSiGuDong;
            DestCCode = startCCode;
            ShouldSaveDest = shouldSaveStart;
        }

        /// <summary>
        /// 나를 출발지(true)나 도착지(false)에 적용
        /// </summary>
        /// <param name="isStart"></param>
        public void SetMyInfo(bool isStart)
        {
            if (isStart)
            {
                // Both sides read the same preference keys; isStart only selects which side
                // receives them.
                StartCustName = Preferences.Get("cust_name", null);
                StartDeptName = Preferences.Get("dept_name", null);
                StartChargeName = Preferences.Get("charge_name", null);
                StartTelNum = Preferences.Get("tel_number", null);
                StartAddressExt = Preferences.Get("location", null);
                // Stored lat and lon are doubles divided by 360000; for example, 13,500,000
                // becomes 37.5. Missing keys give 0.
                StartPosition = new Position(Preferences.Get("lat", 0d) / 360000, Preferences.Get("lon", 0d) / 360000);
                StartSiGuDong = new string[] {
                    Preferences.Get("sido", null),
                    Preferences.Get("gungu", null),
                    Preferences.Get("dong", null).ToSingleDong(),
                    Preferences.Get("ri", null),
                };
                // Composed after the array is built, with the same null-to-empty spacing as the
                // server constructor.
                StartAddress = $"{StartSiGuDong[0]} {StartSiGuDong[1]} {StartSiGuDong[2]} {StartSiGuDong[3]}";
                StartCCode = Preferences.Get("cust_code", null);
                // Own-address entries are never flagged to be saved as a new customer.
                ShouldSaveStart = false;
            }
            else
            {
                DestCustName = Preferences.Get("cust_name", null);
                DestDeptName = Preferences.Get("dept_name", null);
                DestChargeName = Preferences.Get("charge_name", null);
                DestTelNum = Preferences.Get("tel_number", null);
                DestAddressExt = Preferences.Get("location", null);
                DestPosition = new Position(Preferences.Get("lat", 0d) / 360000, Preferences.Get("lon", 0d) / 360000);
                DestSiGuDong = new string[] {
                    Preferences.Get("sido", null),
                    Preferences.Get("gungu", null),
                    Preferences.Get("dong", null).ToSingleDong(),
                    Preferences.Get("ri", null),
                };
                DestAddress = $"{DestSiGuDong[0]} {DestSiGuDong[1]} {DestSiGuDong[2]} {DestSiGuDong[3]}";
                DestCCode = Preferences.Get("cust_code", null);
                ShouldSaveDest = false;
            }
        }

        /// <summary>
        /// 위치 선택 모달에서 선택된 위치를 뷰 모델로 옮김
        /// </summary>
        /// <param name="location">위치 정보</param>
        /// <param name="isStart">출발지/도착지</param>
        public async Task CheckLocationToVM(LocationInfo location, bool isStart)
        {
            // Stays true for the whole update and the awaited fee request.
            IsLoading = true;
            bool canRideStart = false;
            bool canRideEnd = false;

            if (isStart)
            {
                StartCCode = location.CustCode;
                StartAddress = location.Address;
                StartAddressExt = location.AddressExt;
                StartPosition = location.Position;
                StartSiGuDong = location.SiGuDongRi;
                StartCustName = location.CustName;
                StartDeptName = location.DeptName;
                StartChargeName = location.ChargeName;
                StartTelNum = location.TelNumber;

                // Only the side being set is checked, so at most one of the two flags can be true.
                canRideStart = CheckCarOnly(StartSiGuDong);
            }
            else
            {
                DestCCode = location.CustCode;
                DestAddress = location.Address;
                DestAddressExt = location.AddressExt;
                DestPosition = location.Position;
                DestSiGuDong = location.SiGuDongRi;
                DestCustName = location.CustName;
                DestDeptName = location.DeptName;
                DestChargeName = location.ChargeName;
                DestTelNum = location.TelNumber;

                canRideEnd = CheckCarOnly(DestSiGuDong);
            }

            // If the picked place is restricted for Auto and the vehicle is Auto, the vehicle
            // switches to Damas with a toast. Other vehicles are left as they are.
            if((canRideStart || canRideEnd) && CarType.ID == ECarType.Auto)
            {
                CarType = CarType.GetCarType(ECarType.Damas);
                Common.Toast("오토바이 불가한 지역입니다. 다마스부터 이용가능합니다.");
            }

            // Runs before the fee request. If it clears a side, that position becomes default and
            // CalcStartDestFee skips the query.
            CheckStartEndSame(isStart);

            await CalcStartDestFee();
            IsLoading = false;
        }

        /// <summary>
        /// 출발지와 도착지가 같을 경우 문제생겨서 초기화
        /// </summary>
        public void CheckStartEndSame(bool isStart)
        {
            // Both the customer name and the composed address must match. The side opposite the
            // one just chosen is cleared.
            if (StartCustName == DestCustName && StartAddress == DestAddress)
            {
                if (isStart)
                {
                    ClearOrderDest();
                    Common.Toast("선택하신 위치가 도착지와 같으므로 도착지 초기화 합니다.");
                }
                else
                {
                    ClearOrderStart();
                    Common.Toast("선택하신 위치가 출발지와 같으므로 출발지 초기화 합니다.");
                }
            }
        }

        /// <summary>
        /// 주소정보를 기반으로 요금 계산해서 주입
        /// </summary>
        public async Task CalcStartDestFee()
        {
            // Does nothing until a constructor has finished.
            if (!canRequestCalcFee)
                return;

            if(CarType != null)
            {
                // Fee fields are touched only when both ends are set. Otherwise the previous
                // values and the event are both left untouched.
                if(StartPosition != default && DestPosition != default)
                {
                    // Every fee field is zeroed first, so a failed or empty reply leaves zeros
                    // instead of the previous route's values.
                    TotalLength = 0;

                    FeeType = EFeeType.Normal;
                    FeeFlag = null;

                    VirtualFee = 0;
                    HistoryFee = 0;

                    RunFee = 0;
                    TaxFee = 0;

                    BasicFee = 0;
                    PlusFee = 0;
                    MinusFee = 0;
                    ConnFee = 0;
                    TotalFee = 0;

                    // 총 주행거리, 요금, 특정지역명 조회
                    (double, int, string) feeDetail = default;
                    // Truck fees take two calls: route distance first, then the cargo fee using
                    // TruckDetail[0] and [2]. TruckDetail must already be set for a Truck.
                    if(CarType.ID == ECarType.Truck)
                    {
                        var result = await App.RestService.GetRouteDistance(StartPosition.Longitude, StartPosition.Latitude, DestPosition.Longitude, DestPosition.Latitude);
                        feeDetail = await App.RestService.GetCargoFee(result, TruckDetail[0], TruckDetail[2]);
                    }
                    else
                    {
                        // Other vehicles use a single call that includes the reservation time,
                        // vehicle, course and IsItemOverload. The reply tuple is distance, fee and
                        // region flag.
                        feeDetail = await App.RestService.GetVirtualFeeDetail(StartPosition.Longitude, StartPosition.Latitude, DestPosition.Longitude, DestPosition.Latitude, RsvDateTime, CarType.ID, CourseType.ID, IsItemOverload());
                    }

                    // Rounded to two decimals; for example, 12.3456 becomes 12.35.
                    TotalLength = Math.Round(feeDetail.Item1, 2);
                    VirtualFee = feeDetail.Item2;
                    FeeFlag = feeDetail.Item3;

                    // The price history lookup needs a stored customer code and a dong part on
                    // both sides.
                    var custCode = Preferences.Get("cust_code", null);
                    if(custCode != null && StartSiGuDong[2] != null && DestSiGuDong[2] != null)
                    {
                        try
                        {
                            // Fetches the customer's orders from the last 30 days, with both dates
                            // as yyyyMMdd text. It keeps status "30" orders for the same vehicle,
                            // priced above 5,000, with the same province and district and dong
                            // names ending in the same single dong, newest received first.
                            var history = (await App.RestService.GetCustOrderFromTo(custCode, DateTime.Now.AddDays(-30).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd")))?
                                .Where(x => x.상태 == "30"
                                    && x.차량 == ((int)CarType.ID).ToString()
                                    && x.요금 > 5000
                                    && x.출발지시도 == StartSiGuDong[0]
                                    && x.출발지군구 == StartSiGuDong[1]
                                    && x.출발동.EndsWith(StartSiGuDong[2].ToSingleDong())
                                    && x.도착지시도 == DestSiGuDong[0]
                                    && x.도착지군구 == DestSiGuDong[1]
                                    && x.도착동.EndsWith(DestSiGuDong[2].ToSingleDong()))?
                                .OrderByDescending(x => x.접수시간);

                            var fee = history?.FirstOrDefault();
                            if (fee != null)
                            {
                                // Net historical price: 요금 20,000 plus 추가 3,000 minus 할인 2,000
                                // gives 21,000. HistoryFee does not feed TotalFee in this method.
                                HistoryFee = (int)((fee.요금 + fee.추가) - fee.할인);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged to App Center and swallowed, so the quoted fee
                            // still gets applied.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        }
                    }

                    // Only a positive fee is applied. Zero leaves all fee fields at zero and shows
                    // a toast.
                    if(VirtualFee > 0)
                    {
                        FeeType = EFeeType.Virtual;

                        if(PayType.ID == EPayType.Mileage)
                        {
                            // Mileage orders use the quoted fee as both total and run fee. If the
                            // shell's mileage balance is below it, BasicFee is also set and the
                            // pay type switches to the shell default with a toast. If that default
                            // is Card, the setter adds the tax.
                            TotalFee = RunFee = VirtualFee;
                            if(AppShell.Instance.VM.Mileage < TotalFee)
                            {
                                BasicFee = VirtualFee;
                                PayType = PayType.GetPayType(AppShell.Instance.VM.PayType);
                                Common.Toast("요금이 마일리지를 초과하여 기본 결제방법으로 변경되었습니다.");
                            }
                        }
                        else
                        {
                            TotalFee = RunFee = BasicFee = VirtualFee;

                            // Card tax is added on top: a 15,000 fare gives a TaxFee of 1,500,
                            // while TotalFee stays at 15,000.
                            if (PayType.ID == EPayType.Card)
                                TaxFee = TotalFee / 10;
                        }
                    }
                    else
                    {
                        Common.Toast("요금 정보를 가져올 수 없습니다.");
                    }

                    // Listeners are told the query finished, even when no fee was found.
                    OnCalcFeeCompleted?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// 시/도시/군구에 따라 시/도 생략
        /// </summary>
        /// <param name="arrSiGuDong"></param>
        /// <returns></returns>
        public string CheckDongName(string[] arrSiGuDong)
        {
            // A null array returns a fixed placeholder label.
            if (arrSiGuDong == null)
                return "미확인";

            var result = string.Empty;

            // Phone-seller customers get a phone symbol prefix before the place name.
            if (AppShell.Instance.VM.CustType == ECustType.PhoneSeller)
                result = "☎";

            try
            {
                if (arrSiGuDong[0] == "서울")
                {
                    // These three dong names get the district as a prefix unless the district is
                    // 강남구 or 양천구. TrimEnd removes the trailing '구', so a hypothetical
                    // {"서울","종로구","삼성동"} gives "종로/삼성동".
                    if (arrSiGuDong[2] == "신사동" || arrSiGuDong[2] == "삼성동" || arrSiGuDong[2] == "신정동")
                    {
                        if (arrSiGuDong[1] == "강남구" || arrSiGuDong[1] == "양천구")
                            result += arrSiGuDong[2];
                        else
                            result += $"{arrSiGuDong[1].TrimEnd('구')}/{arrSiGuDong[2]}";
                    }
                    else
                    {
                        // Any other Seoul dong is shown alone.
                        result += arrSiGuDong[2];
                    }
                }
                else if (
                    arrSiGuDong[0] == "경기"
                    || arrSiGuDong[0].StartsWith("강원")
                    || arrSiGuDong[0].StartsWith("세종")
                    || arrSiGuDong[0] == "충북"
                    || arrSiGuDong[0] == "충남"
                    || arrSiGuDong[0] == "경북"
                    || arrSiGuDong[0] == "경남"
                    || arrSiGuDong[0].StartsWith("전북")
                    || arrSiGuDong[0] == "전남"
                    || arrSiGuDong[0].EndsWith("특별자치시")
                    || arrSiGuDong[0].EndsWith("특별자치도"))
                {
                    // In the listed provinces, the district field can hold a city and a ward
                    // separated by a space. The first word loses a trailing '시' if it ends in '시',
                    // otherwise a trailing '군'.
                    var localSplit = arrSiGuDong[1].Split(' ');
                    if (localSplit[0].Last() == '시')
                        localSplit[0] = localSplit[0].TrimEnd('시');
                    else
                        localSplit[0] = localSplit[0].TrimEnd('군');

                    // Only 분당구 uses the ward as the prefix: "성남시 분당구" gives "분당/" plus the dong.
                    // "수원시 팔달구" gives "수원/" plus the dong.
                    if (localSplit.Length == 2 && localSplit[1] == "분당구")
                        result += $"{localSplit[1].TrimEnd('구')}/{arrSiGuDong[2]}";
                    else
                        result += $"{localSplit[0]}/{arrSiGuDong[2]}";
                }
                else
                {
                    // Other regions use the province as the prefix, followed by the dong.
                    result += $"{arrSiGuDong[0]}/{arrSiGuDong[2]}";
                }
            }
            catch (Exception)
            {
                // Null parts, an empty district that makes Last() throw, or a short array all end
                // here, and the label falls back to the dong alone.
                result += arrSiGuDong[2];
            }

            return result;
        }

        /// <summary>
        /// 오토바이 주행 출발/도착 지역 국한된 주소 확인
        /// </summary>
        /// <param name="arrSiGuDong"></param>
        /// <returns></returns>
        public bool CheckCarOnly(string[] arrSiGuDong)
        {
            // Returns true only for 인천 중구 with a dong starting with 영종 or in the fixed list.
            // CheckLocationToVM treats true as a place where Auto cannot be used.
            if (arrSiGuDong == null)
                return false;

            if (arrSiGuDong[0] == "인천" && arrSiGuDong[1] == "중구")
            {
                if (arrSiGuDong[2].StartsWith("영종")
                    || arrSiGuDong[2] == "운서동"
                    || arrSiGuDong[2] == "용유동"
                    || arrSiGuDong[2] == "을왕동"
                    || arrSiGuDong[2] == "남북동"
                    || arrSiGuDong[2] == "덕교동"
                    || arrSiGuDong[2] == "무의동"
                    || arrSiGuDong[2] == "운남동"
                    || arrSiGuDong[2] == "운북동"
                    || arrSiGuDong[2] == "증산동")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 정산프로그램 sfast 가격구분 가져오기
        /// </summary>
        /// <returns></returns>
        public string GetSFastValue()
        {
            // Codes are checked in order, and the first match wins: mileage, urgent course, net
            // surcharge, net discount, then the three FeeFlag names, otherwise "1".
            if (PayType.ID == EPayType.Mileage)
                return "M";

            if (CourseType.ID == ECourseType.Urgent)
                return "3";

            // Net of PlusFee minus MinusFee: 3,000 and 1,000 give 2,000, which is "8". Equal
            // amounts skip both checks and fall through to the FeeFlag tests.
            if (PlusFee - MinusFee > 0)
                return "8";

            if (PlusFee - MinusFee < 0)
                return "G";

            if (FeeFlag == "조조")
                return "5";

            if (FeeFlag == "야간")
                return "7";

            if (FeeFlag == "휴일")
                return "B";

            return "1";
        }

        /// <summary>
        /// 올콜서버 프로토콜 작성시 전화번호
        /// </summary>
        /// <param name="telNumber"></param>
        /// <returns></returns>
        public string MyTelToZero(string telNumber)
        {
            // Replaces the customer's own stored phone number with "0". If no number is stored, a
            // null argument also returns "0".
            if (telNumber == Preferences.Get("tel_number", null))
                return "0";
            else
                return telNumber;
        }

        /// <summary>
        /// 올콜서버에서 처리 전화번호
        /// </summary>
        /// <param name="telNumber"></param>
        /// <returns></returns>
        public string ZeroToMyTel(string telNumber)
        {
            // Reverses MyTelToZero. If no number is stored, "0" is returned unchanged.
            if (telNumber == "0")
                return Preferences.Get("tel_number", "0");
            else
                return telNumber;
        }

        /// <summary>
        /// 아이템 과적 사용여부(오토바이 대형 운송)
        /// </summary>
        public bool IsItemOverload()
        {
            // True only for an Auto carrying a Big item. CalcStartDestFee passes this to the fee
            // service.
            if (CarType.ID == ECarType.Auto && ItemType.ID == EItemType.Big)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 주문 가능한 시간대 확인
        /// </summary>
        /// <param name="targetDateTime">확인할 시간</param>
        public bool IsOutOfService(DateTime targetDateTime)
        {
            try
            {
                // 운영시간 추가 (표준시간을 한국시간으로 변경후 계산)
                TimeZoneInfo koreaTime = TimeZoneInfo.FindSystemTimeZoneById("Asia/Seoul");
                // The time is converted to UTC and then to Seoul time, so the hour check does not
                // depend on the device time zone. A value of kind Unspecified is treated as local
                // by ToUniversalTime.
                var timeCompare = TimeZoneInfo.ConvertTimeFromUtc(targetDateTime.ToUniversalTime(), koreaTime);
                // The service window is 08:00 to 21:59 Seoul time: 21:59 passes, while 22:00 and
                // 07:59 do not.
                if (timeCompare.Hour < 8 || timeCompare.Hour >= 22)
                {
                    // The alert is not awaited, so the method returns true while the alert is
                    // still showing.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert("업무종료", "운영시간은 08:00~22:00 입니다.", "확인");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // If time zone lookup or conversion fails, the error is logged and the time is
                // treated as in service.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Only shows a warning; the order is not changed and nothing is returned.
        /// </summary>
        public void CheckOutOfRegion()
        {
            // Only Auto orders are checked.
            if (CarType.ID != ECarType.Auto)
                return;

            if (StartSiGuDong != null && !string.IsNullOrWhiteSpace(StartSiGuDong[0]))
            {
                // Shows a long toast when the start province text contains none of 서울, 경기 or 인천.
                // The destination side is not checked.
                if (!StartSiGuDong[0].Contains("서울") && !StartSiGuDong[0].Contains("경기") && !StartSiGuDong[0].Contains("인천"))
                {
                    Common.Toast("수도권외 지역에서 출발시 오토바이 배차시간이 길어질 수 있습니다.", EToastDuration.LONG);
                }
            }
        }
    }
}
