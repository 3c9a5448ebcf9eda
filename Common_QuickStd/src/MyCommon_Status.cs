/*
 * Holds the status records exchanged as JSON: live run tracking per order, order status for hub
 * clients, hub client identity and allocation tallies. Each type converts to and from JSON through
 * Json.NET. ToString writes indented JSON with default settings. The static FromObject reads it
 * back with MyJson.m_settings. FromObject takes its text from obj.ToString(), so it accepts either
 * a JSON string or a Json.NET token such as an element of a received MyJson.m_objArr.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Common_QuickStd
{
    #region 실시간배차현황

    [Serializable]
    public class MyCommon_RunStatus
    {
        /// <summary>
        /// Returns null for null input. There is no try/catch, so text that is not valid JSON makes
        /// Json.NET throw here, whereas the MyJson helpers swallow such errors.
        /// </summary>
        public static MyCommon_RunStatus FromObject(object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.DeserializeObject<MyCommon_RunStatus>(obj.ToString(), MyJson.m_settings);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public string m_sTraceMode;
        public int    m_nSeqNo;
        public int    m_nCustCode;
        public string m_sCustName;

        // 출발지
        public string m_sStartDong;
        public int    m_nStartLon;
        public int    m_nStartLat;

        // 도착지
        public string m_sDestDong;
        public int    m_nDestLon;
        public int    m_nDestLat;

        // 기사
        public int    m_nDriverCode;
        public int    m_nDriverLonCur;
        public int    m_nDriverLatCur;

        public int    m_nCountChk;
        public bool   m_bPickupGuess;
        
        // 배차완료
        public int    m_nTimeFromAlloc;
        public string m_sTimeFromAlloc;
        public int    m_nTimeSection;
        public double m_dDrvSectionDist;
        public double m_dDrvTotalDist;
        public double m_dSpeedSection;
        
        // 픽업
        public double m_dDistToStartCur;
        public double m_dSpeedApply;
        public int    m_nTimePredictPickup;
        public string m_sTimePredictPickup;
        public double m_dPickupRemainRate;
        
        // 운행
        public double m_dDistToDestCur;
        public int    m_nTimeFromPickup;
        public string m_sTimeFromPickup;
        public int    m_nTimePredictFinish;
        public string m_sTimePredictFinish;
        public double m_dFinishRemainRate;
    }

    #endregion

    #region Hub 서버 클라이언트

    [Serializable]
    public class MyCommon_OrderStatus
    {
        /// <summary>
        /// Starts at -1 and keeps that value after FromObject when the JSON omits the field or
        /// sends null, because MyJson.m_settings ignores null values on reading.
        /// </summary>
        public int m_nInsertKey = -1;

        public static MyCommon_OrderStatus FromObject(object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.DeserializeObject<MyCommon_OrderStatus>(obj.ToString(), MyJson.m_settings);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public string m_sStatus;
        public int    m_nSeqNo;
        public int    m_nCustCode;
        public string m_sCustName;
        public string m_sStartDong;
        public string m_sDestDong;
        public int    m_nDriverCode;
        public int    m_nBasicFee;
        public int    m_nPlusFee;
        public int    m_nMinusFee;
        public int    m_nConsignFee;
        public int    m_nTotalFee;
        /// <summary>
        /// Travels as a JSON array of ints and stays null when the JSON has no such property.
        /// </summary>
        public List<int>  m_ListLocalGroup;
    }

    public class MyCommon_HubClient
    {
        /// <summary>
        /// This is the only constructor, so Json.NET also builds instances through it. No JSON
        /// property is named sClientKey, so it receives null, and m_sClientKey is then filled from
        /// the JSON property of that name.
        /// </summary>
        public MyCommon_HubClient(string sClientKey)
        {
            m_sClientKey = sClientKey;
        }

        public static MyCommon_HubClient FromObject(object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.DeserializeObject<MyCommon_HubClient>(obj.ToString(), MyJson.m_settings);
        }
        /// <summary>
        /// Unlike FromObject there is no null guard, so a null string goes straight to Json.NET,
        /// which throws.
        /// </summary>
        public static MyCommon_HubClient FromString(string sJson)
        {
            return JsonConvert.DeserializeObject<MyCommon_HubClient>(sJson, MyJson.m_settings);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public string m_sClientKey;
        public string m_sLoginID;
        public string m_sGroupName;
    }
    #endregion

    #region 배차상황

    [Serializable]
    public class MyCommon_AllocStatus
    {
        /// <summary>
        /// The initializer runs on every construction, including deserialization. A payload without
        /// sCreateTime therefore reads back with the receiving machine's local time, in 24-hour
        /// form such as 14:05:09.
        /// </summary>
        public string sCreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public static MyCommon_AllocStatus FromObject(object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.DeserializeObject<MyCommon_AllocStatus>(obj.ToString(), MyJson.m_settings);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public int nSumChangeToAlloc;
        public int nSumChangeToRun;
        public string sLastAllocDriver;
        public string sLastRunDriver;
        public string sAllocOrRunTime;
        public string sCurTime;
        public int nSum;
        public int nRcpt;
        public int nAlloc;
        public int nRun;
        public int nWait;
        public int nCancel;
    }
    #endregion
}
