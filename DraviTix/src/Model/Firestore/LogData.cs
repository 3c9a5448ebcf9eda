/*
 * Holds one log record as strings for Firestore, each property tied by MapTo to a camelCase
 * document field. It carries the customer's code, name and phone, device details, the error text
 * and URL, the exception and inner exception messages, and the request and response bodies.
 */
using Plugin.CloudFirestore.Attributes;

namespace DraviTix.Model.Firestore
{
    /// <summary>
    /// The MapTo strings, not the property names, are the stored field keys, so editing one stops
    /// existing documents from filling that property.
    /// </summary>
    public class LogData
    {
        /// <summary>顧客コード</summary>
        [MapTo("custCode")]
        public string CustCode { get; set; }

        /// <summary>顧客名</summary>
        [MapTo("custName")]
        public string CustName { get; set; }

        /// <summary>顧客TEL</summary>
        [MapTo("custTel")]
        public string CustTel { get; set; }

        /// <summary>端末情報</summary>
        [MapTo("deviceInfo")]
        public string DeviceInfo { get; set; }

        /// <summary>エラー内容</summary>
        [MapTo("errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>エラー発生箇所のURL</summary>
        [MapTo("errorUrl")]
        public string ErrorUrl { get; set; }

        /// <summary>例外メッセージ</summary>
        [MapTo("exceptionMessage")]
        public string ExceptionMessage { get; set; }

        /// <summary>例外メッセージの内部</summary>
        [MapTo("exceptionInnerMessage")]
        public string ExceptionInnerMessage { get; set; }

        /// <summary>リクエスト内容</summary>
        [MapTo("requestContent")]
        public string RequestContent { get; set; }

        /// <summary>レスポンス内容</summary>
        [MapTo("responseContent")]
        public string ResponseContent { get; set; }
    }
}
