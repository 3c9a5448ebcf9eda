/*
 * Describes one driver candidate in a multi-call; candidates travel together as a JSON array. The
 * class derives from MyCommon_Var to use c_dInfiniteDist as the default distance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Common_QuickStd
{
    [Serializable]
    public class MyCommon_MultiRun : MyCommon_Var
    {
        public int m_nSeqNo { set; get; }
        public double m_dToStart { set; get; } = c_dInfiniteDist; // 다중콜 시작지 반경
        public string m_sDriverName { set; get; } = string.Empty;
        public string m_sDriverTel { set; get; } = string.Empty;
        public string m_sDriverCode = string.Empty; // 커뮤니케이터로 하여금 TableAdpater로 기사정보 가져오기 위해서

        /// <summary>
        /// Expects a JSON array and returns a list, while ToString writes a single entry as an
        /// object.
        /// </summary>
        public static List<MyCommon_MultiRun> FromObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            List<MyCommon_MultiRun> dataInfo =
                   JsonConvert.DeserializeObject<List<MyCommon_MultiRun>>(obj.ToString(), MyJson.m_settings);

            return dataInfo;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
