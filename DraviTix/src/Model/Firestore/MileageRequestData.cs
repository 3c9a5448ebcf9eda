using System;
using Plugin.CloudFirestore.Attributes;

namespace DraviTix.Model.Firestore
{
    /// <summary>
    /// A mileage payout request in the Firestore collection "mileage". The MapTo names are the
    /// document's field keys; TransferDate stays null until the payout is made.
    /// </summary>
    public class MileageRequestData
    {
        [MapTo("custCode")]
        public string CustCode { get; set; }

        [MapTo("custName")]
        public string CustName { get; set; }

        [MapTo("custCharge")]
        public string CustCharge { get; set; }

        [MapTo("custTel")]
        public string CustTel { get; set; }

        [MapTo("custToken")]
        public string CustToken { get; set; }

        [MapTo("bankCode")]
        public string BankCode { get; set; }

        [MapTo("bankName")]
        public string BankName { get; set; }

        [MapTo("accountNumber")]
        public string AccountNumber { get; set; }

        [MapTo("accountName")]
        public string AccountName { get; set; }

        [MapTo("mileageAmount")]
        public int MileageAmount { get; set; }

        [MapTo("requestDate")]
        public DateTime RequestDate { get; set; }

        [MapTo("transferDate")]
        public DateTime? TransferDate { get; set; }
    }
}
