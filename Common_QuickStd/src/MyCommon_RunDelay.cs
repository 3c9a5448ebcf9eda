using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common_QuickStd
{
    // 주문운행대기 Delay 정보
    [Serializable]
    public class MyCommon_RunDelay
    {
        public int m_nInsertKey;
        public int m_nCreateTime; // 대기한 시간 (현재시간 - 대기한 시간)
        public int m_nNowTime;
        public int m_nTimeFrom;   // 운행개시희망시간
        public int m_nDelayCount; // 요금이 변경된 횟수

        public int m_nBasicFee;
        public int m_nPlusFee;
        public int m_nMinuFee;
        public int m_nConsignFee;
        public int m_nTotalFee;
        public int m_nTmpFeeGab;

        public int m_nWarnNoRunMin;     // 접수 후 미배차 경과시간

        public string m_sTimeFrom = string.Empty; // 현재 시간으로부터 제작희망시간까지 남은 시간
        public string m_sCustName = string.Empty; // 고객명
        public string m_sStartDong = string.Empty;
        public string m_sDestDong = string.Empty;
        public string m_sCarGbn = string.Empty;

        /// <summary>
        /// Null unless the sender includes it. Check for null before use.
        /// </summary>
        public List<int> m_ListSame; // 운행지연 상태와 같은 번호를 가진 고객들

        /// <summary>
        /// Defaults to true, so JSON without this field still raises the alarm.
        /// </summary>
        public bool m_bAlarm = true;
        public static MyCommon_RunDelay FromObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            MyCommon_RunDelay dataInfo =
                   JsonConvert.DeserializeObject<MyCommon_RunDelay>(obj.ToString(), MyJson.m_settings);

            return dataInfo;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
