/*
 * Produces the data for a printable refund receipt and saves it as a print record. GetReportData
 * takes the login values from the first row of the table that XmlToDatatTable builds from
 * Attribute and passes them to GetRefundReceiveReport. That method loads the refund receipt lines
 * for one community and receipt, writes them as a single <ROW> XML element of short tags, and
 * inserts the result through Report_Receipt_Base_Insert. The built XML reaches the caller only
 * through that saved record; GetReportData itself returns an empty string.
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
	class Report退款凭据公共: Report
	{
		public Report退款凭据公共()
		{
	
		}

		/// <summary>
		/// Does nothing when the filter finds no rows: no XML is built and no record is saved.
		/// Header, totals and signer fields come from the first row, and each returned row adds one
		/// numbered group of line tags. When LoginCommID matches none of the exact IDs tested
		/// below, it must have at least four characters, or Substring(0, 4) throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void GetRefundReceiveReport(string LoginSQLConnStr,string LoginCorpRegionCode,string LoginCommID, string LoginUserCode,string LoginUserName,string strReceID)
		{
			int intCommID = AppGlobal.StrToInt(LoginCommID);
			long lngReceID = AppGlobal.StrToLong(strReceID);
			// The IDs are parsed to numbers first, so only the numeric results of StrToInt and
			// StrToLong enter this fragment. The fragment is then handed to the filter through
			// SQLEx.
			string sql = " and CommID = " + intCommID + " and ReceID = " + lngReceID + " ";
			StringBuilder sbRowData = new StringBuilder("");
			// Nothing is appended to this builder in this method, so the saved record's
			// CommandData is always an empty string.
			StringBuilder sbCommandData = new StringBuilder("");


			string strCommName = AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr);
			string strCorpName = AppGlobal.GetCorpRegionCode(LoginCorpRegionCode, LoginSQLConnStr);

			TbHSPRRefundFeesReceipts tbRefundFeesReceipts = new TbHSPRRefundFeesReceipts();
			tbRefundFeesReceipts.SQLEx = sql;
			
			DataTable dt = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_RefundFeesReceipts_Filter(ref tbRefundFeesReceipts);
			if (dt.Rows.Count > 0)
			{
				int intPrintTime = AppGlobal.StrToInt(dt.Rows[0]["PrintTime"].ToString());

				//报表数据生成
				sbRowData.Append("<ROW>");

				// The company tag depends on the community ID. Listed IDs get a fixed name, and
				// IDs starting with 1380 or 1295 get an empty tag. All others get the escaped
				// region name from GetCorpRegionCode.
				if (LoginCommID == "128602")
				{
					sbRowData.Append("<gsmc>样例甲号公司</gsmc>");
				}
				else if (LoginCommID == "121902" || LoginCommID == "121903")
				{
					sbRowData.Append("<gsmc>样例乙号公司</gsmc>");
				}
				else if (LoginCommID == "124105" || LoginCommID == "124106" || LoginCommID =="124107")
				{
					sbRowData.Append("<gsmc>样例丙号公司</gsmc>");
				}
				else if (LoginCommID == "142001")
				{
					sbRowData.Append("<gsmc>样例丁号站</gsmc>");
				}
                else if (LoginCommID.Substring(0,4) == "1380" || LoginCommID.Substring(0, 4) == "1295")
                {
                    sbRowData.Append("<gsmc></gsmc>");
                }
				else
				{
                    // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with
                    // entities, so database text cannot break the XML structure.
                    sbRowData.Append("<gsmc>" + System.Security.SecurityElement.Escape(strCorpName) + "</gsmc>");
				}

				sbRowData.Append("<xqmc>" + System.Security.SecurityElement.Escape(strCommName) + "</xqmc>");

                // Community 130602 puts the community name in parentheses before the payer name
                // and, further down, leaves the bill number empty.
                if (LoginCommID == "130602")
                {
                    sbRowData.Append("<yqr>(" + System.Security.SecurityElement.Escape(strCommName) + ")" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "</yqr>");
                }
                else
                {
                    sbRowData.Append("<yqr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "</yqr>");
                }
                sbRowData.Append("<nyr>" + AppGlobal.StrToDate(dt.Rows[0]["RefundDate"].ToString()).ToString("yyyy-MM-dd") + "</nyr>");

                if (LoginCommID == "130602")
                {
                    sbRowData.Append("<fph></fph>");
                }
                else
                {
                    sbRowData.Append("<fph>" + System.Security.SecurityElement.Escape(dt.Rows[0]["RefundBillSnum"].ToString()) + "</fph>");
                }

				int num = 0;
				string strTag = "";
                string strFeesStateDate = "";
                string strFeesEndDate = "";

				// Each row becomes eight tags whose names end in its 1-based position, so the
				// second row writes dybh2, fymc2 and so on up to tkbz2.
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					num += 1;
					strFeesStateDate = "";
					strFeesEndDate = "";

					strTag = "dybh" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["RoomSign"].ToString()) + "</" + strTag + ">");

					strTag = "fymc" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["CostName"].ToString()) + "</" + strTag + ">");

					strTag = "fyqj" + num.ToString();
                    // Blank dates stay empty. The period tag holds the start and end separated by
                    // a newline, so a missing end leaves just the start followed by a line break.
                    if (dt.Rows[i]["FeesStateDate"].ToString() != "")
                    {
                        strFeesStateDate = AppGlobal.StrToDate(dt.Rows[i]["FeesStateDate"].ToString()).ToString("yyyy-MM-dd");
                    }
                    if (dt.Rows[i]["FeesEndDate"].ToString() != "")
                    {
                        strFeesEndDate = AppGlobal.StrToDate(dt.Rows[i]["FeesEndDate"].ToString()).ToString("yyyy-MM-dd");
                    }
                    
                    sbRowData.Append("<" + strTag + ">" + strFeesStateDate + "\n" + strFeesEndDate + "</" + strTag + ">");

					strTag = "sksj" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + AppGlobal.StrToDate(dt.Rows[i]["ChargeDate"].ToString()).ToString("yyyy-MM-dd") + "</" + strTag + ">");

					strTag = "skje" + num.ToString();
					// Amounts are written with their default ToString, without escaping or fixed
					// formatting.
					sbRowData.Append("<" + strTag + ">" + dt.Rows[i]["ChargeAllAmount"].ToString() + "</" + strTag + ">");

					strTag = "skph" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["BillsSign"].ToString()) + "</" + strTag + ">");

					strTag = "tkje" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + dt.Rows[i]["RefundAllAmount"].ToString() + "</" + strTag + ">");

					strTag = "tkbz" + num.ToString();
					sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["RefundMemo"].ToString()) + "</" + strTag + ">");

				}

				// Pads with empty tag groups up to slot six; for example, with four rows, slots 5
				// and 6 are emitted empty. With more than six rows no padding happens, and tags
				// numbered beyond 6 are still written.
				if (dt.Rows.Count < 6)
				{
					for (int j = num + 1; j <= 6; j++)
					{
						strTag = "dybh" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "fymc" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "fyqj" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "sksj" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "skje" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "skph" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "tkje" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

						strTag = "tkbz" + j.ToString();
						sbRowData.Append("<" + strTag + "></" + strTag + ">");

					}
				}

				// All four total tags take RefundAmount from the first row; the per-line refund
				// amounts are not summed.
				sbRowData.Append("<ytdx>" + dt.Rows[0]["RefundAmount"].ToString() + "</ytdx>");
				sbRowData.Append("<ytxx>" + dt.Rows[0]["RefundAmount"].ToString() + "</ytxx>");
				sbRowData.Append("<stdx>" + dt.Rows[0]["RefundAmount"].ToString() + "</stdx>");
				sbRowData.Append("<stxx>" + dt.Rows[0]["RefundAmount"].ToString() + "</stxx>");
				sbRowData.Append("<zjmc>身份证</zjmc>");
				sbRowData.Append("<zjhm>" + System.Security.SecurityElement.Escape(dt.Rows[0]["PaperCode"].ToString()) + "</zjhm>");
				// Memo, mode and name fields are trimmed, and the literal text &nbsp; is removed
				// before escaping.
				sbRowData.Append("<bz>" + System.Security.SecurityElement.Escape(dt.Rows[0]["Memo"].ToString().Trim().Replace("&nbsp;", "")) + "</bz>");
				sbRowData.Append("<tkfs>" + System.Security.SecurityElement.Escape(dt.Rows[0]["ReFundMode"].ToString().Trim().Replace("&nbsp;", "")) + "</tkfs>");
				sbRowData.Append("<shr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["AuditUserName"].ToString().Trim().Replace("&nbsp;", "")) + "</shr>");
				sbRowData.Append("<jbr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["UserName"].ToString().Trim().Replace("&nbsp;", "")) + "</jbr>");


				//软件提示
				string strPrint = "退款时间:" + dt.Rows[0]["RefundDate"].ToString();
				// A PrintTime of exactly "1" shows only the refund time. Any other value adds the
				// print count, the reprinting user and the current time; for example, PrintTime 3
				// adds "第3次打印…". Convert.ToInt32 throws if PrintTime is empty or not a whole
				// number.
				if (dt.Rows[0]["PrintTime"].ToString() == "1")
				{
					strPrint = "退款时间:" + dt.Rows[0]["RefundDate"].ToString();
				}
				else
				{
					int intTime = Convert.ToInt32(dt.Rows[0]["PrintTime"].ToString());
					strPrint = strPrint + " 第" + intTime.ToString() + "次打印，请避免重复做帐。";
					strPrint += "补打人：" + LoginUserName + "　" + System.DateTime.Now.ToString();
				}
				sbRowData.Append("<cs>" + strPrint + "</cs>");

				sbRowData.Append("</ROW>");

				//自打印记录的保存
				TbReportReceipt tbReport = new TbReportReceipt();
				// The print record takes the customer, room and bill number from the first row and
				// uses RefundDate as its print date. It sets PrintTimes to 1 and RepID to 0.
				tbReport.CommID = AppGlobal.StrToInt(LoginCommID);
				tbReport.RepID = 0;
				tbReport.PrintDate = dt.Rows[0]["RefundDate"].ToString();
				tbReport.CustID = AppGlobal.StrToLong(dt.Rows[0]["CustID"].ToString());
				tbReport.RoomID = AppGlobal.StrToLong(dt.Rows[0]["RoomID"].ToString());
				tbReport.PrintTimes = 1;
				tbReport.UserCode = LoginUserCode;
				tbReport.BillsSign = dt.Rows[0]["RefundBillSnum"].ToString();
				tbReport.Rowdata = sbRowData.ToString();
				tbReport.CommandData = sbCommandData.ToString();
				new BusinessRule.TWBusinRule(LoginSQLConnStr).Report_Receipt_Base_Insert(ref tbReport);



			}
		}

		/// <summary>
		/// Only the first row of the parsed Attribute table is used; when the table has no rows,
		/// nothing is built or saved. Each column name read here must exist in that table, or the
		/// row indexer throws.
		/// </summary>
		public override string GetReportData(System.Data.DataSet Ds, string Attribute)
		{
			string StrError = "";

			DataTable dt = Ds.Tables[0].Copy();
			DataTable dts = XmlToDatatTable(Attribute);
			if (dts.Rows.Count > 0)
			{
				DataRow dtr = dts.Rows[0];

				GetRefundReceiveReport(dtr["LoginSQLConnStr"].ToString(), dtr["LoginCorpRegionCode"].ToString(), dtr["LoginCommID"].ToString(),
					dtr["LoginUserCode"].ToString(), dtr["LoginUserName"].ToString(), dtr["strReceID"].ToString());
			}
			dt.Dispose();

			return StrError;
		}

	}

}
