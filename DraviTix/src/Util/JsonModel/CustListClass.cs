/*
 * Describes a paged customer-list response: a root with status and paging counters plus a
 * DataTable of customer rows. No member carries a JsonProperty attribute, so Newtonsoft.Json binds
 * keys by property name, matching case-insensitively on read; a key such as "nStatus" fills
 * NStatus.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// The paging counters are copied as sent and are not checked against DataTable.
    /// NDataCountThisPage and DataTable.Count can differ, and DataTable is null if the key is
    /// absent.
    /// </summary>
    public class CustListDataRoot
    {
        // 전송결과상태 : 처리결과가 오류인지 확인하기 위한 "Error"가 반환되는 경우 실패, "None"이 반환되는 경우는  성공
        public string SStatus { get; set; }

        // 성공여부 : "1" 이면 성공 아니면 실패
        public int NStatus { get; set; }

        // 총 컬럼 개수
        public int NColCount { get; set; }

        // 총 줄 개수
        public int NRowCount { get; set; }

        // 총 page 개수
        public int NTotalPageCount { get; set; }

        // 현재 page 번호
        public int NCurPageNumber { get; set; }

        // 페이지당 data 수
        public int NDataSizePerPage { get; set; }

        // 현 페이지의 개수
        public int NDataCountThisPage { get; set; }

        // 조회정보
        public List<CustListData> DataTable { get; set; }
    }

    /// <summary>
    /// One customer row keyed by upper-case column names. Numbers are non-nullable double, so a
    /// JSON null in any of them fails deserialization by default.
    /// </summary>
    public class CustListData
    {
        public double CCODE { get; set; }
        public double MCODE { get; set; }
        public string CCCODE { get; set; }
        public double COMPNO { get; set; }
        public string CUSTNAME { get; set; }
        /// <summary>
        /// Columns typed object keep whatever JSON value arrives, such as a string, a number or
        /// null. Readers must check the runtime type before casting.
        /// </summary>
        public object DEPTNAME { get; set; }
        public object CHARGENAME { get; set; }
        public string CUSTGBN { get; set; }
        public string GUNGUCODE { get; set; }
        public string DONGCODE { get; set; }
        public double LON { get; set; }
        public double LAT { get; set; }
        public string TELNO { get; set; }
        public string DONGNAME { get; set; }
        public string BASDONG { get; set; }
        public string LOCATION { get; set; }
        public double DISCOUNT { get; set; }
        public string CREDIT { get; set; }
        public double MILEAGE { get; set; }
        public string ISRTDATE { get; set; }
        public string REMARK { get; set; }
        public string LASTTELNO { get; set; }
        public string SMSGBN { get; set; }
        public object TELGBN { get; set; }
        public object GRADE { get; set; }
        /// <summary>
        /// CUSTID is a double here, but CustCodeData holds 고객ID as a string. Matching the two
        /// requires converting one side.
        /// </summary>
        public double CUSTID { get; set; }
        public object TELNO1 { get; set; }
        public object SFGETCOMPNAME { get; set; }
        public object WEBETC01 { get; set; }
        public string ISRTUSERNAME { get; set; }
        public object SALESRIDER { get; set; }
        public double OKQTY { get; set; }
        public object LASTUSEDATE { get; set; }
        public object PAYTYPE { get; set; }
        public string USEGBN { get; set; }
        public string GBN { get; set; }
        public string SIDONAME { get; set; }
        public string GUNGUNAME { get; set; }
        public string RINAME { get; set; }
        public object HCSMS { get; set; }
        public string CCNAME { get; set; }
        public object CREDITNAME { get; set; }
        public object PAYTYPENAME { get; set; }
        public object GRADENAME { get; set; }
        public object REMAINAMT { get; set; }
        public object TRSNO { get; set; }
        public object JUSUNGBN { get; set; }
        public string SELGBN { get; set; }
        public double POINTAMT { get; set; }
        public object INTERNETID { get; set; }
        public object FAXNO { get; set; }
    }
}
