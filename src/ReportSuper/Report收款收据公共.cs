/*
 * Builds printable cash-receipt pages for one receipt and stores each page through the base
 * report's insert routine. GetReportData unpacks the call parameters from an attribute XML row and
 * hands them to GetReceiveReport. That method loads the receipt header for receipt type "1" or
 * "3", clears the earlier stored report data for the project and user, and merges the detail lines
 * into a working table. It then picks a title by project ID, builds tagged templates holding
 * $Name$ tokens, splits the lines into pages of ten, and for each page has GetPageRow fill the
 * replace and command text before InsertReportReceipt stores it.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using DBUtility;//Please add references
using Libraries;
using BusinessRule;
using DBComTables.Common;
using DBComTables.Charges;

namespace ReportSuper
{
    /// <summary>
    /// Derives from Report and has no state of its own; every value is passed in or read from the
    /// database during a call.
    /// </summary>
    class Report收款收据公共: Report
    {
        #region 构造
        /// <summary>
        /// 构造
        /// </summary>
        public Report收款收据公共()
        { 
        }
        #endregion

        #region 公共表头数据
        /// <summary>
        /// 公共表头数据
        /// </summary>
        public void GetReceiveReport(
            string LoginSQLConnStr,
            string LoginCorpRegionCode, string LoginCommID, string LoginUserCode,
            string strReceID, string strRepType, string strIsComb,string strReceiptType
            )
        {
            // An empty receipt ID or "0" makes the method return without reading or writing
            // anything.
            if (strReceID == "" || strReceID == "0")
            { 
            }
            else
            { 
                #region 变量声明
                //账单备注
                //账单流水号
                //客户ID
                //房间ID
                //收款方式
                //操作员代码
                //操作员名
                //账单日期
                //打印次数
                //客户名称
                //房间号
                string ReceMemo = "";
                string BillsSign = "";
                string CustID = "";
                string RoomID = "";
                string ChargeMode = "";
                string UserCode = "";
                string UserName = "";
                string BillsDate = "";
                string PrintTimes = "";
                string CustName = "";
                string RoomSign = "";
                //付款银行
                //付款账号
                //审核员名
                string BillBankName = "";
                string BankAccount = "";
                string AuditUserName = "";
                //定额余额（月余额或预交金）
                decimal LastPerSurplus = 0, ThisPerSurplus = 0;
                //本次实收金额
                decimal ThisPaidAmount=0;
                //累计预交金余额
                //本次回冲金额
                //本次结余预交金额
                decimal LastSumPrecAmount = 0, OffsetPrecAmount = 0, ThisSumPrecAmount = 0, VPrecAmount = 0;
                //本次结余金额
                decimal SurplusAmount=0;
                decimal ThisSurplusAmount = 0;
                decimal SumRepPrecAmount;
                SumRepPrecAmount = 0;

                long iUseRepID;
                iUseRepID = 0;

                int  IsDelete = 0;



                decimal dSumPaid_NotRepaired = 0;//未冲销金额
                decimal dSumPaid_NotRepaired_check = 0;//上期未返盖章收据标识
                //打印的产权人
                string renderCustName = "";
                //退款原因
                string referReason = "";
                #endregion

                // Project and region names are looked up once and reused in the title text and the
                // seal line.
                string CommName = AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID),LoginSQLConnStr);
                string corpRegionName = AppGlobal.GetCorpRegionCode(LoginCorpRegionCode, LoginSQLConnStr);
                string printDate = "";

                long AppReceID = AppGlobal.StrToLong(strReceID);
                int commID = AppGlobal.StrToInt(LoginCommID);

                
                int limitCount = AppGlobal.LimitCount;

                // Only receipt types "1" and "3" select a source table. Type "3" reads the
                // advance-fee receipt table and later gets a different title.
                DataTable dt_Receipt = null;
                if (strReceiptType == "1")
                {
                    TbHSPRFeesReceipts tbFeesReceipts = new TbHSPRFeesReceipts();
                    tbFeesReceipts.ReceID = AppReceID;
                    dt_Receipt = (new TWBusinRule(LoginSQLConnStr)).HSPR_FeesReceipts_Base_Filter(ref tbFeesReceipts);
                }
                else if (strReceiptType == "3")
                {
                    TbHSPRAdvanceFeesReceipts tbFeesReceipts = new TbHSPRAdvanceFeesReceipts();
                    tbFeesReceipts.ReceID = AppReceID;
                    dt_Receipt = (new TWBusinRule(LoginSQLConnStr)).HSPR_AdvanceFeesReceipts_Base_Filter(ref tbFeesReceipts);
                }
                
                // With no matching receipt every header field keeps its default of "" or 0, yet
                // the detail lines are still loaded and printed.
                if (dt_Receipt.Rows.Count > 0)
                {
                    DataRow drReceipt = dt_Receipt.Rows[0];
                    ReceMemo = drReceipt["ReceMemo"].ToString();
                    BillsSign = drReceipt["BillsSign"].ToString();
                    CustID = drReceipt["CustID"].ToString();
                    RoomID = drReceipt["RoomID"].ToString();
                    ChargeMode = drReceipt["ChargeMode"].ToString();
                    UserCode = drReceipt["UserCode"].ToString();
                    UserName = drReceipt["UserName"].ToString();
                    BillsDate = drReceipt["BillsDate"].ToString();
                    PrintTimes = drReceipt["PrintTimes"].ToString();
                    CustName = drReceipt["CustName"].ToString();
                    RoomSign = drReceipt["RoomSign"].ToString();
                    AuditUserName = drReceipt["AuditUserName"].ToString();
                    LastPerSurplus = AppGlobal.StrToDec(drReceipt["PerSurplus"].ToString());
                    renderCustName = drReceipt["RenderCustName"].ToString();
                    // When the receipt has no separate payer name, the customer name is printed in
                    // its place.
                    if (renderCustName == "")
                        renderCustName = CustName;

                    SurplusAmount = AppGlobal.StrToDec(drReceipt["SurplusAmount"].ToString());
                    iUseRepID = AppGlobal.StrToLong(drReceipt["UseRepID"].ToString());
                    ThisSumPrecAmount = AppGlobal.StrToDec(drReceipt["PrecAmount"].ToString());

                    LoadOldSumPrecAmount(AppReceID, LoginSQLConnStr);
                    IsDelete = AppGlobal.StrToInt(drReceipt["IsDelete"].ToString());
                    BillBankName = drReceipt["BillBankName"].ToString();
                    BankAccount = drReceipt["BankAccount"].ToString();
                    referReason = drReceipt["ReferReason"].ToString();
                    printDate = AppGlobal.StrToDate(drReceipt["BillsDate"].ToString()).ToString("yyyy-MM-dd hh:mm:ss");
                }
                // Falls back to the logged-in user when the receipt row gives no operator code or
                // no row was found.
                if (UserCode == "")
                { 
                    UserCode=LoginUserCode;

                }
                dt_Receipt.Dispose();

                // Runs before any InsertReportReceipt call in the page loop below, so the delete
                // for this project and user always comes before the new pages are stored.
                new TWBusinRule(LoginSQLConnStr).Report_Receipt_Base_DeleteMain(commID, LoginUserCode);
                DataTable dt_New = CreDataTableTemp();
                DataTable dtDetail = (new TWBusinRule(LoginSQLConnStr))
                    .HSPR_New_FeesReceipts_DetailFilter(commID, AppReceID, AppGlobal.StrToInt(strReceiptType));
                // Both builders are passed to CombRows as empty strings.
                StringBuilder strItemID = new StringBuilder("");
                StringBuilder strChargeMan = new StringBuilder("");
                // CombRows fills dt_New with the merged detail lines according to strIsComb, and
                // returns through ref the paid total, the two unoffset-amount figures and this
                // period's fixed surplus that the page loop uses.
                CombRows(dtDetail, strIsComb, LoginCommID, strItemID.ToString(),strChargeMan.ToString(), ref dt_New, 
                    ref ThisPaidAmount, ref dSumPaid_NotRepaired_check, ref ThisPerSurplus, ref dSumPaid_NotRepaired, LoginSQLConnStr);
                dtDetail.Dispose();
                string RepHead = "";
                // For type "1" the title is chosen by exact project ID or by its first four
                // characters, checked in this order; the fallback prefixes the region and project
                // names. Other types keep an empty title. LoginCommID must have at least four
                // characters whenever a prefix test is reached, since Substring(0, 4) throws on
                // shorter text.
                if (strReceiptType == "1")
                {
                    if (LoginCommID == "128602")
                    {
                        RepHead = "示例甲物业项目专用收据";
                    }
                    else if (LoginCommID.Substring(0, 4) == "1220")
                    {
                        RepHead = "示例乙物业公司财务专用收据";
                    }
                    else if (LoginCommID == "142001")
                    {
                        RepHead = "示例丙物业服务中心收据";
                    }
                    else if (LoginCommID.Substring(0, 4) == "1295")
                    {
                        RepHead = CommName + "项目专用收据";
                    }
                    else
                    {
                        RepHead = corpRegionName + CommName + "项目专用收据";
                    }
                }
                else if (strReceiptType == "3")
                {
                    RepHead = corpRegionName + CommName + "项目专用收据(垫付)";
                }
                // The offset advance amount is loaded after the title and is used in the page loop
                // to derive the previous advance balance.
                OffsetPrecAmount = LoadPreAmount(AppReceID, LoginSQLConnStr);

                //获取收费方式
                string theChargeMode = LoadChargeMode(AppReceID, LoginSQLConnStr);
                // A charge mode read for this receipt overrides the one from the receipt row; an
                // empty result keeps the row's value.
                if (theChargeMode != "")
                {
                    ChargeMode = theChargeMode;
                }

                int iPrintTimes = AppGlobal.StrToInt(PrintTimes);
                string strPrintHis = "";
                int PrintPageNum = 1;
                // History is loaded only for receipts printed more than once; otherwise
                // strPrintHis stays empty.
                if (iPrintTimes > 1)
                {
                    //获取打印历史
                    //该报表对于所有项目打印历史数据保存方式：以流水号和项目ID为条件进行获取打印历史数据
                    strPrintHis = GetPrintHis(AppReceID, commID, BillsSign, iPrintTimes, PrintPageNum, LoginSQLConnStr);
                }

                // Ceiling division of the merged lines into pages of ten rows: 20 lines give 2
                // pages, 25 give 3, and 0 give 0, in which case the loop stores nothing.
                int intPage = 0;
                int RowPerPage = 10;
                if ((dt_New.Rows.Count) % RowPerPage == 0)
                {
                    intPage = (dt_New.Rows.Count) / RowPerPage;
                }
                else
                {
                    intPage = (dt_New.Rows.Count) / RowPerPage + 1;

                }

                StringBuilder lstFixedReplace = new StringBuilder("");
                // Two project IDs get a fixed heading that ignores RepHead; all others keep the
                // $RepHead$ token.
                if (commID == 121003)
                {
                    lstFixedReplace.Append("<head>示例丁物业分公司专用收据</head>");
                }
                else if (commID == 126704)
                {
                    lstFixedReplace.Append("<head>示例戊商业物业项目专用收据</head>");
                }
                else
                {
                    lstFixedReplace.Append("<head>$RepHead$</head>");
                }

                lstFixedReplace.Append("<yqr>客户名称:$CustName$</yqr>");
                //票据日期
                lstFixedReplace.Append("<skrq>$F_BillsDate$</skrq>");
                // The page-of-total suffix is added only when the receipt spans more than one
                // page, for example "No.$BillsSign$($Page$/$Multiples$)" on a three-page receipt.
                if (intPage == 1)
                {
                    lstFixedReplace.Append("<pjh>No.$BillsSign$</pjh>");
                }
                else
                {
                    lstFixedReplace.Append("<pjh>No.$BillsSign$($Page$/$Multiples$)</pjh>");
                }

                // The two arrays pair by index, so "dybh" takes RoomSign and "bz" takes Memo. Both
                // hold ten entries and must stay the same length and order.
                string[] Rep_strLedger = new string[] { "dybh", "fymc", "fyqj", "qd", "zd", "yl", "dj", "znj", "je", "bz" };
                string[] Data_strLedger = new string[] { "RoomSign", "CostName", "YearMonth", "BeginNum", "EndNum", "Amount", "Stand", "LateFeeAmount", "TotalAmount", "Memo" };

                // The same token appears twice for due, waived and paid amounts, once per tag, so
                // each total prints in two places.
                StringBuilder lstFixedReplaceFour = new StringBuilder("");
                lstFixedReplaceFour.Append("<dxys>$SumDueAmount$</dxys>");
                lstFixedReplaceFour.Append("<xxys>$SumDueAmount$</xxys>");
                lstFixedReplaceFour.Append("<dxcx>$SumWaivAmount$</dxcx>");
                lstFixedReplaceFour.Append("<xxcx>$SumWaivAmount$</xxcx>");
                lstFixedReplaceFour.Append("<dxss>$PaidAmount$</dxss>");
                lstFixedReplaceFour.Append("<xxss>$PaidAmount$</xxss>");
                lstFixedReplaceFour.Append("<scyjye>$LastSumPrecAmount$</scyjye>");
                lstFixedReplaceFour.Append("<bccd>$OffsetPrecAmount$</bccd>");
                lstFixedReplaceFour.Append("<bcyjye>$ThisSumPrecAmount$</bcyjye>");
                lstFixedReplaceFour.Append("<scjzye>$LastPerSurplus$</scjzye>");
                lstFixedReplaceFour.Append("<bcjz>$ThisPerSurplus$</bcjz>");
                lstFixedReplaceFour.Append("<bcjzye>$SurplusAmount$</bcjzye>");
                lstFixedReplaceFour.Append("<skfs>$ChargeMode$</skfs>");
                lstFixedReplaceFour.Append("<fkyh>$BankName$</fkyh>");
                lstFixedReplaceFour.Append("<zh>$BankAccount$</zh>");
                // The project name is written directly into the tag rather than through a token,
                // so it is XML-escaped so that characters such as "&" or "<" do not break the
                // tagged text.
                if (LoginCommID.Substring(0, 4) == "1300")
                {
                    lstFixedReplaceFour.Append("<lk>收款单位:" + System.Security.SecurityElement.Escape(CommName) + "（盖章）</lk>");
                }

                StringBuilder lstFixedReplaceFive = new StringBuilder("");
                lstFixedReplaceFive.Append("<zbz>$ReceMemo$</zbz>");
                lstFixedReplaceFive.Append("<skr>$UserName$</skr>");
                lstFixedReplaceFive.Append("<sksj>收款时间:$BillsDate$</sksj>");

                // One project gets an empty payer tag; all others print the payer name.
                if (commID != 126703)
                {
                    lstFixedReplaceFive.Append("<jkr2>$RenderCustName$</jkr2>");
                }
                else
                {
                    lstFixedReplaceFive.Append("<jkr2></jkr2>");
                }

                // The derived figures below do not depend on CurPage, so every page receives the
                // same totals.
                for (int CurPage = 0; CurPage < intPage; CurPage++)
                {
                    StringBuilder Lstreplace = new StringBuilder("");
                    StringBuilder Lstcommand = new StringBuilder("");
                    // Worked example: ThisSumPrecAmount 500 and OffsetPrecAmount 200 give a
                    // previous advance balance of 300; SurplusAmount 80 and LastPerSurplus 30 give
                    // 50 for this period.
                    SumRepPrecAmount = dSumPaid_NotRepaired_check + ThisPerSurplus + LastPerSurplus;
                    VPrecAmount = ThisPaidAmount + ThisPerSurplus;
                    LastSumPrecAmount = ThisSumPrecAmount - OffsetPrecAmount;
                    ThisSurplusAmount = SurplusAmount - LastPerSurplus;
                    decimal SumPrecAmount = ThisSumPrecAmount;
                    decimal OffsetPrecAmountPrint = OffsetPrecAmount;
                    decimal LastSumPrecAmountPrint = LastSumPrecAmount;
                    decimal LastPerSurplusPrint = LastPerSurplus;

                    // GetPageRow fills Lstreplace and Lstcommand for the current page from dt_New
                    // and the values and templates passed here. The final argument is passed as
                    // true.
                    GetPageRow
                        (
                        dt_New,
                        intPage,
                        CurPage,
                        RowPerPage,
                        ref Lstreplace,
                        ref Lstcommand,
                        RepHead,
                        CommName,
                        CustName,
                        RoomSign,
                        BillsDate,
                        BillsSign, VPrecAmount, SumRepPrecAmount,
                        dSumPaid_NotRepaired,
                        SumPrecAmount, OffsetPrecAmountPrint, LastSumPrecAmountPrint, ThisSurplusAmount,
                        LastPerSurplusPrint, SurplusAmount, ChargeMode, BillBankName, BankAccount,
                        ReceMemo, UserName, renderCustName, referReason, AuditUserName,
                        strPrintHis, iPrintTimes, IsDelete, commID, 
                        lstFixedReplace.ToString(),
                        lstFixedReplaceFour.ToString(), lstFixedReplaceFive.ToString(),
                        Rep_strLedger, Data_strLedger,
                        true
                        );
                    // For a first print the command asks for height 0 at row 23 of the page block,
                    // stepping 24 rows per page: row 23 for page 0, row 47 for page 1.
                    if (iPrintTimes == 1)
                    {
                        int rownum = 23 + CurPage * 24;
                        Lstcommand.Append("<COMMAND> SetRowHeight " + rownum + ",0</COMMAND>");
                    }
                    // On every page except the last, rows 15 to 17 of that page's 24-row block get
                    // height 0; $RowNum$ is left as a token in the command text.
                    if (intPage > 1)
                    {
                        if (CurPage + 1 < intPage)
                        {
                            Lstcommand.Append("<COMMAND>SetRowHeight (15+(24* $RowNum$)),0</COMMAND>");
                            Lstcommand.Append("<COMMAND>SetRowHeight (16+(24* $RowNum$)),0</COMMAND>");
                            Lstcommand.Append("<COMMAND>SetRowHeight (17+(24* $RowNum$)),0</COMMAND>");

                        }
                    }

                    // Projects with these two ID prefixes get a logo image command at row 1 of
                    // each page block.
                    if (LoginCommID.Substring(0, 4) == "1258")
                        Lstcommand.Append("<COMMAND>InsertCellImage ( 1 + $RowNum$ * 24),2,\"../images/logo_hj01.jpg\",402</COMMAND>");

                    if (LoginCommID.Substring(0, 4) == "1302")
                        Lstcommand.Append("<COMMAND>InsertCellImage ( 1 + $RowNum$ * 24),2,\"../images/logo_hw01.jpg\",402</COMMAND>");

                    // Stores one page per loop pass with its own replace and command text, so a
                    // three-page receipt is stored three times under the same bill number.
                    InsertReportReceipt(commID, BillsDate, CustID, RoomID, LoginUserCode, BillsSign, Lstreplace.ToString(), Lstcommand.ToString(), LoginSQLConnStr);

                }
            }

        }
        #endregion

        #region 收集报表数据
        /// <summary>
        /// 收集报表数据
        /// </summary>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            // Always returns an empty string; the receipt pages exist only as the rows that
            // GetReceiveReport stores.
            string DataValue = "";

            // The copy of the first table is disposed without being read; Ds must still contain at
            // least one table or this line throws.
            DataTable dt = Ds.Tables[0].Copy();  //参数1
            DataTable dtParameter = XmlToDatatTable(Attribute);
            // An attribute that parses to no rows skips the receipt entirely. Otherwise every
            // parameter column named below must exist in the first row.
            if (dtParameter.Rows.Count > 0)
            {
                DataRow drParameter = dtParameter.Rows[0];

                GetReceiveReport(drParameter["LoginSQLConnStr"].ToString(), 
                    drParameter["LoginCorpRegionCode"].ToString(), drParameter["LoginCommID"].ToString(),
                    drParameter["LoginUserCode"].ToString(), drParameter["strReceID"].ToString(),
                    drParameter["strRepType"].ToString(), drParameter["strIsComb"].ToString(),
                    drParameter["strReceiptType"].ToString());
                
            }

            dt.Dispose();
            return DataValue;
        }
        #endregion
    }
}
