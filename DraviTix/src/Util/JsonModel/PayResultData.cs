/*
 * Maps one payment result record from JSON, binding each property to its snake_case key. It
 * carries identifiers, method and provider details, card or virtual-account fields, amounts, buyer
 * details, status, timestamps and receipt links.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    public class PayResultData
    {
        [JsonProperty("imp_uid")]
        public string ImpUid { get; set; }

        [JsonProperty("merchant_uid")]
        public string MerchantUid { get; set; }

        [JsonProperty("pay_method")]
        public string PayMethod { get; set; }

        [JsonProperty("pg_provider")]
        public string PgProvider { get; set; }

        [JsonProperty("pg_tid")]
        public string PgTid { get; set; }

        /// <summary>
        /// Non-nullable value fields such as Escrow, CardQuota, Amount and CancelAmount take their
        /// defaults when the key is missing, and a JSON null in any of them makes Newtonsoft throw
        /// during deserialization.
        /// </summary>
        [JsonProperty("escrow")]
        public bool Escrow { get; set; }

        [JsonProperty("apply_num")]
        public string ApplyNum { get; set; }

        [JsonProperty("card_name")]
        public string CardName { get; set; }

        [JsonProperty("card_quota")]
        public int CardQuota { get; set; }

        [JsonProperty("vbank_name")]
        public string VbankName { get; set; }

        [JsonProperty("vbank_num")]
        public string VbankNum { get; set; }

        [JsonProperty("vbank_holder")]
        public string VbankHolder { get; set; }

        [JsonProperty("vbank_date")]
        public string VbankDate { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount")]
        public double Amount { get; set; }

        [JsonProperty("cancel_amount")]
        public double CancelAmount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("buyer_name")]
        public string BuyerName { get; set; }

        [JsonProperty("buyer_email")]
        public string BuyerEmail { get; set; }

        [JsonProperty("buyer_tel")]
        public string BuyerTel { get; set; }

        [JsonProperty("buyer_addr")]
        public string BuyerAddr { get; set; }

        [JsonProperty("buyer_postcode")]
        public string BuyerPostcode { get; set; }

        [JsonProperty("custom_data")]
        public string CustomData { get; set; }

        [JsonProperty("user_agent")]
        public string UserAgent { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// These three timestamps are nullable integers, so a JSON null or a missing key leaves
        /// them null instead of failing.
        /// </summary>
        [JsonProperty("paid_at")]
        public int? PaidAt { get; set; }

        [JsonProperty("failed_at")]
        public int? FailedAt { get; set; }

        [JsonProperty("cancelled_at")]
        public int? CancelledAt { get; set; }

        [JsonProperty("fail_reason")]
        public string FailReason { get; set; }

        [JsonProperty("cancel_reason")]
        public string CancelReason { get; set; }

        [JsonProperty("receipt_url")]
        public string ReceiptUrl { get; set; }

        /// <summary>
        /// A list rather than a single link, so several cancellation receipts can be held; it stays
        /// null if the key is absent.
        /// </summary>
        [JsonProperty("cancel_receipt_urls")]
        public List<string> CancelReceiptUrls { get; set; }
    }
}
