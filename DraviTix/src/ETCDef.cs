using System;
using Plugin.CloudFirestore;

namespace DraviTix
{
    /// <summary>
    /// Firestore collections the pages read directly.
    /// </summary>
    public static class ETCDef
    {
        /// <summary>
        /// Notices of the emergency support centre (fields title, content, regdate).
        /// </summary>
        public static CollectionReference coll_notice => CrossCloudFirestore.Current.Instance.Collection("notice");
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// The date as yyyy-MM-dd.
        /// </summary>
        public static string ToStringYMD(this DateTime date) => date.ToString("yyyy-MM-dd");
    }
}
