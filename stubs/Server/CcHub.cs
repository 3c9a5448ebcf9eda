// Stand-in for the SignalR hub and the call-centre master program behind it: the customer login
// handshake and the answers to every SR_Method_PostToCcMaster request, from the stored orders.
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Common_QuickStd;
using Microsoft.AspNetCore.SignalR;

namespace DraviTix.Server
{
    public class CcHub : Hub
    {
        public override async Task OnConnectedAsync()
        {
            await Clients.Caller.SendAsync(MyCommon_Var.SR_Method_Connected, Context.ConnectionId);
        }

        /// <summary>Joins the connection to its login (the customer's phone number) and confirms.</summary>
        public async Task SR_Method_SetLoginID(string loginId, string groupName)
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, "L:" + loginId);
            await Clients.Caller.SendAsync(MyCommon_Var.SR_Method_LoginOK, Context.ConnectionId, loginId, groupName, true);
        }

        /// <summary>A customer request to the call centre, answered to the caller alone.</summary>
        public async Task SR_Method_PostToCcMaster(string reqMethod, string json)
        {
            MyJson req = MyJson.ToMyJson(json);
            string seq = req?.m_sDataArr?.FirstOrDefault();
            string login = req?.m_sData;
            string ans = null;
            MyJson answer = null;
            lock (Store.Lock)
            {
                Store.Orders.TryGetValue(Store.D(seq), out Order o);
                bool open = o != null && o.S("상태") != MyCommon_Var.c_sFinish && o.S("상태") != MyCommon_Var.c_sCancel;
                switch (reqMethod)
                {
                    case MyCommon_Var.SR_Req_RunDelay_Interval_Cust:
                        ans = MyCommon_Var.SR_Ans_RunDelay_Interval_Cust;
                        answer = o == null ? Result(MyCommon_Var.PIPE_RUNDELAY, login, false, "오더 없음")
                            : new MyJson(MyCommon_Var.PIPE_RUNDELAY, MyCommon_Var.RUNDELAY_ANS_INTERVAL_CUST, login,
                                new[] { seq, o.S("상태"), o.D("전체금액").ToString("0"), o.Interval.ToString() });
                        break;
                    case MyCommon_Var.SR_RunDelay_SetInterval_FromCust:
                        if (o != null && int.TryParse(req.m_sDataArr.ElementAtOrDefault(1), out int interval) && interval >= 0)
                        {
                            o.Interval = interval;
                        }
                        break;
                    case MyCommon_Var.SR_Req_Order_GroupInfo_Cust:
                        ans = MyCommon_Var.SR_Ans_Order_GroupInfo_Cust;
                        answer = new MyJson(MyCommon_Var.PIPE_ORDER_FORM, MyCommon_Var.ORDER_ANS_GROUPINFO_CUST, login, new[] { seq }, null, null,
                            o == null ? null : new object[] { Orders.Status(o) });
                        break;
                    case MyCommon_Var.SR_Req_Order_ToCancel_Cust:
                        ans = MyCommon_Var.SR_Ans_Order_ToCancel_Cust;
                        // Only an order no rider has taken can be cancelled by the customer.
                        bool cancel = o != null && (o.S("상태") == MyCommon_Var.c_sRcpt || o.S("상태") == MyCommon_Var.c_sWait || o.S("상태") == MyCommon_Var.c_sReserve);
                        if (cancel)
                        {
                            CallCenter.SetStatus(o, MyCommon_Var.c_sCancel);
                        }
                        answer = Result(MyCommon_Var.PIPE_ORDER_MENU, login, cancel, o == null ? "오더 없음" : "이미 배차된 오더입니다.");
                        break;
                    case MyCommon_Var.SR_Req_Order_ChangeFee_Cust:
                        ans = MyCommon_Var.SR_Ans_Order_ChangeFee_Cust;
                        var fee = open ? MyCommon_IsFee.FromObject(req.m_objArr?.FirstOrDefault()) : null;
                        if (fee != null)
                        {
                            ChangeFee(o, fee);
                        }
                        answer = Result(MyCommon_Var.PIPE_ORDER_FORM, login, fee != null, "요금변경 불가");
                        break;
                    case MyCommon_Var.SR_Req_Order_ToUpdate_Cust:
                        ans = MyCommon_Var.SR_Ans_Order_ToUpdate_Cust;
                        var io = open ? MyCommon_IsOrder.FromObject(req.m_objArr?.FirstOrDefault()) : null;
                        if (io != null)
                        {
                            Update(o, io);
                        }
                        answer = Result(MyCommon_Var.PIPE_ORDER_FORM, login, io != null, "오더수정 불가");
                        break;
                    case MyCommon_Var.SR_Req_RunStatus_Info_Cust:
                        ans = MyCommon_Var.SR_Ans_RunStatus_Info_Cust;
                        var rs = o == null ? null : Orders.RunStatus(o);
                        answer = new MyJson(MyCommon_Var.PIPE_RUNSTATUS, MyCommon_Var.RUNSTATUS_ANS_INFO_CUST, login, new[] { seq }, null, null,
                            rs == null ? null : new object[] { rs });
                        break;
                    case MyCommon_Var.SR_Req_AllocStatus_Info_Cust:
                        ans = MyCommon_Var.SR_Ans_AllocStatus_Info_Cust;
                        answer = new MyJson(MyCommon_Var.PIPE_MULTIRUN, MyCommon_Var.MULTIRUN_ANS_ALLOCINFO_CUST, login, new[] { seq }, null, null,
                            o == null ? null : new object[] { AllocStatus(o) });
                        break;
                }
            }
            Console.WriteLine($"[hub] {reqMethod}({seq}) from {login}");
            if (ans != null)
            {
                await Clients.Caller.SendAsync(ans, answer.ToString());
            }
        }

        static MyJson Result(string pipe, string login, bool ok, string reason)
        {
            return new MyJson(pipe, ok ? "SUCCESS" : "FAIL", login,
                ok ? new[] { MyCommon_Var.COMM_RESULT_OK } : new[] { MyCommon_Var.COMM_RESULT_FAIL, reason });
        }

        /// <summary>Applies a MyCommon_IsFee: either the rider's pay alone or the customer fees and total.</summary>
        static void ChangeFee(Order o, MyCommon_IsFee fee)
        {
            if (fee.m_nRiderFee != 0)
            {
                o.Row["기사금액"] = (double)fee.m_nRiderFee;
            }
            else
            {
                o.Row["기본요금"] = (double)fee.m_nBasicFee;
                o.Row["추가요금"] = (double)fee.m_nPlusFee;
                o.Row["할인금액"] = (double)fee.m_nMinusFee;
                o.Row["탁송료"] = (double)fee.m_nConsignFee;
                o.Row["전체금액"] = (double)fee.m_nTotFee;
            }
            if (fee.m_nRiderCharge != 0)
            {
                o.Row["기사처리비"] = (double)fee.m_nRiderCharge;
            }
            if (fee.m_sCarKind != null)
            {
                o.Row["차량종류"] = fee.m_sCarKind;
            }
            if (fee.m_sFast != null)
            {
                o.Row["긴급구분"] = fee.m_sFast;
            }
        }

        /// <summary>Copies a MyCommon_IsOrder onto the stored row through 001's CopyToDataRow.</summary>
        static void Update(Order o, MyCommon_IsOrder io)
        {
            var dt = new DataTable();
            foreach (string key in o.Row.Keys)
            {
                dt.Columns.Add(key, typeof(object));
            }
            DataRow dr = dt.NewRow();
            foreach (var kv in o.Row)
            {
                dr[kv.Key] = kv.Value ?? DBNull.Value;
            }
            io.CopyToDataRow(ref dr);
            foreach (DataColumn col in dt.Columns)
            {
                object v = dr[col] is DBNull || "".Equals(dr[col]) ? null : dr[col];
                bool number = Orders.NumKeys.Contains(col.ColumnName) || o.Row[col.ColumnName] is double;
                o.Row[col.ColumnName] = number ? (object)Store.D(v) : v?.ToString();
            }
            o.Interval = Orders.IntervalOf(o.S("오더메모"));
        }

        static MyCommon_AllocStatus AllocStatus(Order o)
        {
            string today = o.S("오더일자");
            var todays = Store.Orders.Values.Where(x => x.S("오더일자") == today).ToList();
            return new MyCommon_AllocStatus
            {
                sCreateTime = o.Rcpt.ToString("yyyy-MM-dd HH:mm:ss"), sCurTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                nSumChangeToAlloc = o.SumAlloc, nSumChangeToRun = o.SumRun,
                sLastAllocDriver = o.LastRunDriver, sLastRunDriver = o.S("상태") == MyCommon_Var.c_sAlloc ? o.LastRunDriver : null,
                sAllocOrRunTime = o.Alloc?.ToString("yyyy-MM-dd HH:mm:ss"), nSum = todays.Count,
                nRcpt = todays.Count(x => x.S("상태") == "10"), nAlloc = todays.Count(x => x.S("상태") == "11"),
                nRun = todays.Count(x => x.S("상태") == "12"), nWait = todays.Count(x => x.S("상태") == "20"),
                nCancel = todays.Count(x => x.S("상태") == "40")
            };
        }
    }
}
