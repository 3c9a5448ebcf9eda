/*
 * Keeps one SignalR hub connection for a customer client and turns its messages into awaitable
 * request and reply calls. Each public request first calls ConnectAndStandByAsync, which builds a
 * fresh connection when needed and waits on tcs until the server's login handshake completes. The
 * request is then posted through "SR_Method_PostToCcMaster", and a thread-pool wait blocks on an
 * AutoResetEvent until the matching answer handler stores the reply string and signals.
 * Unsolicited status pushes are parsed from the first object of their JSON and re-sent through
 * MessagingCenter. The connection is closed whenever the app raises "OnSleep".
 */
namespace DraviTix.Util
{
    using Microsoft.AspNetCore.SignalR.Client;
    using Newtonsoft.Json;
    using DraviTix.Util.JsonModel;
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Common_QuickStd;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public class SignalRService
    {
        /// <summary>
        /// Null until the first connect and again after CloseSignalR; each CreateAndConnect
        /// replaces it with a new instance.
        /// </summary>
        private HubConnection m_hubConnection;
        /// <summary>
        /// False while no connection exists, so callers need no null check.
        /// </summary>
        public bool IsConnected => m_hubConnection != null ? m_hubConnection.State.Equals(HubConnectionState.Connected) : false;
        /// <summary>
        /// Read once, when this instance is created, from the "tel_number" preference; it is sent
        /// both in the login call and as the sender id inside every request JSON.
        /// </summary>
        public string sLoginId = Preferences.Get("tel_number", null);

        /// <summary>
        /// Milliseconds to wait for the GetRunStatus and AllocStatus_Req_Info_Cust replies; other
        /// requests wait 10, 20 or 40 seconds.
        /// </summary>
        private const int TIMEOUT_REQUEST_FAST = 3000;
        /// <summary>
        /// m_autoEvent is signalled by every answer routed to SignalR_Ans_AnyResult, and
        /// m_autoAllocEvent only by the allocation answer. An AutoResetEvent releases one waiter
        /// and then resets itself.
        /// </summary>
        private AutoResetEvent m_autoEvent = new AutoResetEvent(false);
        private AutoResetEvent m_autoAllocEvent = new AutoResetEvent(false);

        /// <summary>
        /// Reply slots filled by the answer handlers; an empty string after a wait means no answer
        /// arrived in time.
        /// </summary>
        private string m_sJsonResult = string.Empty;
        private string m_sJsonAllocResult = string.Empty;

        /// <summary>
        /// Recreated on each connect attempt and completed exactly once: true by the login reply,
        /// false by any failure path. ConnectAndStandByAsync awaits it.
        /// </summary>
        private TaskCompletionSource<bool> tcs;

        /// <summary>
        /// Set to true by the login reply and cleared on every close, so a live connection that
        /// never logged in still reports false.
        /// </summary>
        public bool IsLogined;

        public SignalRService()
        {
            // Going to the background drops the connection; the next request reconnects and logs
            // in again.
            MessagingCenter.Subscribe<App, EventArgs>(this, "OnSleep", (s, e) =>
            {
                CheckAndCloseIfConnected();

            });
        }

        private Task HubConnection_Reconnecting(Exception arg)
        {
            return null;
        }

        /// <summary>
        /// Always clears the login flag, but only a close that carries an exception also releases
        /// the connection and fails a pending login wait with false.
        /// </summary>
        private Task HubConnection_Closed(Exception ex)
        {
            this.IsLogined = false;

            if (ex != null)
            {
                CloseSignalR();

                if (tcs != null)
                    tcs.TrySetResult(false);
            }

            return null;
        }

        /// <summary>
        /// Starts stopping and disposing the current connection, then drops the reference so
        /// IsConnected turns false and the next connect builds a new one. Exceptions from either
        /// call are swallowed.
        /// </summary>
        public void CloseSignalR()
        {
            if (m_hubConnection != null)
            {
                try
                {
                    m_hubConnection.StopAsync();
                    m_hubConnection.DisposeAsync();
                    m_hubConnection = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Retries CreateAndConnect every nWait milliseconds and returns only once a connect
        /// succeeds; if the hub never becomes reachable it keeps looping.
        /// </summary>
        private async Task CreateAndConnecting(int nWait = 3000)
        {
            while (true)
            {
                if (await CreateAndConnect(5000))
                    break;

                await Task.Delay(nWait);
            }
        }

        /// <summary>
        /// Runs on the thread pool because it blocks on StartAsync. A new tcs is made before the
        /// connection is built, so every handler below completes the current attempt. On an
        /// exception or a state other than Connected after the wait, it closes the connection,
        /// fails tcs with false and returns false.
        /// </summary>
        private async Task<bool> CreateAndConnect(int nWaitMilliSec = 5000)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (m_hubConnection != null)
                    {
                        CloseSignalR();
                    }

                    tcs = new TaskCompletionSource<bool>();

                    m_hubConnection = new HubConnectionBuilder()
                        .WithUrl(App.ConfigManager.MyUrl.SignalRHub).Build();

                    m_hubConnection.Closed += HubConnection_Closed;
                    m_hubConnection.Reconnecting += HubConnection_Reconnecting;

                    // Handlers are registered before StartAsync so the first server message is not
                    // missed. Login runs in order: Connected, then the client sends its login id,
                    // then the server answers with LoginOK or MultiLogin.
                    m_hubConnection.On<string>("SR_Method_Connected", (sLoginKey) => { SignalR_Connected(sLoginKey); });
                    m_hubConnection.On<string>("SR_Method_MultiLogin", (sLoginID) => { SignalR_MultiLogin(sLoginID); });
                    m_hubConnection.On<string, string, string, bool>("SR_Method_LoginOK", (sLoginKey, sLoginID, sGroupName, bConnCcMaster) => { SignalR_LoginOK(sLoginKey, sLoginID, sGroupName, bConnCcMaster); });
                    m_hubConnection.On<string>("SR_Method_ConnStatus_CcMaster", (sJsonString) => { SignalR_ConnStatus_CcMaster(sJsonString); });

                    // These five answer types share one reply slot and one event, so a waiting
                    // request takes whichever of them arrives first.
                    m_hubConnection.On<string>("SR_Ans_RunDelay_Interval_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });
                    m_hubConnection.On<string>("SR_Ans_Order_GroupInfo_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });
                    m_hubConnection.On<string>("SR_Ans_Order_ToCancel_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });
                    m_hubConnection.On<string>("SR_Ans_Order_ChangeFee_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });
                    m_hubConnection.On<string>("SR_Ans_Order_ToUpdate_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });

                    m_hubConnection.On<string>("SR_Ans_RunStatus_Info_Cust", (sJsonString) => { SignalR_Ans_AnyResult(sJsonString); });
                    // The allocation answer has its own slot and event, apart from the five shared
                    // ones.
                    m_hubConnection.On<string>("SR_Ans_AllocStatus_Info_Cust", (sJsonString) => { SignalR_Ans_AllocResult(sJsonString); });

                    // Pushes the server sends without a request; each is parsed and forwarded to
                    // subscribers.
                    m_hubConnection.On<string>("SR_RunStatus_MultiShare_CustOne", (sJsonString) => { SignalR_RunStatus_MultiShare(sJsonString); });
                    m_hubConnection.On<string>("SR_RunDelay_Warning_CustOne", (sJsonString) => { SignalR_RunDelay_Warning(sJsonString); });

                    m_hubConnection.On<string>("SR_RunStatus_RunSure_CustOne", (sJsonString) => { SignalR_Cust_RunStatus_RunSure(sJsonString); });
                    m_hubConnection.On<string>("SR_RunStatus_Pickup_CustOne", (sJsonString) => { SignalR_RunStatus_Pickup(sJsonString); });
                    m_hubConnection.On<string>("SR_RunStatus_Changed_CustOne", (sJsonString) => { SignalR_RunStatus_Changed(sJsonString); });

                    // Wait returns after at most nWaitMilliSec (5000 by default) even if the start
                    // is still running, so the state is checked next instead of trusting
                    // completion.
                    m_hubConnection.StartAsync().Wait(nWaitMilliSec);

                    if (m_hubConnection.State.Equals(HubConnectionState.Connected))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                CloseSignalR();

                if (tcs != null)
                    tcs.TrySetResult(false);

                return false;
            });
        }

        /// <summary>
        /// Sets App.IsOrderProcessing on every call, even when it then returns false because the
        /// app is asleep. A connection that is up and logged in is reused; in all other cases a new
        /// connection is built and the result comes from the login wait.
        /// </summary>
        public async Task<bool> ConnectAndStandByAsync()
        {
            App.IsOrderProcessing = true;

            // 앱이 백그라운드로 가서 연결이 끊어지면 결과반환 하지 않는다.
            if (App.IsOnSleep)
            {
                return false;
            }

            if (IsConnected)
            {
                if (IsLogined)
                    return true;
            }

            // The bool result is not used, because a failed attempt has already completed tcs with
            // false.
            await CreateAndConnect(5000);
            // Completed by the server's login reply (true), or with false by a failed connect
            // attempt, a failed login-id call, a multi-login notice or a close with an error; if
            // the hub connects and stays silent, this await does not return.
            return await tcs.Task;
        }

        /// <summary>
        /// Used by the "OnSleep" handler; it does nothing when no connection is up.
        /// </summary>
        public void CheckAndCloseIfConnected()
        {
            if (IsConnected)
            {
                this.CloseSignalR();
            }
        }

        /// <summary>
        /// Returns true when any of today's orders is still running. With no stored customer code,
        /// today's orders are fetched for a fixed code and narrowed to those whose TELNO matches
        /// the shell view model's phone number.
        /// </summary>
        public async Task<bool> IsRunningOrders()
        {
            string sCustCode = Preferences.Get("cust_code", null);

            IEnumerable<OrderListData> list;

            if (sCustCode == null)
            {
                // The null-conditional Where keeps list null when the service returns null, which
                // leads to false.
                list = (await App.RestService.GetCustOrderToday("92806900"))
                    ?.Where(x => x.TELNO == AppShell.Instance.VM.TelNumber);
            }
            else
            {
                list = await App.RestService.GetCustOrderToday(sCustCode);
            }

            if (list != null)
            {
                // Any order whose 상태 is neither "30" nor "90" counts as running; an empty list
                // gives false.
                if (list.Any(x => x.상태 != "30" && x.상태 != "90"))
                {
                    return true;
                }
            }
            return false;
        }

        #region ▣ SignalR 처리

        // [서버 → 고객]
        private async void SignalR_Connected(string sLoginKey)
        {
            try
            {
                // Answers the server's connected notice with this client's login id and a
                // "SIGNALR_CUSTOMER" tag. If the call throws, the pending login wait ends with
                // false.
                await m_hubConnection.InvokeAsync("SR_Method_SetLoginID", this.sLoginId, "SIGNALR_CUSTOMER");
            }
            catch (Exception)
            {
                tcs?.TrySetResult(false);
            }
        }

        // [서버 → 고객]
        private void SignalR_MultiLogin(string sLoginID)
        {
            // Another login for the same id ends this connection and makes the waiting caller
            // return false.
            this.CloseSignalR();
            tcs?.TrySetResult(false);
        }

        // [서버 → 고객]
        private void SignalR_LoginOK(string sLoginKey, string sLoginID, string sGroupName, bool bCcMasterConn)
        {
            try
            {
                // The flag is set before tcs completes, so a caller resumed by the result already
                // sees IsLogined as true.
                this.IsLogined = true;
                this.tcs.TrySetResult(true);
            }
            catch (Exception)
            {
            }
        }

        // [서버 → 고객]
        private void SignalR_ConnStatus_CcMaster(string sJsonString)
        {
        }

        // [서버 → 고객]
        private void SignalR_Ans_AnyResult(string sJsonString)
        {
            // The reply is stored before the event is set, so the woken waiter always reads it.
            m_sJsonResult = sJsonString;
            m_autoEvent.Set();
        }

        // [서버 → 고객]
        private void SignalR_Ans_AllocResult(string sJsonString)
        {
            m_sJsonAllocResult = sJsonString;
            m_autoAllocEvent.Set();
        }

        // [서버 → 고객]
        private void SignalR_RunStatus_MultiShare(string sJsonString)
        {
            // Each push carries its payload as the first entry of m_objArr. Subscribers must use
            // SignalRService as the sender type and the exact payload type sent here to receive
            // it.
            MyJson MJson = MyJson.ToMyJson(sJsonString);
            MyCommon_OrderStatus IsOS = MyCommon_OrderStatus.FromObject(MJson.m_objArr[0]);

            MessagingCenter.Send(this, "RunMultiShare", IsOS.m_ListLocalGroup);
        }

        // [서버 → 고객]
        private void SignalR_RunDelay_Warning(string sJsonString)
        {
            MyJson MJson = MyJson.ToMyJson(sJsonString);
            MyCommon_RunDelay IsRD = MyCommon_RunDelay.FromObject(MJson.m_objArr[0]);

            MessagingCenter.Send(this, "RunDelayWarning", IsRD);
        }

        // [서버 → 고객]
        private void SignalR_Cust_RunStatus_RunSure(string sJsonString)
        {
            MyJson MJson = MyJson.ToMyJson(sJsonString);
            MyCommon_OrderStatus IsOS = MyCommon_OrderStatus.FromObject(MJson.m_objArr[0]);

            MessagingCenter.Send<SignalRService, MyCommon_OrderStatus>(this, "RunSure", IsOS);
        }

        // [서버 → 고객]
        private void SignalR_RunStatus_Pickup(string sJsonString)
        {
            MyJson MJson = MyJson.ToMyJson(sJsonString);
            MyCommon_RunStatus IsOS = MyCommon_RunStatus.FromObject(MJson.m_objArr[0]);

            MessagingCenter.Send(this, "PickupDone", IsOS);
        }

        // [서버 → 고객]
        private void SignalR_RunStatus_Changed(string sJsonString)
        {
            MyJson MJson = MyJson.ToMyJson(sJsonString);
            MyCommon_OrderStatus IsRunStatus = MyCommon_OrderStatus.FromObject(MJson.m_objArr[0]);

            MessagingCenter.Send(this, "RunStatusChanged", IsRunStatus);
        }
        #endregion

        #region ▣ 외부 호출
        // Interval 체크 요청 (고객 → 콜센터)
        public async Task<int> RunDelay_ReqInterval_Cust(string seqNo)
        {
            // Returns the interval found at index 3 of the reply's m_sDataArr, or -1 when no
            // connection, no reply within 20 seconds, or fewer than four entries. A non-numeric
            // entry parses to 0, which passes the check and is returned as 0; a reply ending in
            // "15" gives 15.
            if (!await ConnectAndStandByAsync())
            {
                return -1;
            }

            try
            {
                string sArr0 = seqNo;

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_RUNDELAY", "RUNDELAY_REQ_INTERVAL_CUST", this.sLoginId, SArr, null, null, null).ToString();

                // Clearing the slot and resetting the event before posting keeps an earlier reply
                // or a leftover signal from being read as this request's answer.
                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_RunDelay_Interval_Cust", sJsonString);

                return await Task.Run<int>(() =>
                {
                    m_autoEvent.WaitOne(20000);

                    if (!string.IsNullOrEmpty(m_sJsonResult))
                    {
                        var ResultJson = MyJson.ToMyJson(m_sJsonResult);
                        if (ResultJson != null && ResultJson.m_sDataArr.Length > 3)
                        {
                            int.TryParse(ResultJson.m_sDataArr[3], out int nResult);

                            if (nResult >= 0)
                            {
                                return nResult;
                            }
                        }
                    }

                    return -1;
                });
            }
            catch (Exception)
            {
                return -1;
            }
        }

        // Interval 필요 설정 (고객 → 서버)
        public async Task<bool> RunDelay_SetInterval_Cust(string seqNo, int nInterval)
        {
            // Posts the new interval, pauses 300 ms, then reads it back with
            // RunDelay_ReqInterval_Cust and returns true only when the read-back matches. For
            // example, setting 10 and reading back 10 gives true, while a failed read (-1) gives
            // false.
            if (!await ConnectAndStandByAsync())
            {
                return false;
            }

            try
            {
                string sArr0 = seqNo;
                string sArr1 = nInterval.ToString();

                String[] SArr = new String[] { sArr0, sArr1 };
                String sJsonString = new MyJson("PIPE_RUNDELAY", "RUNDELAY_SET_INTERVAL_CUST", this.sLoginId, SArr, null, null, null).ToString();

                // No reply is awaited for this post; the only check is the read-back that follows.
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_RunDelay_SetInterval_FromCust", sJsonString);
                await Task.Delay(300);

                int nReqInterval = await RunDelay_ReqInterval_Cust(seqNo);

                if (nReqInterval == nInterval)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }


        // 주문내역 조회
        public async Task<MyCommon_OrderStatus> Order_Req_GroupInfo_Cust(string seqNo)
        {
            // Waits up to 10 seconds and converts the first object of the reply; returns null when
            // no connection, no reply or an exception.
            if (!await ConnectAndStandByAsync())
            {
                return null;
            }

            try
            {
                string sArr0 = seqNo;

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_ORDER_FORM", "ORDER_REQ_GROUPINFO_CUST", this.sLoginId, SArr, null, null, null).ToString();

                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_Order_GroupInfo_Cust", sJsonString);

                return await Task.Run<MyCommon_OrderStatus>(() =>
                {
                    m_autoEvent.WaitOne(10000);

                    if (!string.IsNullOrEmpty(m_sJsonResult))
                    {
                        MyJson MJson = MyJson.ToMyJson(m_sJsonResult);
                        return MyCommon_OrderStatus.FromObject(MJson.m_objArr[0]);
                    }
                    return null;
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        // 주문취소 (고객 → 서버)
        public async Task<bool> Order_Req_ToCancel(string seqNo)
        {
            // Waits up to 40 seconds; true only when the reply's first data string is
            // "COMM_RESULT_OK".
            if (!await ConnectAndStandByAsync())
            {
                return false;
            }

            try
            {
                string sArr0 = seqNo;

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_ORDER_MENU", "ORDER_REQ_TOCANCEL_CUST", this.sLoginId, SArr, null, null, null).ToString();

                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_Order_ToCancel_Cust", sJsonString);

                return await Task.Run<bool>(() =>
                {
                    m_autoEvent.WaitOne(40000);

                    if (!string.IsNullOrEmpty(m_sJsonResult))
                    {
                        MyJson MJson = MyJson.ToMyJson(m_sJsonResult);
                        return MJson.m_sDataArr[0].Equals("COMM_RESULT_OK");
                    }
                    return false;
                });
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the order number in the string array and the fee values wrapped in one
        /// MyCommon_IsFee object, with optional amounts defaulting to 0 and texts to null. Success
        /// is the same "COMM_RESULT_OK" check after a wait of up to 10 seconds.
        /// </summary>
        public async Task<bool> Order_Req_ChangeFee(string seqNo, int nBasicFee, int nPlusFee, int nMinusFee, int nConsignFee,
                                                    int nTotFee = 0, int nRiderFee = 0, int nRiderCharge = 0, string sCarKind = null, string sFast = null)
        {
            if (!await ConnectAndStandByAsync())
            {
                return false;
            }

            try
            {
                MyCommon_IsFee IsFee = new MyCommon_IsFee(nBasicFee, nPlusFee, nMinusFee, nConsignFee, nTotFee, nRiderFee, nRiderCharge, sCarKind, sFast);

                String sArr0 = seqNo;

                object[] objArr = new object[] { IsFee };

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_ORDER_FORM", "ORDER_REQ_CHANGEFEE_CUST", this.sLoginId, SArr, null, null, objArr).ToString();

                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_Order_ChangeFee_Cust", sJsonString);

                return await Task.Run<bool>(() =>
                {
                    m_autoEvent.WaitOne(10000);

                    if (!string.IsNullOrEmpty(m_sJsonResult))
                    {
                        MyJson MJson = MyJson.ToMyJson(m_sJsonResult);
                        return MJson?.m_sDataArr[0] == "COMM_RESULT_OK";
                    }
                    return false;
                });
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 주문내역 수정
        public async Task<bool> Order_Req_Update(MyCommon_IsOrder io)
        {
            // Sends the whole order object and takes the order number from its m_dSeqNo field;
            // waits up to 10 seconds for "COMM_RESULT_OK".
            if (!await ConnectAndStandByAsync())
            {
                return false;
            }

            try
            {
                var objArr = new object[] { io };

                var sJsonString = new MyJson("PIPE_ORDER_FORM", "ORDER_REQ_TOUPDATE_CUST", this.sLoginId,
                                  new[] { io.m_dSeqNo.ToString() }, null, null, objArr).ToString();

                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_Order_ToUpdate_Cust", sJsonString);

                return await Task.Run<bool>(() =>
                {
                    m_autoEvent.WaitOne(10000);

                    // The && short-circuits, so the reply is parsed only when one arrived.
                    return !string.IsNullOrEmpty(m_sJsonResult) &&
                        MyJson.ToMyJson(m_sJsonResult).m_sDataArr[0].Equals("COMM_RESULT_OK");
                });
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 배송정보 조회
        public async Task<MyJson> GetRunStatus(string seqNo)
        {
            // Returns the parsed reply as it is, leaving field access to the caller, and waits
            // only TIMEOUT_REQUEST_FAST.
            if (!await ConnectAndStandByAsync())
            {
                return null;
            }

            try
            {
                string sArr0 = seqNo;

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_RUNSTATUS", "RUNSTATUS_REQ_INFO_CUST", this.sLoginId, SArr, null, null, null).ToString();

                m_sJsonResult = string.Empty;
                m_autoEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_RunStatus_Info_Cust", sJsonString);

                return await Task.Run<MyJson>(() =>
                {
                    m_autoEvent.WaitOne(TIMEOUT_REQUEST_FAST);
                    if (!string.IsNullOrEmpty(m_sJsonResult))
                    {
                        return MyJson.ToMyJson(m_sJsonResult);
                    }
                    return null;
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the separate allocation slot and event, so its wait is signalled only by the
        /// allocation answer. Waits TIMEOUT_REQUEST_FAST and returns null when no reply arrives or
        /// it carries no object array.
        /// </summary>
        public async Task<MyCommon_AllocStatus> AllocStatus_Req_Info_Cust(string seqNo)
        {
            if (!await ConnectAndStandByAsync())
            {
                return null;
            }

            try
            {
                string sArr0 = seqNo;

                String[] SArr = new String[] { sArr0 };
                String sJsonString = new MyJson("PIPE_MULTIRUN", "MULTIRUN_REQ_ALLOCINFO_CUST", this.sLoginId, SArr, null, null, null).ToString();

                m_sJsonAllocResult = string.Empty;
                m_autoAllocEvent.Reset();
                await m_hubConnection.InvokeAsync("SR_Method_PostToCcMaster", "SR_Req_AllocStatus_Info_Cust", sJsonString);

                return await Task.Run<MyCommon_AllocStatus>(() =>
                {
                    m_autoAllocEvent.WaitOne(TIMEOUT_REQUEST_FAST);
                    if (!string.IsNullOrEmpty(m_sJsonAllocResult))
                    {
                        MyJson MJson = MyJson.ToMyJson(m_sJsonAllocResult);

                        if (MJson.m_objArr != null)
                        {
                            return MyCommon_AllocStatus.FromObject(MJson.m_objArr[0]);

                        }
                    }
                    return null;
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

    }
}
