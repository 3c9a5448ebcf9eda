/*
 * Defines the envelope that client and server exchange as JSON, plus static helpers that convert
 * between JSON text and objects, integer lists or DataTables. A message is built with the
 * constructor, sent as ToString's indented JSON and read back with ToMyJson. Payloads in m_objArr
 * arrive as Json.NET tokens and are turned into typed classes by the FromObject methods, which
 * read with the shared m_settings. Every conversion method here catches exceptions and returns
 * null or string.Empty instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace Common_QuickStd
{
    /// <summary>
    ///                 < 서버 > 
    /// Flag             CLON                    (서버 상태 확인)
    /// Flag2            SUCCESS, FAIL           (성공 여부)
    /// Data                                     (FAIL일 경우 이유)
    /// DataArr                                  (DataTable 대신 1차원 배열로 전송 시 사용)
    /// DtArr            DataTable()             (DB에서 받아온 표)
    /// DtNameArr        string[]                (DataTable의 이름)
    /// ObjArr           MYCOMMON                (임의의 객체 전송)
    /// 
    ///                < 클라이언트 >
    /// Flag             CTON                    (서버 상태 확인 응답)
    /// Flag2            SELECT, INSERT, UPDATE  (요청 기능)
    /// DtName                                   (테이블 이름)
    /// DtArr            DataTable()             (DB에 넣을 표)
    /// </summary>
    public class MyJson
    {
        /// <summary>
        /// Shared by every deserializing call in this library. Ignoring nulls means a JSON null
        /// leaves a field's initializer value in place. Ignoring missing members means unknown JSON
        /// properties are skipped instead of throwing. It is a public mutable static, so any change
        /// here alters all of those readers at once.
        /// </summary>
        public static JsonSerializerSettings m_settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        public string[] m_sDataArr;
        /// <summary>
        /// Json.NET writes each DataTable as an array of row objects without its TableName, so
        /// table names have to travel separately in m_sDtNameArr.
        /// </summary>
        public DataTable[] m_dtArr;
        public string[] m_sDtNameArr;
        public object[] m_objArr;

        public string m_sFlag = string.Empty;
        public string m_sFlag2 = string.Empty;
        public string m_sData = string.Empty;

        /// <summary>
        /// Null or empty sFlag2 and sData leave those fields at string.Empty, and null arrays leave
        /// theirs null, but sFlag is stored as given. Json.NET rebuilds MyJson through this
        /// constructor with null arguments, because no JSON property matches a parameter name, and
        /// then assigns the m_ fields. A message lacking m_sFlag therefore reads back with it null,
        /// while a missing m_sFlag2 reads back as string.Empty.
        /// </summary>
        public MyJson(string sFlag, string sFlag2 = null, string sData = null, string[] sDataArr = null, DataTable[] dtArr = null, string[] sDtNameArr = null, object[] objArr = null)
        {
            m_sFlag = sFlag;

            if (!String.IsNullOrEmpty(sFlag2))
            {
                m_sFlag2 = sFlag2;
            }
            if (!String.IsNullOrEmpty(sData))
            {
                m_sData = sData;
            }
            if (sDataArr != null)
            {
                m_sDataArr = sDataArr;
            }
            if (dtArr != null)
            {
                m_dtArr = dtArr;
            }
            if (sDtNameArr != null)
            {
                m_sDtNameArr = sDtNameArr;
            }
            if (objArr != null)
            {
                m_objArr = objArr;
            }
        }

        public override string ToString()
        {
            try
            {
                return JsonConvert.SerializeObject(this, Formatting.Indented);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static MyJson ToMyJson(string sJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<MyJson>(sJson, MyJson.m_settings);
            }
            catch
            {
                return null;
            }
        }

        public static string ObjectToString(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, Formatting.Indented);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// For JSON objects and arrays Json.NET returns a JObject or JArray rather than a typed
        /// class. That is the form the FromObject methods accept, since they re-read
        /// obj.ToString().
        /// </summary>
        public static object StringToObject(string sJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<object>(sJson, MyJson.m_settings);
            }
            catch
            {
                return null;
            }
        }

        public static string DataTableToString(DataTable dt)
        {
            try
            {
                return JsonConvert.SerializeObject(dt, Formatting.Indented);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static object StringToDataTable(string sJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<DataTable>(sJson, MyJson.m_settings);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// obj's ToString must be a JSON array such as "[1,2,3]". Anything else, including a bare
        /// number, makes Json.NET throw, and the catch returns null.
        /// </summary>
        public static List<int> ObjectToIntList(object obj)
        {
            try
            {
                if (obj == null)
                    return null;
                return JsonConvert.DeserializeObject<List<int>>(obj.ToString(), MyJson.m_settings);
            }
            catch
            {
                return null;
            }
        }

        public static DataTable ObjectToDataTable(object obj)
        {
            try
            {
                if (obj == null)
                    return null;
                return JsonConvert.DeserializeObject<DataTable>(obj.ToString(), MyJson.m_settings);
            }
            catch
            {
                return null;
            }
        }
    }
}
