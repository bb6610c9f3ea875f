/*
 * Produces the data for a printable refund voucher of prepaid-cost entries and saves it as a
 * pre-receipt print record. GetReportData passes the login values from the first parsed Attribute
 * row to GetPreRefundReceiveReport. That method loads the receipt's undeleted detail rows with
 * AccountWay 8 and looks up one audited refund record matching the first row. It then writes a
 * single <ROW> element with one numbered line group per row, totals, signer names and a print
 * note, and stores it through HSPR_Report_PreReceipt_Insert; GetReportData always returns an empty
 * string.
 */
using System;
using System.Text;
using System.Web;
using System.Data;


using BusinessRule;
using TypeRule;
using DBComTables.Facility;
using DBComTables.Enterprise;
using DBComTables.Charges;
using DBComTables.Users;
using DBComTables.Bases;
using DBComTables.Payment;

using Model.Charges;
using DBUtility;


namespace ReportSuper
{
    class Report预交退款凭据公共 : Report
    {
        public Report预交退款凭据公共()
		{
	
		}

        /// <summary>
        /// Returns at once for an empty or "0" receipt ID, and does nothing when no rows match.
        /// Once rows exist, LoginCommID is always cut with Substring(0, 4), so it must be at least
        /// four characters long. The parameter order is user name before user code.
        /// </summary>
        public void GetPreRefundReceiveReport(string LoginSQLConnStr, string LoginCorpRegionCode, string LoginCommID, string LoginUserName, string LoginUserCode, string strReceID)
        {
            if (strReceID == "" || strReceID == "0")
            {
                return;
            }
            string sql = "";
            string strTag = "";
            StringBuilder sbRowData = new StringBuilder("");
            StringBuilder sbCommandData = new StringBuilder("");

            int intCommID = AppGlobal.StrToInt(LoginCommID);
            long lngReceID = AppGlobal.StrToLong(strReceID);

            // AccountWay is fixed at 8 here, while the prepaid receipt query has no AccountWay
            // condition.
            sql += " and CommID = " + intCommID + " and ReceID = " + lngReceID + " and IsDelete = 0 and AccountWay = 8 ";

            TbHSPRPreCostsDetail tbPreCostsDetail = new TbHSPRPreCostsDetail();
            tbPreCostsDetail.SQLEx = sql;

            DataTable dt = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_PreCostsDetail_Base_Filter(ref tbPreCostsDetail);
            if (dt.Rows.Count > 0)
            {
                int num = 0;
                int intPrintTimes = AppGlobal.StrToInt(dt.Rows[0]["PrintTimes"].ToString());

                //报表数据生成
                string strCommName = AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr);
                string strCorpName = AppGlobal.GetCorpRegionCode(LoginCorpRegionCode, LoginSQLConnStr);
                sbRowData.Append("<ROW>");
                string strAuditMemo = "";
                string strUserName = "";

                // The audit lookup uses the first row's PrecID and RefundPrecAmount as written by
                // ToString, so it matches an audited, undeleted record with that exact sub-amount.
                // That record's memo and auditor then serve every line.
                string subsql = " and PrecID = " + dt.Rows[0]["PrecID"].ToString() + " and IsAudit = 1 and IsDelete = 0 and SubAmount = " + dt.Rows[0]["RefundPrecAmount"].ToString() + " ";
                TbHSPRPrecRefundAudit tbPrecRefundAudit = new TbHSPRPrecRefundAudit();
                tbPrecRefundAudit.SQLEx = subsql;
                DataTable dt1 = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_PrecRefundAudit_Filter(ref tbPrecRefundAudit);
                decimal Amount = 0;
                // With no matching audit record, the memo and auditor stay empty strings, so tkbz
                // and shr print blank.
                if (dt1.Rows.Count > 0)
                {
                    DataRow dr = dt1.Rows[0];
                    strAuditMemo = dr["SubMemo"].ToString();
                    strUserName = dr["AuditUserName"].ToString();
                }

                if (LoginCommID == "128602")
                {
                    sbRowData.Append("<gsmc>样例甲号公司</gsmc>");
                }
                else if (LoginCommID == "124105" || LoginCommID == "124106" || LoginCommID == "124107")
                {
                    sbRowData.Append("<gsmc>样例丙号公司</gsmc>");
                }
                else
                {
                    sbRowData.Append("<gsmc>" + System.Security.SecurityElement.Escape(strCorpName) + "</gsmc>");
                }


                // IDs starting with 1329 skip xqmc here and get it below with a 小区名称: label,
                // together with a dw title that other communities never receive.
                if (LoginCommID.Substring(0, 4) != "1329") { sbRowData.Append("<xqmc>" + System.Security.SecurityElement.Escape(strCommName) + "</xqmc>"); }

                if (LoginCommID == "130602")
                {
                    sbRowData.Append("<yqr>(" + System.Security.SecurityElement.Escape(strCommName) + ")" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "</yqr>");
                }
                else
                {
                    sbRowData.Append("<yqr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "</yqr>");
                }

                if (LoginCommID.Substring(0, 4) == "1329")
                {
                    sbRowData.Append("<dw>" + System.Security.SecurityElement.Escape(strCorpName) + "专用票据</dw>");
                    sbRowData.Append("<xqmc>小区名称:" + System.Security.SecurityElement.Escape(strCommName) + "</xqmc>");
                }

                sbRowData.Append("<nyr>" + AppGlobal.StrToDate(dt.Rows[0]["PrecDate"].ToString()).ToString("yyyy-MM-dd") + "</nyr>");

                if (LoginCommID == "130602")
                {
                    sbRowData.Append("<fph></fph>");
                }
                else
                {
                    sbRowData.Append("<fph>" + System.Security.SecurityElement.Escape(dt.Rows[0]["BillsSign"].ToString()) + "</fph>");
                }

                Amount = 0;
                // Each row writes a line group suffixed with its 1-based position. Unlike the
                // refund receipt, there is no padding to six slots, so only as many groups appear
                // as there are rows.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    num += 1;
                    string strFeesStateDate = "";
                    string strFeesEndDate = "";

                    strTag = "dybh" + num.ToString();
                    sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["RoomSign"].ToString()) + "</" + strTag + ">");

                    strTag = "fymc" + num.ToString();

                    if (dt.Rows[i]["RepCostNames"].ToString() != "")
                    {
                        sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["RepCostNames"].ToString()) + "</" + strTag + ">");
                    }
                    else
                    {
                        sbRowData.Append("<" + strTag + ">全部费用</" + strTag + ">");
                    }

                    // Blank period dates stay empty, which leaves just the newline separator in
                    // fyqj when both are missing.
                    if (dt.Rows[i]["FeesStateDate"].ToString() != "")
                    {
                        strFeesStateDate = AppGlobal.StrToDate(dt.Rows[i]["FeesStateDate"].ToString()).ToString("yyyy-MM-dd");
                    }
                    if (dt.Rows[i]["FeesEndDate"].ToString() != "")
                    {
                        strFeesEndDate = AppGlobal.StrToDate(dt.Rows[i]["FeesEndDate"].ToString()).ToString("yyyy-MM-dd");
                    }

                    strTag = "fyqj" + num.ToString();
                    sbRowData.Append("<" + strTag + ">" + strFeesStateDate + "\n" + strFeesEndDate + "</" + strTag + ">");

                    strTag = "sksj" + num.ToString();
                    // The sksj and skje slots take PrecDate and RefundPrecAmount, and skph is
                    // always written empty.
                    sbRowData.Append("<" + strTag + ">" + AppGlobal.StrToDate(dt.Rows[i]["PrecDate"].ToString()).ToString("yyyy-MM-dd") + "</" + strTag + ">");

                    strTag = "skje" + num.ToString();
                    sbRowData.Append("<" + strTag + ">" + dt.Rows[i]["RefundPrecAmount"].ToString() + "</" + strTag + ">");

                    strTag = "skph" + num.ToString();
                    sbRowData.Append("<" + strTag + "></" + strTag + ">");

                    strTag = "tkje" + num.ToString();
                    // Negative PrecAmount values are flipped before summing; for example, rows of
                    // -100 and -30 write 100 and 30 and give a total of 130.
                    decimal dcAmount = AppGlobal.StrToDec(dt.Rows[i]["PrecAmount"].ToString());
                    if (dcAmount < 0)
                    {
                        dcAmount = -1 * dcAmount;
                    }
                    sbRowData.Append("<" + strTag + ">" + dcAmount + "</" + strTag + ">");
                    Amount += dcAmount;


                    strTag = "tkbz" + num.ToString();
                    sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(strAuditMemo) + "</" + strTag + ">");


                }

                // All four total tags carry that summed absolute amount, unlike the refund
                // receipt, which copies one stored total.
                sbRowData.Append("<ytdx>" + Amount + "</ytdx>");
                sbRowData.Append("<ytxx>" + Amount + "</ytxx>");
                sbRowData.Append("<stdx>" + Amount + "</stdx>");
                sbRowData.Append("<stxx>" + Amount + "</stxx>");
                sbRowData.Append("<zjmc>身份证</zjmc>");
                sbRowData.Append("<zjhm>" + System.Security.SecurityElement.Escape(dt.Rows[0]["DrawIdentityCard"].ToString()) + "</zjhm>");
                sbRowData.Append("<bz>" + System.Security.SecurityElement.Escape(dt.Rows[0]["PrecMemo"].ToString().Trim().Replace("&nbsp;", "")) + "</bz>");
                // jbr and skr both take UserName from the first row.
                sbRowData.Append("<jbr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["UserName"].ToString()) + "</jbr>");
                sbRowData.Append("<shr>" + System.Security.SecurityElement.Escape(strUserName) + "</shr>");

                string strPrint = "";


                sbRowData.Append("<skr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["UserName"].ToString()) + "</skr>");
                // The reprint note is built first and then overwritten when PrintTimes reads
                // exactly "1". A value of 3 gives " 第3次打印…" with a leading space, 1 gives "退款时间:"
                // plus PrecDate, and 0 leaves cs empty.
                if (intPrintTimes > 1)
                {
                    strPrint = strPrint + " 第" + intPrintTimes.ToString() + "次打印，请避免重复做帐。补打人：" + LoginUserName + "　" + System.DateTime.Now.ToString();
                }

                if (dt.Rows[0]["PrintTimes"].ToString() == "1")
                {
                    strPrint = "退款时间:" + dt.Rows[0]["PrecDate"].ToString();
                }
                sbRowData.Append("<cs>" + strPrint + "</cs>");


                sbRowData.Append("</ROW>");


                //自打印记录的保存
                TbReportPreReceipt tbPreReport = new TbReportPreReceipt();
                tbPreReport.CommID = AppGlobal.StrToInt(LoginCommID);

                // As in the prepaid receipt, the record uses today's date as its print date and
                // IsEmpty -1. CommandData is empty because nothing is appended to sbCommandData in
                // this method.
                tbPreReport.PrintDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                tbPreReport.UserCode = LoginUserCode;
                tbPreReport.IsEmpty = -1;
                tbPreReport.CommandData = sbCommandData.ToString();


                tbPreReport.BillsSign = dt.Rows[0]["BillsSign"].ToString();
                tbPreReport.Rowdata = sbRowData.ToString();

                new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_Report_PreReceipt_Insert(ref tbPreReport);

            }


        }

		/// <summary>
		/// Only the first row of the parsed Attribute table is used; an empty table means nothing
		/// is built or saved. A missing column makes the row indexer throw.
		/// </summary>
		public override string GetReportData(System.Data.DataSet Ds, string Attribute)
		{
			string StrError = "";

			DataTable dt = Ds.Tables[0].Copy();
			DataTable dts = XmlToDatatTable(Attribute);
			if (dts.Rows.Count > 0)
			{
				DataRow dtr = dts.Rows[0];

				GetPreRefundReceiveReport(dtr["LoginSQLConnStr"].ToString(), dtr["LoginCorpRegionCode"].ToString(), dtr["LoginCommID"].ToString(),
					dtr["LoginUserName"].ToString(), dtr["LoginUserCode"].ToString(), dtr["strReceID"].ToString());
			}
			dt.Dispose();

			return StrError;
		}

	}

}
