/*
 * Holds the shared constants and callback signatures that the other classes in this namespace
 * build on. These are order status codes, registry value names, SignalR role and method names,
 * named-pipe channel names with the tags each channel carries, a field separator and delegate
 * types. MyCommon_Var declares them all as const or static members. MyCommon_Method and
 * MyCommon_MultiRun derive from it, so they can use the names without qualifying them. Const
 * strings are copied into each calling assembly when it compiles, so changing a value here reaches
 * other code only after that code is rebuilt.
 */
using System;
using System.Data;

namespace Common_QuickStd
{
    public class MyCommon_Var
    {        
        // 기본비용변수
        public const int c_nInfiniteDist = 999999;
        public const double c_dInfiniteDist = 999999.0;
        public const int c_nInfinitTime = 359999;

        public const int c_nWaitOneVeryShort = 10000;
        public const int c_nWaitOneShort = 20000;
        public const int c_nWaitOneLong = 40000;


        public const string PROCESS_AUTO_RESTART = "PROCESS_AUTO_RESTART";

        public const string COMM_RESULT_OK = "COMM_RESULT_OK";
        public const string COMM_RESULT_FAIL = "COMM_RESULT_FAIL";


        // 오더상태
        public const string c_sRcpt = "10"; //접수
        /// <summary>
        /// Status codes are two-character strings, not numbers, and their numeric order does not
        /// follow the workflow: waiting is "20", while dispatched and running are "11" and "12",
        /// and reserved is "90". MyCommon_IsOrder starts m_sNewStatus at the same text as c_sWait.
        /// </summary>
        public const string c_sAlloc = "11"; //배차
        public const string c_sRun = "12"; //운행
        public const string c_sWait = "20"; //대기
        public const string c_sReserve = "90"; //예약
        public const string c_sFinish = "30"; //완료 
        public const string c_sCancel = "40"; //취소  
        // 레지스트리
        public const string c_sReg_CtrlMapLocationX = "CtrlMapLocationX";
        /// <summary>
        /// The string, not the identifier, is the stored name that is read and written. Changing a
        /// value means entries already saved under the old text are no longer found.
        /// </summary>
        public const string c_sReg_CtrlMapLocationY = "CtrlMapLocationY";
        public const string c_sReg_CtrlMapWindowState = "CtrlMapWindowState";
        public const string c_sReg_CtrlMapShown = "CtrlMapShown";
        public const string c_sReg_OrderList_OBtnState = "OrderList_OBtnState";
        public const string c_sReg_CtrlMap_SizeBtnSel = "CtrlMap_SizeBtnSel";
        public const string c_sReg_CtrlMap_SearchTime = "CtrlMap_SearchTime";

        // 커뮤니케이터
        public const string REG_SYNETEC_ID = "REG_SYNETEC_ID";
        public const string REG_SYNETEC_PW = "REG_SYNETEC_PW";
        public const string REG_APPSTART_DIR = "REG_APPSTART_DIR";
        public const string REG_SIGNALR_URL = "REG_SIGNALR_URL";
        /// <summary>
        /// This value differs from its identifier, so whatever is stored or looked up under it uses
        /// the value text.
        /// </summary>
        public const string REG_ITEL070LIST = "REG_SAMSUNG070";
        public const string REG_LG070OCX = "REG_LG070OCX";
        public const string REG_SYNETEC_RCPTSTATE = "REG_SYNETEC_RCPTSTATE";
        public const string REG_TODAY = "REG_TODAY";
        public const string REG_APPSTART_DELAYSEC = "REG_APPSTART_DELAYSEC";


        public const string SIGNALR_CCMASTER = "SIGNALR_CCMASTER";
        public const string SIGNALR_CCCLIENT = "SIGNALR_CCCLIENT";
        public const string SIGNALR_MANAGER = "SIGNALR_MANAGER";
        public const string SIGNALR_CUSTOMER = "SIGNALR_CUSTOMER";
        
        public const string SR_Method_SetLoginID = "SR_Method_SetLoginID"; // 알람서버
        public const string SR_Method_PostToStaffAll = "SR_Method_PostToStaffAll";
        public const string SR_Method_StaffAll_TestToClient = "SR_Method_StaffAll_TestToClient";
        public const string SR_Method_PostToStaffExceptMe = "SR_Method_PostToStaffExceptMe";
        public const string SR_Method_PostToStaffExceptOne = "SR_Method_PostToStaffExceptOne";
        public const string SR_Method_PostToCustomerAll = "SR_Method_PostToCustomerAll";
        public const string SR_Method_PostToOneByLoginID = "SR_Method_PostToOneByLoginID";
        public const string SR_Method_PostToCcMaster = "SR_Method_PostToCcMaster";

        /// <summary>
        /// This is the only answer name in this block, and its middle part matches
        /// SR_Method_PostToOneByLoginID.
        /// </summary>
        public const string SR_Ans_ToOneByLoginID = "SR_Ans_ToOneByLoginID";

        public const string SR_Method_GetConnection = "SR_Method_GetConnection";
        public const string SR_Method_Connected = "SR_Method_Connected";
        public const string SR_Method_ConnStatus_CcMaster = "SR_Method_ConnStatus_CcMaster";
        public const string SR_Method_MultiLogin = "SR_Method_MultiLogin";
        public const string SR_Method_LoginOK = "SR_Method_LoginOK";
        public const string SR_CheckCcMasterConn = "SR_CheckCcMasterConn";

        /// <summary>
        /// A receiver's copy of the hub client list stays in step only if it handles all three: the
        /// initial list, an added entry and a removed entry.
        /// </summary>
        public const string SR_Method_Init_HubClients = "SR_Method_Init_HubClients";
        public const string SR_Method_Appended_HubClient = "SR_Method_Appended_HubClient";
        public const string SR_Method_Removed_HubClient = "SR_Method_Removed_HubClient";

        public const string SR_Method_PostToManagerAll = "SR_Method_PostToManagerAll";
        /// <summary>
        /// This identifier does not match its value, so code that compares incoming names as text
        /// sees SR_Alim_NewInternetOrder.
        /// </summary>
        public const string vntlrk = "SR_Alim_NewInternetOrder";


        /// <summary>
        /// 
        ///   핵심 SignalR
        /// 
        /// </summary>

        // 직원 -> 직원
        // 직원 -> 직원 요청
        public const string SR_Req_Order_ToDelay_Staff = "SR_Req_Order_ToDelay_Staff";
        public const string SR_Req_Order_ToReceipt_Staff = "SR_Req_Order_ToReceipt_Staff";
        public const string SR_Req_Order_ToCancel_Staff = "SR_Req_Order_ToCancel_Staff";
        /// <summary>
        /// Unlike its neighbours, this share notice has no Req or Ans prefix and no answer name.
        /// The other seven requests in this group each pair with an SR_Ans name below that has the
        /// same middle part, such as SR_Req_Order_ToDelay_Staff with SR_Ans_Order_ToDelay_Staff.
        /// </summary>
        public const string SR_Order_UpToShare_Staff = "SR_Order_UpToShare_Staff";
        public const string SR_Req_Order_SaveChanged_Staff = "SR_Req_Order_SaveChanged_Staff";
        public const string SR_Req_Order_NewForcdAlloc_Staff = "SR_Req_Order_NewForcdAlloc_Staff";
        public const string SR_Req_Order_ToMaSaJang_Staff = "SR_Req_Order_ToMaSaJang_Staff";
        public const string SR_Req_Order_ToKorea_Staff = "SR_Req_Order_ToKorea_Staff";
        // 직원 -> 직원 응답
        public const string SR_Ans_Order_ToDelay_Staff = "SR_Ans_Order_ToDelay_Staff";
        public const string SR_Ans_Order_ToReceipt_Staff = "SR_Ans_Order_ToReceipt_Staff";
        public const string SR_Ans_Order_ToCancel_Staff = "SR_Ans_Order_ToCancel_Staff";
        public const string SR_Ans_Order_SaveChanged_Staff = "SR_Ans_Order_SaveChanged_Staff";
        public const string SR_Ans_Order_NewForcdAlloc_Staff = "SR_Ans_Order_NewForcdAlloc_Staff";
        public const string SR_Ans_Order_ToMaSaJang_Staff = "SR_Ans_Order_ToMaSaJang_Staff";
        public const string SR_Ans_Order_ToKorea_Staff = "SR_Ans_Order_ToKorea_Staff";

        // 직원 -> 직원, 고객
        public const string SR_Alarm_Off_StaffExceptMe = "SR_Alarm_Off_StaffExceptMe";
        // 직원 -> 직원 쉐도우도 오픈하여 경고를 해줘야 하기에 전체적으로 보내줘야 함.
        public const string SR_Alarm_ShowWarnMsg_StaffAll = "SR_Alarm_ShowWarnMsg_StaffAll";
        /// <summary>
        /// This is the manager-wide counterpart of the staff-wide warning above.
        /// </summary>
        public const string SR_Alarm_ShowWarnMsg_ManagerAll = "SR_Alarm_ShowWarnMsg_ManagerAll";

        // 직원 -> 직원 쉐도우도 같이 처리해 줘야 하기에 전체로 경고 메시지 정리 명령 보내야 함.
        public const string SR_Alarm_CloseWarnMsg_StaffExceptMe = "SR_Alarm_CloseWarnMsg_StaffExceptMe";

        // 직원 -> 고객 & 쉐도우들 최종 경고 메시지 주요 체크 사항임.
        public const string SR_RunDelay_Warning_StaffAll = "SR_RunDelay_Warning_StaffAll";
        // 직원 -> 직원 에디터용 쉐도우도 준비시키는 명령임.
        public const string SR_RunDelay_Changing_StaffExceptMe = "SR_RunDelay_Changing_StaffExceptMe";
        // 직원 -> 직원 & 고객 : signalR수신하면 그룹으로 보낸다. 이정보를 수신한 직원은 고객에게 바로 보내줌. 
        // 이때 돈이 다른 것을 확인하여 예약건수 증가할 수 있음.
        public const string SR_RunDelay_Changed_ToStaffExcept = "SR_RunDelay_Changed_ToStaffExcept"; 
        // 고객 -> 직원
        public const string SR_RunDelay_Changed_FromStaff = "SR_RunDelay_Changed_FromStaff";
        // 직원 -> 직원 에디터용 쉐도우의 프로세스 마무리하는 명령
        public const string SR_RunDelay_NotChanged_StaffExceptMe = "SR_RunDelay_NotChanged_StaffExceptMe";

        // 직원 -> 고객 & 쉐도우들 최종 경고 메시지 주요 체크 사항임.
        public const string SR_MultiRun_Warning_StaffAll = "SR_MultiRun_Warning_StaffAll";
        /// <summary>
        /// These multi-call follow-ups, a cancel and a selection change, use the _StaffExceptMe
        /// suffix like the other sends that skip the sender.
        /// </summary>
        public const string SR_MultiRun_Canceld_StaffExceptMe = "SR_MultiRun_Canceld_StaffExceptMe";
        public const string SR_MultiRun_SelChange_StaffExceptMe = "SR_MultiRun_SelChange_StaffExceptMe";

        // 직원 -> 직원 & 고객 전화 시작을 알림.
        public const string SR_GlobalTel_Ring_StaffExceptMe = "SR_GlobalTel_Ring_StaffExceptMe";
        // 직원 -> 직원 & 고객 전화 시작을 알림.
        public const string SR_GlobalTel_Ring_StaffAll = "SR_GlobalTel_Ring_StaffAll";


        // 고객 -> 직원
        // 고객 -> 직원 요청
        public const string SR_Req_Order_ToCancel_Cust = "SR_Req_Order_ToCancel_Cust";
        /// <summary>
        /// Each of the seven customer requests here pairs with an SR_Ans name in the next group
        /// that has the same middle part, for example SR_Req_Order_ChangeFee_Cust with
        /// SR_Ans_Order_ChangeFee_Cust.
        /// </summary>
        public const string SR_Req_Order_ChangeFee_Cust = "SR_Req_Order_ChangeFee_Cust";
        public const string SR_Req_Order_ToUpdate_Cust = "SR_Req_Order_ToUpdate_Cust";
        public const string SR_Req_Order_GroupInfo_Cust = "SR_Req_Order_GroupInfo_Cust";
        public const string SR_Req_RunStatus_Info_Cust = "SR_Req_RunStatus_Info_Cust";
        public const string SR_Req_AllocStatus_Info_Cust = "SR_Req_AllocStatus_Info_Cust";
        public const string SR_Req_RunDelay_Interval_Cust = "SR_Req_RunDelay_Interval_Cust";
        // 고객 -> 직원 응답
        public const string SR_Ans_Order_ToCancel_Cust = "SR_Ans_Order_ToCancel_Cust";
        public const string SR_Ans_Order_ChangeFee_Cust = "SR_Ans_Order_ChangeFee_Cust";
        public const string SR_Ans_Order_ToUpdate_Cust = "SR_Ans_Order_ToUpdate_Cust";
        public const string SR_Ans_Order_GroupInfo_Cust = "SR_Ans_Order_GroupInfo_Cust";
        public const string SR_Ans_RunStatus_Info_Cust = "SR_Ans_RunStatus_Info_Cust";
        public const string SR_Ans_AllocStatus_Info_Cust = "SR_Ans_AllocStatus_Info_Cust";
        public const string SR_Ans_RunDelay_Interval_Cust = "SR_Ans_RunDelay_Interval_Cust";

        // 직원 -> 고객
        public const string SR_Alarm_Warning_CustOne = "SR_Alarm_Warning_CustOne";

        // 직원 -> 고객 대기 오더 화면 초기 요금 변경 요청
        public const string SR_RunDelay_Warning_CustOne = "SR_RunDelay_Warning_CustOne";

        // 직원 -> 고객
        public const string SR_RunStatus_MultiShare_CustOne = "SR_RunStatus_MultiShare_CustOne";
        public const string SR_RunStatus_RunSure_CustOne = "SR_RunStatus_RunSure_CustOne";
        public const string SR_RunStatus_Pickup_CustOne = "SR_RunStatus_Pickup_CustOne";
        public const string SR_RunStatus_Changed_CustOne = "SR_RunStatus_Changed_CustOne";

        // 고객 -> 직원
        public const string SR_RunDelay_SetInterval_FromCust = "SR_RunDelay_SetInterval_FromCust";

        /// <summary>
        /// Returns the fixed text "GetTestString"; it takes no input and reads no state, so the
        /// result never varies.
        /// </summary>
        public static string GetTestString()
        {
            string sTest = "GetTestString";


            return sTest;
        }


        #region 프로세스간 파이프 통신
        // 파이프 식별자 : qs
        public const string PIPE_NAME_KOREA_CLIENT = "PIPE_NAME_KOREA_CLIENT";
        /// <summary>
        /// Each region below starts with a PIPE_ channel name, followed by the tags sent on that
        /// channel.
        /// </summary>
        public const string PIPE_NAME_WOORI_CLIENT = "PIPE_NAME_WOORI_CLIENT";


        #region 테스트
        /// <summary>
        /// The test channel pairs a request tag with an answer tag. The answer's value is
        /// TEST_ANS_TEST, which is shorter than its identifier, so match on the value.
        /// </summary>
        public const string PIPE_TEST = "PIPE_TEST";
        // 요청
        public const string TEST_REQUEST_TEST = "TEST_REQUEST_TEST";
        // 응답
        public const string TEST_ANSWER_TEST = "TEST_ANS_TEST";

        #endregion

        #region 기초
        /// <summary>
        /// The basic channel has six tags (connect to the CcMaster, drop SignalR, connect, close or
        /// minimize the app, and warn), and none of them has a paired answer tag.
        /// </summary>
        public const string PIPE_BASIC = "PIPE_BASIC";
        public const string BASIC_CONN_CcMASTER = "BASIC_CONN_CcMASTER";
        public const string BASIC_DISCONN_SIGNALR = "BASIC_DISCONN_SIGNALR";
        public const string BASIC_CONN_APP = "BASIC_CONN_APP";
        public const string BASIC_CLOSE_APP = "BASIC_CLOSE_APP";
        public const string BASIC_MINIMIZE_APP = "BASIC_MINIMIZE_APP";
        public const string BASIC_WARNING = "BASIC_WARNING";
        #endregion

        #endregion

        #region 070
        /// <summary>
        /// The values of the 070 channel and its tags begin with SS070 rather than ITEL070, so the
        /// text sent on the pipe is the SS070 form.
        /// </summary>
        public const string PIPE_ITEL070 = "PIPE_SS070";
        public const string ITEL070_RING = "SS070_RING";
        // 송신 : 발신이 완료됐을 때 보낸다
        public const string ITEL070_SENDCALL = "SS070_SEND";
        // 수신 : 수신했을 때 보낸다.
        public const string ITEL070_GETCALL = "SS070_GETCALL";
        #endregion

        #region 알람
        /// <summary>
        /// The alarm channel has four tags that act on staff or customer warnings and one that
        /// announces a new order to managers.
        /// </summary>
        public const string PIPE_ALARM = "PIPE_ALARM";
        // S->S
        public const string ALARM_STAFF_EXCEPT_OFF = "ALARM_STAFF_EXCEPT_OFF";
        // S->S 
        public const string ALARM_STAFF_TOALL_WARNMSG = "ALARM_STAFF_TOALL_WARNMSG";
        // S->C
        public const string ALARM_CUST_TOONE_WARNMSG = "ALARM_CUST_TOONE_WARNMSG";
        // S->S
        public const string ALARM_STAFF_EXCEPT_CLOSEWARNMSG = "ALARM_STAFF_EXCEPT_CLOSEWARNMSG";
        // S->M
        public const string ALARM_MANAGER_TOALL_NEWORDER = "ALARM_MANAGER_TOALL_NEWORDER";

        #endregion

        #region 요금변경

        /// <summary>
        /// The fee-change channel has three customer interval tags (set, request and answer) and
        /// four staff tags: a warning to all, plus changing, changed and not-changed sent to the
        /// others.
        /// </summary>
        public const string PIPE_RUNDELAY = "PIPE_RUNDELAY";
        // S->C
        public const string RUNDELAY_CUST_TOONE_WARNING = "RUNDELAY_CUST_TOONE_WARNING";
        /// <summary>
        /// The request tag below is answered by RUNDELAY_ANS_INTERVAL_CUST.
        /// </summary>
        public const string RUNDELAY_SET_INTERVAL_CUST = "RUNDELAY_SET_INTERVAL_CUST";
        public const string RUNDELAY_REQ_INTERVAL_CUST = "RUNDELAY_REQ_INTERVAL_CUST";
        // S->C
        public const string RUNDELAY_ANS_INTERVAL_CUST = "RUNDELAY_ANS_INTERVAL_CUST";
        //S->S
        public const string RUNDELAY_STAFF_TOALL_WARNING = "RUNDELAY_STAFF_TOALL_WARNING";
        //S->S
        public const string RUNDELAY_STAFF_EXCEPT_CHANGING = "RUNDELAY_STAFF_EXCEPT_CHANGING";
        // S->S
        public const string RUNDELAY_STAFF_EXCEPT_CHANGED = "RUNDELAY_STAFF_EXCEPT_CHANGED";
        // S->S
        public const string RUNDELAY_STAFF_EXCEPT_NOTCHANGED = "RUNDELAY_STAFF_EXCEPT_NOTCHANGED";
        #endregion

        #region 다중콜
        /// <summary>
        /// Besides the staff notices, the multi-call channel carries a redial tag, a dial-result
        /// tag and a customer request/answer pair for allocation info.
        /// </summary>
        public const string PIPE_MULTIRUN = "PIPE_MULTIRUN";
        //S->S, 
        public const string MULTIRUN_STAFF_TOALL_WARNING = "MULTIRUN_STAFF_TOALL_WARNING";
        // 팝업만 띄운 경우 다시 날리려면
        public const string MULTIRUN_DIAL_TODRIVER = "MULTIRUN_DIAL_TODRIVER";
        // 다중콜 처리 결과
        public const string MULTIRUN_DIALRESULT = "MULTIRUN_DIALRESULT";
        // S->S, 에디터는 쉐도우로 선택처리
        public const string MULTIRUN_STAFF_EXCEPT_SELCHANGE = "MULTIRUN_STAFF_EXCEPT_SELCHANGE";
        //S->S,
        public const string MULTIRUN_STAFF_EXCEPT_CANCELD = "MULTIRUN_STAFF_EXCEPT_CANCELD";
        // C->S, MULTIRUN_STAFF_EXCEPT_CANCELD 처리하는데 고객이 받았다.
        public const string MULTIRUN_REQ_ALLOCINFO_CUST = "MULTIRUN_REQ_ALLOCINFO_CUST";
        // S->C
        public const string MULTIRUN_ANS_ALLOCINFO_CUST = "MULTIRUN_ANS_ALLOCINFO_CUST";
        #endregion

        #region 운행상태
        /// <summary>
        /// The run-status channel has four notices to a customer and one request/answer pair for
        /// run-status info.
        /// </summary>
        public const string PIPE_RUNSTATUS = "PIPE_RUNSTATUS";
        // S->C, 
        public const string RUNSTATUS_MULTISHARE_CUST = "RUNSTATUS_MULTISHARE_CUST";
        // S->C,
        public const string RUNSTATUS_RUNSURE_CUST = "RUNSTATUS_RUNSURE_CUST";
        // S->C,
        public const string RUNSTATUS_PICKUP_CUST = "RUNSTATUS_PICKUP_CUST";
        // S->C,
        public const string RUNSTATUS_CHANGED_CUST = "RUNSTATUS_CHANGED_CUST";
        // C->S,
        public const string RUNSTATUS_REQ_INFO_CUST = "RUNSTATUS_REQ_INFO_CUST";
        // S->C,
        public const string RUNSTATUS_ANS_INFO_CUST = "RUNSTATUS_ANS_INFO_CUST";
        #endregion


        #region 오더작성
        /// <summary>
        /// The order form channel has five request tags, and each is followed directly by its
        /// answer tag.
        /// </summary>
        public const string PIPE_ORDER_FORM = "PIPE_ORDER_FORM";
        // C->S
        public const string ORDER_REQ_SAVECHANGED_STAFF = "ORDER_REQ_SAVECHANGED_STAFF";
        // S->C
        public const string ORDER_ANS_SAVECHANGED_STAFF = "ORDER_ANS_SAVECHANGED_STAFF";
        // C->S
        public const string ORDER_REQ_CHANGEFEE_CUST = "ORDER_REQ_CHANGEFEE_CUST";
        // S->C
        public const string ORDER_ANS_CHANGEFEE_CUST = "ORDER_ANS_CHANGEFEE_CUST";
        // C->S
        public const string ORDER_REQ_TOUPDATE_CUST = "ORDER_REQ_TOUPDATE_CUST";
        // S->C
        public const string ORDER_ANS_TOUPDATE_CUST = "ORDER_ANS_TOUPDATE_CUST";
        // C->S
        public const string ORDER_REQ_GROUPINFO_CUST = "ORDER_REQ_GROUPINFO_CUST";
        // S->C
        public const string ORDER_ANS_GROUPINFO_CUST = "ORDER_ANS_GROUPINFO_CUST";
        // C->S
        public const string ORDER_REQ_NEWFORCEDALLOC_STAFF = "ORDER_REQ_NEWFORCEDALLOC_STAFF";
        // S->C
        public const string ORDER_ANS_NEWFORCEDALLOC_STAFF = "ORDER_ANS_NEWFORCEDALLOC_STAFF";
        #endregion


        #region 오더메뉴
        /// <summary>
        /// Every action on the order menu channel has a request/answer pair except the share tag.
        /// This matches the SignalR names, where SR_Order_UpToShare_Staff also has no answer.
        /// </summary>
        public const string PIPE_ORDER_MENU = "PIPE_ORDER_MENU";
        // 대기로
        public const string OREDR_REQ_TODELAY_STAFF = "OREDR_REQ_TODELAY_STAFF";
        public const string ORDER_ANS_TODELAY_STAFF = "ORDER_ANS_TODELAY_STAFF";
        // 접수로
        public const string ORDER_REQ_TORCPT_STAFF = "ORDER_REQ_TORCPT_STAFF";
        public const string ORDER_ANS_TORCPT_STAFF = "ORDER_ANS_TORCPT_STAFF";
        // 공유
        public const string ORDER_UPTOSHARE_STAFF = "ORDER_UPTOSHARE_STAFF";
        // 취소
        public const string ORDER_REQ_TOCANCEL_STAFF = "ORDER_REQ_TOCANCEL_STAFF";
        public const string ORDER_ANS_TOCANCEL_STAFF = "ORDER_ANS_TOCANCEL_STAFF";
        public const string ORDER_REQ_TOCANCEL_CUST = "ORDER_REQ_TOCANCEL_CUST";
        public const string ORDER_ANS_TOCANCEL_CUST = "ORDER_ANS_TOCANCEL_CUST";
        // 마사장
        public const string ORDER_REQ_TOMASAJANG_STAFF = "ORDER_REQ_TOMASAJANG_STAFF";
        public const string ORDER_ANS_TOMASAJANG_STAFF = "ORDER_ANS_TOMASAJANG_STAFF";
        // 코리아
        public const string ORDER_REQ_TOKOREA_STAFF = "ORDER_REQ_TOKOREA_STAFF";
        public const string ORDER_ANS_TOKOREA_STAFF = "ORDER_ANS_TOKOREA_STAFF";
        #endregion 오더메뉴

        #region 구분자


        /// <summary>
        /// This separator joins several values into one string. Splitting needs the string-array
        /// form held in s_arrSeparator; for example, "A/@/B/@/C" splits into A, B and C.
        /// </summary>
        public const string c_sSeparator = "/@/";

        #endregion
        #region 양식
        /// <summary>
        /// These are callback shapes for passing handlers. JsonDelegate takes a MyJson, the class
        /// whose m_settings the FromObject methods below use.
        /// </summary>
        public delegate void VoidDelegate();
        public delegate void JsonDelegate(MyJson j);
        public delegate void EventDelegate(object sender, EventArgs e);
        public delegate void StringDelegate(string sString);
        public delegate void StringArrDelegate(string[] arrData);
        public delegate void BoolDelegate(bool bBool);
        public delegate void StringBoolDelegate(string sResult, bool bBool);
        public delegate void ExceptDelegate(Exception ex);
        public delegate void ObjectDelegate(object obj);

        public delegate void IntDelegate(int nParam);
        public delegate void IntPtrDelegate(IntPtr intPtr);

        public delegate void StrArrStrDelegate(string[] arrData, string sData);

        public delegate void DataRowDelegate(DataRow dtRow);
        #endregion

        // 표준 dll 관련
        public static string s_sStdDllCommon = "임시";
        /// <summary>
        /// string.Split accepts multi-character separators only as a string[], which is why
        /// c_sSeparator is wrapped here. Unlike the consts, these static fields can be reassigned,
        /// or have their elements changed, at runtime, and that would alter every split that uses
        /// them.
        /// </summary>
        public static string[] s_arrSeparator = { c_sSeparator };

        /// <summary>
        /// Splitting on both space and colon turns "A 12:30" into "A", "12" and "30".
        /// </summary>
        public static char[] s_chTimeSplit = { ' ', ':' };

    }


    /// <summary>
    /// Adds only an empty constructor, so an instance or subclass reaches every constant and
    /// delegate type of MyCommon_Var through this name.
    /// </summary>
    public class MyCommon_Method : MyCommon_Var
    {
        public MyCommon_Method()
        {

        }
    }
}
