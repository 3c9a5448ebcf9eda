/*
 * Builds single-row DataTables that carry the parameters of an order-registration procedure, one
 * for a new order and one for an edit. Create_SAVE_OrderPureTable defines the column schema. Each
 * builder calls it, creates one row, fills columns from its arguments and fixed values, adds the
 * row and returns the table. Every column is a string column, so numeric arguments are stored as
 * their text form, and any column a builder does not assign stays DBNull. All three methods return
 * null instead of throwing on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Common_QuickStd
{
    public class MySynetec
    {
        #region 데이터베이스 테이블 생성

        /// <summary>
        ///  NEW_ORDER1 프로시저 파라미터 생성
        /// </summary>
        public static DataTable Create_SAVE_OrderPureTable()
        {
            try
            {
                // The builders index the row by these exact column names. Renaming a column here
                // without the same change in both builders makes their assignment throw, which
                // they turn into a null result.
                DataTable SAVE_OrderPureTable = new DataTable("save");      // 테이블 이름은 유지 (save)
                {
                    // Every column uses the name-only DataColumn constructor, so each is a string
                    // column that allows DBNull and defaults to DBNull in a new row. Columns the
                    // builders never assign, such as 회원사코드, 콜센타코드, 사용자코드, 수정자명, 출발시간 or 송장번호, are
                    // therefore DBNull in the returned row.
                    SAVE_OrderPureTable.Columns.AddRange(new DataColumn[] {
                        // SYNETEC_COMMONALITY (기본)
                        new DataColumn("회원사코드"), new DataColumn("콜센타코드"), new DataColumn("사용자코드"), new DataColumn("수정자명"),
                        new DataColumn("헤더"), new DataColumn("테일"),

                        // SYNETEC_CUSTOMER (고객)
                        new DataColumn("고객코드"), new DataColumn("고객명"), new DataColumn("고객전화구분"), new DataColumn("고객전화번호"), new DataColumn("고객전화번호2"),
                        new DataColumn("오더부서명"), new DataColumn("오더담당명"),

                        // SYNETEC_START (출발)
                        new DataColumn("출발지고객코드"), new DataColumn("출발지고객"), new DataColumn("출발지전화구분"), new DataColumn("출발지전화번호"), new DataColumn("출발지전화번호2"),
                        new DataColumn("출발지동"), new DataColumn("출발지위치"), new DataColumn("출발지LON"), new DataColumn("출발지LAT"), new DataColumn("출발지동코드"), 
                        new DataColumn("출발시간"), new DataColumn("출발역"),
                        new DataColumn("출발지시도"), new DataColumn("출발지군구"), new DataColumn("출발지리"),
                        new DataColumn("고객부서"), new DataColumn("고객담당자"),

                        // SYNETEC_DT (도착)
                        new DataColumn("도착지고객코드"), new DataColumn("도착지고객"), new DataColumn("도착지전화구분"), new DataColumn("도착지전화번호"), new DataColumn("도착지전화번호2"),
                        new DataColumn("도착지동"), new DataColumn("도착지위치"), new DataColumn("도착지LON"), new DataColumn("도착지LAT"), new DataColumn("도착지동코드"), 
                        new DataColumn("도착시간"),
                        new DataColumn("도착지부서"), new DataColumn("도착지담당자"),
                        new DataColumn("도착지시도"), new DataColumn("도착지군구"), new DataColumn("도착지리"),
                        new DataColumn("탁송도착역"), new DataColumn("탁송도착동"), new DataColumn("탁송도착군구코드"),
                        new DataColumn("탁송도착거래처"), new DataColumn("탁송도착전화번호"),
                        new DataColumn("메모"),
                        new DataColumn("SMS"), new DataColumn("문자사절"),
                        new DataColumn("오더메모"),
                        new DataColumn("당일택배"),

                        new DataColumn("연계"), new DataColumn("지정구분"), new DataColumn("수수료없음"),
                        new DataColumn("거리요금사용"), new DataColumn("공유구분"), new DataColumn("배차거리"), new DataColumn("출도착거리"), new DataColumn("요금구분"),
                        new DataColumn("물품종류"),
                        new DataColumn("자동대기구분"),

                        // SYNETEC_CAR (차량)
                        new DataColumn("차량종류"), new DataColumn("차량타입"), new DataColumn("차중량"), new DataColumn("긴급구분"), new DataColumn("배송구분"),
                        new DataColumn("계산서발행여부"), new DataColumn("기본요금"), new DataColumn("추가요금"), new DataColumn("할인요금"), new DataColumn("탁송료"),
                        new DataColumn("기사금액"), new DataColumn("기사처리비"), new DataColumn("합계금액"), new DataColumn("직접입력구분"),

                        new DataColumn("열차번호"), new DataColumn("송장번호"), new DataColumn("박스수량"), new DataColumn("최대길이"),
                        new DataColumn("높이합계"), new DataColumn("무게"),
                        new DataColumn("추가메모"), new DataColumn("사용자그룹"), new DataColumn("2차공유구분"), new DataColumn("차량대수"),

                        new DataColumn("오더처리율"), new DataColumn("시스템구분"), new DataColumn("외부차량여부"),

                        // SYNETEC_ACCOUNT (계정)
                        new DataColumn("세금계산서구분"), new DataColumn("인수증정산일수"), new DataColumn("마일리지구분"),

                        new DataColumn("요금타입"), new DataColumn("물품명"), new DataColumn("물품타입"), new DataColumn("트럭구분"), new DataColumn("콜센타전화번호"),
                        new DataColumn("허용중량"), new DataColumn("화물긴급구분"), new DataColumn("차종"),
                        new DataColumn("차량톤수"),

                        // SYNETEC_RIDER (기사)
                        new DataColumn("등록구분"), new DataColumn("기사코드"), new DataColumn("기사회원사코드"), new DataColumn("기사콜센타코드"),
                        new DataColumn("기사이름"), new DataColumn("기사전화"), new DataColumn("기사사업자번호"), new DataColumn("차량번호"),

                        // ORDER (오더)
                        new DataColumn("예약구분"), new DataColumn("예약시간"), new DataColumn("해제시간"), 
                        new DataColumn("상태"), new DataColumn("이전상태"), new DataColumn("오더구분"), new DataColumn("오더번호"), new DataColumn("오더시간"), new DataColumn("접수일시")
                    });
                }

                // Returned with columns only and no rows; each builder adds its single row.
                return SAVE_OrderPureTable;
            }
            catch (Exception)
            {
                // A null here makes both builders fail as well: their NewRow call throws on the
                // null table and their own catch returns null.
                return null;
            }
        }

        /// <summary>
        /// SYNETEC_NEW_ORDER1 (오더 등록) 프로시저의 파라미터 생성
        /// </summary>
        public static DataTable CreateSaveOrderPureTable(int nC_Code, string sC_Name, string sC_Mobile, string sC_Dept, string sC_Charge, // customer 정보
                                        int nS_CCode, string sS_Name, string sS_Tel, string sS_Dept, string sS_Charge,
                                        string sS_SiDo, string sS_GuGun, string sS_Dong, string sS_Ri,
                                        int nS_LON, int nS_LAT, string sS_Locaton,  // start 정보
                                        int nD_CCode, string sD_Name, string sD_Tel, string sD_Dept, string sD_Charge,
                                        string sD_SiDo, string sD_GuGun, string sD_Dong, string sD_Ri,
                                        int nD_LON, int nD_LAT, string sD_Locaton,  // dt 정보
                                        string sDirectGbn,
                                        double nBasicFee, int nPlusFee, int nMinusFee, int nConnFee, int nTotFee, int nRiderFee = 0, int nRiderCharge = 0, // 차량 정보
                                        string sC_Tel2 = "", string sS_Tel2 = "", string sD_Tel2 = "",
                                        string sNewStatus = "20",  // 접수
                                        string sOrderGbn = "1", string sJukyo = "", string sSmsTelNo = "", string sSmsDeny = "Y", string sOrdMemo = "", string sConnGbn = "N",
                                        string sJustGbn = "N", string sNoCharge = "N", string sShareGbn = "N", double dStDtDist = 0.0, string sFeeGbn = "1",
                                        string sItemType = "", string sAutoDelay = "Y", string sCarKind = "1", string sCarType = "10", string sCarWeight = "",
                                        string sFast = "1", string sDeliverGbn = "1", string sTaxGbn = "N", string sCarTons = null, string sThisDayDeliver = "N",
                                        string sDistFeeGbn = "3", double dDeliverDist = 0.0, double dFinishRate = 0.0, string sTaxType = "1", string s2ShareGbn = "N",
                                        string sMilageType = "1", string sTruckType = "N", int nRiderCode = 0, int nRiderMCode = 0,
                                        string sRiderCcCode = null, string sRiderName = null, string sRiderTel = null,
                                        string sRiderBusiness = null, string sRiderCarNum = null,
                                        string sReserveGbn = "1", string sRsvFreeTime = "", int nReserveFreeDtTime = 0,
                                        string sS_DongCode = "0", string sD_DongCode = "0" // 동코드. 그룹콜 분리 시에만 추가됨 
                                        )
        {
            // Arguments map one-to-one onto columns, and the defaulted parameters supply the usual
            // new-order values, such as status "20", order type "1" and car type "10". Fees arrive
            // as int, except nBasicFee, which is a double. All fees are stored as text, so a basic
            // fee of 12000.0 is written as "12000".
            try
            {
                DataTable SAVE_OrderPureTable = Create_SAVE_OrderPureTable();

                // NewRow only creates a row with the table's schema. The row joins the table
                // through Rows.Add at the end, after every column has been filled.
                DataRow row = SAVE_OrderPureTable.NewRow();
                /// SYNETEC_COMMONALITY (기본)
                row["헤더"] = null;
                row["테일"] = "1";  // 신규 오더
                // 아래는 Synetec MODE Argument 에서 설정

                /// SYNETEC_CUSTOMER (고객)
                row["고객코드"] = nC_Code;
                // Integer codes are stored in string columns as their decimal text, so customer
                // code 1234 becomes "1234".
                row["고객명"] = sC_Name;
                // The phone-kind columns for customer, start and destination are fixed at "1"
                // whatever numbers are passed in.
                row["고객전화구분"] = "1";
                row["고객전화번호"] = sC_Mobile;
                row["고객전화번호2"] = sC_Tel2;
                row["오더부서명"] = sC_Dept;
                row["오더담당명"] = sC_Charge;

                /// SYNETEC_START (출발)
                row["출발지고객코드"] = nS_CCode;
                row["출발지고객"] = sS_Name;
                row["출발지전화구분"] = "1";
                row["출발지전화번호"] = sS_Tel;
                row["출발지전화번호2"] = sS_Tel2;
                row["출발지동"] = sS_Dong;
                row["출발지위치"] = sS_Locaton;
                row["출발지LON"] = nS_LON;
                row["출발지LAT"] = nS_LAT;
                row["출발지동코드"] = sS_DongCode;    // 그룹콜 분리 시에만 추가됨 (기본 0)
                row["출발지시도"] = sS_SiDo;
                row["출발지군구"] = sS_GuGun;
                row["출발지리"] = sS_Ri;
                row["고객부서"] = sS_Dept;
                // The start-side department and contact go into 고객부서 and 고객담당자. The customer's own
                // department and contact went into 오더부서명 and 오더담당명 above.
                row["고객담당자"] = sS_Charge;

                /// SYNETEC_DT (도착)
                row["도착지고객코드"] = nD_CCode;
                row["도착지고객"] = sD_Name;
                row["도착지전화구분"] = "1";
                row["도착지전화번호"] = sD_Tel;
                row["도착지전화번호2"] = sD_Tel2;
                row["도착지동"] = sD_Dong;
                row["도착지위치"] = sD_Locaton;
                row["도착지LON"] = nD_LON;
                row["도착지LAT"] = nD_LAT;
                // Both dong codes default to the text "0" and change only when a caller passes a
                // code.
                row["도착지동코드"] = sD_DongCode;    // 그룹콜 분리 시에만 추가됨 (기본 0)
                row["도착지부서"] = sD_Dept;
                row["도착지담당자"] = sD_Charge;
                row["도착지시도"] = sD_SiDo;
                row["도착지군구"] = sD_GuGun;
                row["도착지리"] = sD_Ri;

                /// SYNETEC_CAR (차량)
                row["기본요금"] = nBasicFee;
                row["추가요금"] = nPlusFee;
                row["할인요금"] = nMinusFee;
                row["탁송료"] = nConnFee;
                row["기사금액"] = nRiderFee;
                row["기사처리비"] = nRiderCharge;
                // The total is stored as given, not computed from the fee columns above, so the
                // caller must pass an nTotFee consistent with them.
                row["합계금액"] = nTotFee;
                row["직접입력구분"] = sDirectGbn;

                /// ORDER (오더)
                row["상태"] = sNewStatus;           // 기본 접수 20
                row["오더구분"] = sOrderGbn;         // 기본  1
                row["메모"] = sJukyo;
                row["SMS"] = sSmsTelNo;
                // By default the SMS number is empty and the refusal flag is "Y".
                row["문자사절"] = sSmsDeny;
                row["오더메모"] = sOrdMemo;
                row["연계"] = sConnGbn;
                row["지정구분"] = sJustGbn;
                row["수수료없음"] = sNoCharge;
                row["공유구분"] = sShareGbn;
                // dStDtDist fills 출도착거리 and dDeliverDist fills 배차거리; with the 0.0 defaults both
                // read "0".
                row["출도착거리"] = dStDtDist;
                row["요금구분"] = sFeeGbn;
                row["물품종류"] = sItemType;
                // Connection, assignment, no-charge and share flags all default to "N", and
                // auto-wait defaults to "Y".
                row["자동대기구분"] = sAutoDelay;

                /// SYNETEC_CAR (차량)
                row["차량종류"] = sCarKind;
                row["차량타입"] = sCarType;
                row["차중량"] = sCarWeight;
                row["긴급구분"] = sFast;
                row["배송구분"] = sDeliverGbn;
                row["계산서발행여부"] = sTaxGbn;
                row["차량톤수"] = sCarTons;

                row["당일택배"] = sThisDayDeliver;
                row["거리요금사용"] = sDistFeeGbn;

                row["배차거리"] = dDeliverDist;
                row["오더처리율"] = dFinishRate;
                row["세금계산서구분"] = sTaxType;
                row["2차공유구분"] = s2ShareGbn;
                // The account and truck codes default to tax type "1", second-share "N", mileage
                // "1" and truck "N".
                row["마일리지구분"] = sMilageType;
                row["트럭구분"] = sTruckType;

                /// SYNETEC_RIDER (기사)
                row["기사코드"] = nRiderCode;
                row["기사회원사코드"] = nRiderMCode;
                row["기사콜센타코드"] = sRiderCcCode;
                row["기사이름"] = sRiderName;
                row["기사전화"] = sRiderTel;
                row["기사사업자번호"] = sRiderBusiness;
                row["차량번호"] = sRiderCarNum;

                // Reservation defaults to kind "1", an empty reservation time and a release time
                // of 0.
                row["예약구분"] = sReserveGbn;
                row["예약시간"] = sRsvFreeTime;
                row["해제시간"] = nReserveFreeDtTime;

                // These values have no parameters: settlement days 0, outside vehicle "N", vehicle
                // count 1 and registration kind "NEW_ORDER1". The update builder sets the first
                // three but leaves 등록구분 DBNull.
                row["인수증정산일수"] = 0;
                row["외부차량여부"] = "N";
                row["차량대수"] = 1;
                row["등록구분"] = "NEW_ORDER1";

                // A new order carries order number 0. Both time columns take the local clock as
                // 14-digit yyyyMMddHHmmss text, so 20:15:00 gives a string ending in 201500.
                row["오더번호"] = 0;
                row["오더시간"] = DateTime.Now.ToString("yyyyMMddHHmmss");
                row["접수일시"] = DateTime.Now.ToString("yyyyMMddHHmmss");

                // After this the table holds exactly one row.
                SAVE_OrderPureTable.Rows.Add(row);

                return SAVE_OrderPureTable;
            }
            catch (Exception)
            {
                // Any failure, from a null schema to a mistyped column name, returns null; a
                // partly filled table is never returned.
                return null;
            }
        }

        /// <summary>
        /// SYNETEC_NEW_ORDER1 (오더 등록) 프로시저의 파라미터 수정
        /// </summary>
        public static DataTable CreateUpdateOrderPureTable(double dSeqNo, int nC_Code, string sC_Name, string sC_Mobile, string sC_Dept, string sC_Charge, // customer 정보
                                        int nS_CCode, string sS_Name, string sS_Tel, string sS_Dept, string sS_Charge,
                                        string sS_SiDo, string sS_GuGun, string sS_Dong, string sS_Ri,
                                        int nS_LON, int nS_LAT, string sS_Locaton,  // start 정보
                                        int nD_CCode, string sD_Name, string sD_Tel, string sD_Dept, string sD_Charge,
                                        string sD_SiDo, string sD_GuGun, string sD_Dong, string sD_Ri,
                                        int nD_LON, int nD_LAT, string sD_Locaton,  // dt 정보
                                        string sDirectGbn,
                                        double nBasicFee, int nPlusFee, int nMinusFee, int nConnFee, int nTotFee, int nRiderFee = 0, int nRiderCharge = 0, // 차량 정보
                                        string sC_Tel2 = "", string sS_Tel2 = "", string sD_Tel2 = "",
                                        string sNewStatus = "20",  // 접수
                                        string sOrderGbn = "1", string sJukyo = "", string sSmsTelNo = "", string sSmsDeny = "Y", string sOrdMemo = "", string sConnGbn = "N",
                                        string sJustGbn = "N", string sNoCharge = "N", string sShareGbn = "N", double dStDtDist = 0.0, string sFeeGbn = "1",
                                        string sItemType = "", string sAutoDelay = "Y", string sCarKind = "1", string sCarType = "10", string sCarWeight = "",
                                        string sFast = "1", string sDeliverGbn = "1", string sTaxGbn = "N", string sCarTons = null, string sThisDayDeliver = "N",
                                        string sDistFeeGbn = "3", double dDeliverDist = 0.0, double dFinishRate = 0.0, string sTaxType = "1", string s2ShareGbn = "N",
                                        string sMilageType = "1", string sTruckType = "N", int nRiderCode = 0, int nRiderMCode = 0,
                                        string sRiderCcCode = null, string sRiderName = null, string sRiderTel = null,
                                        string sRiderBusiness = null, string sRiderCarNum = null,
                                        string sReserveGbn = "1", string sRsvFreeTime = "", int nReserveFreeDtTime = 0,
                                        string sS_DongCode = "0", string sD_DongCode = "0", // 동코드. 그룹콜 분리 시에만 추가됨 
                                        string orderTime = null)
        {
            // Fills the same columns from the same parameters as CreateSaveOrderPureTable, apart
            // from 오더번호, 오더시간, 접수일시 and 등록구분. A column change in one builder needs the same change
            // in the other.
            try
            {
                // Each call starts from a fresh table, so an update row never carries values from
                // an earlier call.
                DataTable SAVE_OrderPureTable = Create_SAVE_OrderPureTable();

                DataRow row = SAVE_OrderPureTable.NewRow();

                /// SYNETEC_COMMONALITY (기본)
                row["헤더"] = null;
                // 테일 stays "1" here, as in the new-order builder.
                row["테일"] = "1";
                // 아래는 Synetec MODE Argument 에서 설정

                /// SYNETEC_CUSTOMER (고객)
                row["고객코드"] = nC_Code;
                row["고객명"] = sC_Name;
                row["고객전화구분"] = "1";
                row["고객전화번호"] = sC_Mobile;
                row["고객전화번호2"] = sC_Tel2;
                row["오더부서명"] = sC_Dept;
                row["오더담당명"] = sC_Charge;

                /// SYNETEC_START (출발)
                row["출발지고객코드"] = nS_CCode;
                row["출발지고객"] = sS_Name;
                row["출발지전화구분"] = "1";
                row["출발지전화번호"] = sS_Tel;
                row["출발지전화번호2"] = sS_Tel2;
                row["출발지동"] = sS_Dong;
                row["출발지위치"] = sS_Locaton;
                row["출발지LON"] = nS_LON;
                row["출발지LAT"] = nS_LAT;
                row["출발지동코드"] = sS_DongCode;    // 그룹콜 분리 시에만 추가됨 (기본 0)
                row["출발지시도"] = sS_SiDo;
                row["출발지군구"] = sS_GuGun;
                row["출발지리"] = sS_Ri;
                row["고객부서"] = sS_Dept;
                row["고객담당자"] = sS_Charge;

                /// SYNETEC_DT (도착)
                row["도착지고객코드"] = nD_CCode;
                row["도착지고객"] = sD_Name;
                row["도착지전화구분"] = "1";
                row["도착지전화번호"] = sD_Tel;
                row["도착지전화번호2"] = sD_Tel2;
                row["도착지동"] = sD_Dong;
                row["도착지위치"] = sD_Locaton;
                row["도착지LON"] = nD_LON;
                row["도착지LAT"] = nD_LAT;
                row["도착지동코드"] = sD_DongCode;    // 그룹콜 분리 시에만 추가됨 (기본 0)
                row["도착지부서"] = sD_Dept;
                row["도착지담당자"] = sD_Charge;
                row["도착지시도"] = sD_SiDo;
                row["도착지군구"] = sD_GuGun;
                row["도착지리"] = sD_Ri;

                /// SYNETEC_CAR (차량)
                row["기본요금"] = nBasicFee;
                row["추가요금"] = nPlusFee;
                row["할인요금"] = nMinusFee;
                row["탁송료"] = nConnFee;
                row["기사금액"] = nRiderFee;
                row["기사처리비"] = nRiderCharge;
                row["합계금액"] = nTotFee;
                row["직접입력구분"] = sDirectGbn;

                /// ORDER (오더)
                row["상태"] = sNewStatus;   // 기본 접수 20
                row["오더구분"] = sOrderGbn;     // 기본  1
                row["메모"] = sJukyo;
                row["SMS"] = sSmsTelNo;
                row["문자사절"] = sSmsDeny;
                row["오더메모"] = sOrdMemo;
                row["연계"] = sConnGbn;
                row["지정구분"] = sJustGbn;
                row["수수료없음"] = sNoCharge;
                row["공유구분"] = sShareGbn;
                row["출도착거리"] = dStDtDist;
                row["요금구분"] = sFeeGbn;
                row["물품종류"] = sItemType;
                row["자동대기구분"] = sAutoDelay;

                /// SYNETEC_CAR (차량)
                row["차량종류"] = sCarKind;
                row["차량타입"] = sCarType;
                row["차중량"] = sCarWeight;
                row["긴급구분"] = sFast;
                row["배송구분"] = sDeliverGbn;
                row["계산서발행여부"] = sTaxGbn;
                row["차량톤수"] = sCarTons;

                row["당일택배"] = sThisDayDeliver;
                row["거리요금사용"] = sDistFeeGbn;

                row["배차거리"] = dDeliverDist;
                row["오더처리율"] = dFinishRate;
                row["세금계산서구분"] = sTaxType;
                row["2차공유구분"] = s2ShareGbn;
                row["마일리지구분"] = sMilageType;
                row["트럭구분"] = sTruckType;

                /// SYNETEC_RIDER (기사)
                row["기사코드"] = nRiderCode;
                row["기사회원사코드"] = nRiderMCode;
                row["기사콜센타코드"] = sRiderCcCode;
                row["기사이름"] = sRiderName;
                row["기사전화"] = sRiderTel;
                row["기사사업자번호"] = sRiderBusiness;
                row["차량번호"] = sRiderCarNum;

                row["예약구분"] = sReserveGbn;
                row["예약시간"] = sRsvFreeTime;
                row["해제시간"] = nReserveFreeDtTime;

                // This builder sets no 등록구분, so that column is DBNull in an update row.
                row["인수증정산일수"] = 0;
                row["외부차량여부"] = "N";
                row["차량대수"] = 1;

                // dSeqNo is a double but is stored as text; a whole value such as 12345.0 becomes
                // "12345", with no decimal part.
                row["오더번호"] = dSeqNo;
                // Without orderTime both time columns stay DBNull rather than taking the clock as
                // a new order does. With it, the same string goes into both columns, so its format
                // is up to the caller.
                if (orderTime != null)
                {
                    row["오더시간"] = orderTime;
                    row["접수일시"] = orderTime;
                }

                SAVE_OrderPureTable.Rows.Add(row);
                return SAVE_OrderPureTable;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
