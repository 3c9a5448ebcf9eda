/*
 * Carries fee figures between the staff and customer sides and converts them to and from JSON
 * text. The constructor decides which figures are filled, FromObject parses text back into an
 * instance, and ToString writes indented JSON.
 */
using System;
using Newtonsoft.Json;

namespace Common_QuickStd
{
    // 요금변경 정보
    [Serializable]
    public class MyCommon_IsFee
    {
        // 운임 단가보정에 의한 변경가능 금액, 추가금, 할인금, 탁송료, 합계금, 
        public int m_nBasicFee;
        public int m_nPlusFee;
        public int m_nMinusFee;
        public int m_nConsignFee;
        public int m_nTotFee;

        // 기사금, 기사처리비, 차량종류, 지정오더 여부
        public int m_nRiderFee;
        public int m_nRiderCharge;
        public string m_sCarKind;
        public string m_sFast;
        /// <summary>
        /// With no rider fee, the four fee parts are kept and a zero total is replaced by their
        /// sum, for example 10000 + 2000 - 1000 + 3000 = 14000, so an explicit zero total cannot be
        /// stored. A nonzero rider fee fills only m_nRiderFee and leaves the parts and the total at
        /// zero.
        /// </summary>
        public MyCommon_IsFee(int nBasicFee, int nPlusFee, int nMinusFee, int nConsignFee, int nTotFee = 0, int nRiderFee = 0, int nRiderCharge = 0, string sCarKind = null, string sFast = null)
        {

            // 직원 -> 직원 예약, 대기, 접수에서 사용
            // 고객 -> 직원 대기에서 사용, 예약에서는 사용하면 안됨.
            // 직원 -> 고객 
            if (nRiderFee == 0)
            {
                m_nBasicFee = nBasicFee;
                m_nPlusFee = nPlusFee;
                m_nMinusFee = nMinusFee;
                m_nConsignFee = nConsignFee;

                if (nTotFee == 0)
                {
                    m_nTotFee = m_nBasicFee + m_nPlusFee - m_nMinusFee + m_nConsignFee;
                }
                else
                {
                    m_nTotFee = nTotFee;
                }
            }
            else
            {
                // 대기에서만 사용
                m_nRiderFee = nRiderFee;
            }

            if(nRiderCharge != 0)
            {
                m_nRiderCharge = nRiderCharge;
            }
            if(sCarKind != null)
            {
                m_sCarKind = sCarKind;
            }

            if(sFast != null)
            {
                m_sFast = sFast;
            }
        }


        /// <summary>
        /// Returns null for null input. Otherwise it parses obj.ToString() with the shared
        /// MyJson.m_settings, so ToString output can be passed straight back in.
        /// </summary>
        public static MyCommon_IsFee FromObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            MyCommon_IsFee dataInfo =
                   JsonConvert.DeserializeObject<MyCommon_IsFee>(obj.ToString(), MyJson.m_settings);

            return dataInfo;
        }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }



    }
}
