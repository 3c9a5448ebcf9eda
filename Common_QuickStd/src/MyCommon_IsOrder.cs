/*
 * Holds one order's customer, start, destination, fee, vehicle and rider fields as public data,
 * and most string codes start with set defaults. CopyToDataRow writes the fields into a DataRow
 * under Korean column names. FromObject rebuilds an instance from JSON text and resets its
 * direct-input flag from the rider charge, and ToString produces that JSON.
 */
using System;
using System.Data;
using Newtonsoft.Json;

namespace Common_QuickStd
{
    [Serializable]
    public class MyCommon_IsOrder
    {
        // 입력정보
        public string m_sDirectInput = "N";     // 직접입력여부 기본값 N, Y,S


        /// <summary>
        /// m_dSeqNo travels in the JSON, but CopyToDataRow never writes it, so the target row keeps
        /// whatever sequence value it already had.
        /// </summary>
        public double m_dSeqNo;
        public int m_nC_Code;
        public string m_sC_Name;
        public string m_sC_Mobile;
        public string m_sC_Tel2 = "";
        public string m_sC_Dept;
        public string m_sC_Charge;
        public int m_nS_CCode;
        public string m_sS_Name;
        public string m_sS_Tel;
        public string m_sS_Tel2 = "";
        public string m_sS_Dept;
        public string m_sS_Charge;
        public string m_sS_SiDo;
        public string m_sS_GuGun;
        public string m_sS_Dong;
        public string m_sS_Ri;
        public int m_nS_LON;
        public int m_nS_LAT;
        public string m_sS_Locaton;
        public int m_nD_CCode;
        public string m_sD_Name;
        public string m_sD_Tel;
        public string m_sD_Tel2 = "";
        public string m_sD_Dept;
        public string m_sD_Charge;
        public string m_sD_SiDo;
        public string m_sD_GuGun;
        public string m_sD_Dong;
        public string m_sD_Ri;
        public int m_nD_LON;
        public int m_nD_LAT;
        public string m_sD_Locaton;

        public int m_nBasicFee;
        public int m_nPlusFee;
        public int m_nMinusFee;
        public int m_nConnFee;
        public int m_nTotFee;
        public int m_nRiderFee;
        public int m_nRiderCharge;


        /// <summary>
        /// This starts at "20", the same text as MyCommon_Var.c_sWait.
        /// </summary>
        public string m_sNewStatus = "20";
        public string m_sOrderGbn = "1";
        public string m_sJukyo = "";
        public string m_sSmsTelNo = "";
        public string m_sSmsDeny = "Y";
        public string m_sOrdMemo = "";
        public string m_sConnGbn = "N";
        public string m_sJustGbn = "N";
        public string m_sNoCharge = "N";
        public string m_sShareGbn = "N";


        public string m_sFeeGbn = "1";          // 추가
        public double m_dStDtDist;

        public string m_sItemType = "";         // 추가


        public string m_sAutoDelay = "Y";       // 추가
        public string m_sCarKind = "1";         // 추가
        public string m_sCarType = "10";        // 추가
        public string m_sCarWeight = "";        // 추가
        public string m_sFast = "1";            // 추가
        public string m_sDeliverGbn = "1";      // 추가
        public string m_sTaxGbn = "N";          // 추가

        public string m_sCarTons = "1t";        // 추가
        public string m_sThisDayDeliver = "N";  // 추가
        public double m_dDeliverDist;           // 추가
        public string m_sDistFeeGbn = "3";

        public double m_dFinishRate;
        public string m_sTaxType = "1";           // 추가
        public string m_s2ShareGbn = "N";       // 추가
        public string m_sMilageType = "1";    // 추가
        public string m_sTruckType = "1";       // 추가
        public string m_sReserveGbn = "1";    // 추가
        public string m_sRsvFreeTime = "";
        public int m_nRiderCode;
        public int m_nRiderMCode;
        public string m_sRiderCcCode;
        public string m_sRiderName;
        public string m_sRiderTel;
        public string m_sRiderBusiness;
        public string m_sRiderCarNum;
        public int m_nReserveFreeDtTime;

        /// <summary>
        /// Dong codes default to "0" rather than empty text, so a row written before they are set
        /// still receives "0".
        /// </summary>
        public string m_sS_DongCode = "0";
        public string m_sD_DongCode = "0";


        // Data, SignalR 전용, Data를 보낼 때
        public void CopyToDataRow(ref DataRow dr, bool bCopyRider = false)
        {
            // Each assignment uses the DataRow indexer by column name, so the row's table must
            // define every column named here or the indexer throws ArgumentException. Columns are
            // written one after another, so a throw partway through leaves the earlier columns
            // already changed.
            dr["고객코드"] = m_nC_Code;
            dr["고객명"] = m_sC_Name;
            dr["전화번호"] = m_sC_Mobile;
            dr["고객부서명"] = m_sC_Dept;
            dr["고객담당자"] = m_sC_Charge;

            dr["출발지고객코드"] = m_nS_CCode;
            dr["출발지고객"] = m_sS_Name;
            dr["출발지전화번호"] = m_sS_Tel;
            dr["출발지부서명"] = m_sS_Dept;
            dr["출발지담당직위"] = m_sS_Charge;
            dr["출발지시도"] = m_sS_SiDo;
            dr["출발지군구"] = m_sS_GuGun;
            dr["출발지동명"] = m_sS_Dong;
            dr["출발지리"] = m_sS_Ri;
            dr["출발지LON"] = m_nS_LON;
            dr["출발지LAT"] = m_nS_LAT;
            dr["출발지위치"] = m_sS_Locaton;

            dr["도착지고객코드"] = m_nD_CCode;
            dr["도착지고객"] = m_sD_Name;
            dr["도착지전화번호"] = m_sD_Tel;
            dr["도착지부서"] = m_sD_Dept;
            dr["도착지담당자"] = m_sD_Charge;
            dr["도착지시도"] = m_sD_SiDo;
            dr["도착지군구"] = m_sD_GuGun;
            dr["도착지동명"] = m_sD_Dong;
            dr["도착지리"] = m_sD_Ri;
            dr["도착지LON"] = m_nD_LON;
            dr["도착지LAT"] = m_nD_LAT;
            dr["도착지위치"] = m_sD_Locaton;

            // Fee columns take the stored figures unchanged; unlike the MyCommon_IsFee
            // constructor, this method does not recompute the total from the parts.
            dr["기본요금"] = m_nBasicFee;
            dr["추가요금"] = m_nPlusFee;
            dr["할인금액"] = m_nMinusFee;
            dr["탁송료"] = m_nConnFee;
            dr["전체금액"] = m_nTotFee;
            dr["기사금액"] = m_nRiderFee;
            dr["기사처리비"] = m_nRiderCharge;

            dr["전화번호2"] = m_sC_Tel2;
            dr["출발지전화번호2"] = m_sS_Tel2;
            dr["도착지전화번호2"] = m_sD_Tel2;

            // A null or empty status is skipped, which leaves the row's existing status untouched.
            if(string.IsNullOrEmpty(m_sNewStatus) == false)
            {
                dr["상태"] = m_sNewStatus;
            }
            
            dr["오더구분"] = m_sOrderGbn;
            dr["메모"] = m_sJukyo;
            dr["SMS번호"] = m_sSmsTelNo;
            dr["문자사절"] = m_sSmsDeny;
            dr["오더메모"] = m_sOrdMemo;
            dr["탁송구분"] = m_sConnGbn;
            dr["지정여부"] = m_sJustGbn;
            dr["수수료무"] = m_sNoCharge;
            dr["공유여부"] = m_sShareGbn;

            dr["출도착거리"] = m_dStDtDist;
            dr["요금구분"] = m_sFeeGbn;
            dr["물품종류"] = m_sItemType;
            dr["자동대기"] = m_sAutoDelay;
            dr["차량종류"] = m_sCarKind;
            dr["화물차량종류"] = m_sCarType;
            dr["차중량"] = m_sCarWeight;
            dr["긴급구분"] = m_sFast;
            dr["배송구분"] = m_sDeliverGbn;
            dr["계산서발행구분"] = m_sTaxGbn;

            dr["차량톤수"] = m_sCarTons;
            dr["당일택배"] = m_sThisDayDeliver;

            dr["구간요금사용구분"] = m_sDistFeeGbn;
            dr["배차거리"] = m_dDeliverDist;
            dr["오더처리율"] = m_dFinishRate;

            dr["세금계산서구분"] = m_sTaxType;
            dr["2차공유"] = m_s2ShareGbn;

            dr["마일리지사용구분"] = m_sMilageType;
            dr["트럭구분"] = m_sTruckType;
            dr["예약구분"] = m_sReserveGbn;
            dr["픽업일시"] = m_sRsvFreeTime;
            dr["예약해제시간"] = m_nReserveFreeDtTime;

            dr["출발지동코드"] = m_sS_DongCode;
            dr["도착지동코드"] = m_sD_DongCode;

            // Rider columns are written only when bCopyRider is true, so by default the row keeps
            // its current rider data. The name is wrapped in brackets, so AB becomes [AB], and a
            // null name gives [].
            if (bCopyRider == true)
            {
                dr["기사코드"] = m_nRiderCode;
                dr["기사회원사코드"] = m_nRiderMCode;
                dr["기사콜센타코드"] = m_sRiderCcCode;
                dr["주선사기사ID"] = "[" + m_sRiderName + "]";
                dr["기사전화"] = m_sRiderTel;
                dr["기사사업자번호"] = m_sRiderBusiness;
                dr["차량번호"] = m_sRiderCarNum;
            }

            // This follows the same rule as the status: an empty flag leaves the row's column as
            // it was.
            if(string.IsNullOrEmpty(m_sDirectInput) == false)
            {
                dr["직접입력구분"] = m_sDirectInput;
            }           
        }

        public static MyCommon_IsOrder FromObject(object obj)
        {
            if(obj == null)
            {
                return null;
            }

            MyCommon_IsOrder dataInfo =
                   JsonConvert.DeserializeObject<MyCommon_IsOrder>(obj.ToString(), MyJson.m_settings);

            // Whatever direct-input value the JSON carried is replaced. A rider charge above zero,
            // such as 500, sets "Y", while zero or a negative charge sets "N", so "S" never comes
            // out of this method.
            if(dataInfo.m_nRiderCharge > 0)
            {
                dataInfo.m_sDirectInput = "Y";
            }
            else
            {
                dataInfo.m_sDirectInput = "N";
            }

            return dataInfo;
        }


        /// <summary>
        /// Produces indented JSON of every public field, which FromObject accepts because it parses
        /// obj.ToString().
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
