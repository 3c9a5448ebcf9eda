using System;

namespace DraviTix
{
    /// <summary>
    /// How long Common.Toast shows its message.
    /// </summary>
    public enum EToastDuration
    {
        SHORT,
        LONG
    }

    /// <summary>
    /// Payment kinds. The numbers are the server's payType codes (요금구분 / 거래구분); Mileage has no
    /// code of its own (an order paid by mileage is sent as credit).
    /// </summary>
    public enum EPayType
    {
        Pre = 1,
        After = 2,
        Credit = 3,
        Trans = 4,
        Card = 6,
        Mileage = 7
    }

    /// <summary>
    /// Vehicle kinds. The numbers are the server's carType codes (차량종류).
    /// </summary>
    public enum ECarType
    {
        Auto = 1,
        Damas = 2,
        Truck = 3,
        Van = 4,
        Labo = 5
    }

    /// <summary>
    /// Course kinds. The numbers are the server's docType codes (배송구분).
    /// </summary>
    public enum ECourseType
    {
        One = 1,
        Two = 3,
        Multi = 5,
        Urgent = 7
    }

    /// <summary>
    /// Parcel sizes of a motorbike order; RequireConsult is the size that needs a consultation
    /// (SlideOptionView hides the motorbike-cargo note for it).
    /// </summary>
    public enum EItemType
    {
        XSmall,
        Small,
        Middle,
        Big,
        RequireConsult
    }

    /// <summary>
    /// States of an order as OrderTrack shows them.
    /// </summary>
    public enum EOrderStatus
    {
        None,
        Unknown,
        Pending,
        Reserved,
        Finding,
        RunSure,
        RunDelay,
        Running,
        Pickuping,
        PickupDone,
        Finished,
        Canceled
    }

    /// <summary>
    /// Outcome of the last RestService call.
    /// </summary>
    public enum EResultCode
    {
        OK,
        NODATA,
        API_ERROR,
        NETWORK_ERROR
    }

    /// <summary>
    /// Kinds of fee rows in SlideFeeView.
    /// </summary>
    public enum EFeeType
    {
        Normal,
        Virtual,
        Edited,
        History
    }

    /// <summary>
    /// Restrictions of a customer account (first digit of the '#' code in 기타1).
    /// </summary>
    [Flags]
    public enum ENoUsage
    {
        None = 0,
        NoLogin = 1,
        NoOrder = 2,
        NoTrans = 4
    }

    /// <summary>
    /// State of today's mileage payout request.
    /// </summary>
    public enum EMileageStatus
    {
        NoStatus,
        Available,
        Waiting,
        Transfered,
        USED
    }

    /// <summary>
    /// How the mileage of a customer is used.
    /// </summary>
    public enum EMileageType
    {
        None,
        Discount
    }

    /// <summary>
    /// Customer kinds (second digit of the '#' code in 기타1).
    /// </summary>
    public enum ECustType
    {
        None,
        PhoneSeller,
        PlusAlpha,
        SharingTelNumber
    }

    /// <summary>
    /// Changes of an order that are reported to the call-rider service.
    /// </summary>
    public enum ECallRiderType
    {
        Canceled,
        PayChanged,
        PayDivided
    }
}
