/*
 * Produces the data for a printable receipt of prepaid-cost entries and saves it as a pre-receipt
 * print record. GetReportData reads the login values from the first row parsed out of Attribute
 * and calls GetPreReceiveReport, passing user name before user code to match that method's
 * parameter order. GetPreReceiveReport loads the undeleted detail rows of one receipt and writes
 * one <ROW> element: up to five padded line slots, totals, payment details and a print note. It
 * inserts the result with HSPR_Report_PreReceipt_Insert, and GetReportData always returns an empty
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
	class Report预交收款收据公共: Report
	{
		public Report预交收款收据公共()
		{
	
		}

		/// <summary>
		/// An empty or "0" receipt ID returns at once. The parameter order is user name then user
		/// code, the reverse of the refund receipt class. Once rows are found, LoginCommID is
		/// always cut with Substring(0, 4), so it must be at least four characters long.
		/// </summary>
		public void GetPreReceiveReport(string LoginSQLConnStr, string LoginCorpRegionCode, string LoginCommID, string LoginUserName, string LoginUserCode, string strReceID)
		{
			if (strReceID == "" || strReceID == "0")
			{
				return;
			}
			string sql = "";
			string strTag = "";
			int intCommID = AppGlobal.StrToInt(LoginCommID);
			long lngReceID = AppGlobal.StrToLong(strReceID);
			// Keeps only rows for this community and receipt that are not deleted and whose
			// SourceType is 0 or NULL.
			sql += " and CommID = " + intCommID + " and ReceID = " + lngReceID + " and IsDelete = 0 and isnull(SourceType,0) = 0 ";
			StringBuilder sbRowData = new StringBuilder("");
			StringBuilder sbCommandData = new StringBuilder("");


			TbHSPRPreCostsDetail tbPreCostsDetail = new TbHSPRPreCostsDetail();
			tbPreCostsDetail.SQLEx = sql;
			
			DataTable dt = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_PreCostsDetail_Base_Filter(ref tbPreCostsDetail);
			int num = 0;
			decimal Amount = 0;
			if (dt.Rows.Count > 0)
			{
				int intPrintTimes = AppGlobal.StrToInt(dt.Rows[0]["PrintTimes"].ToString());

				//报表数据生成
				string strCommName = AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr);
				string strCorpName = AppGlobal.GetCorpRegionCode(LoginCorpRegionCode, LoginSQLConnStr);
				sbRowData.Append("<ROW>");

				// The dw title depends on the community. Listed IDs get fixed names, and IDs
				// starting 1329 get the region name plus an extra xqmc tag. IDs starting 1295 get
				// the community name alone, and all others get region plus community.
				if (LoginCommID == "124105" || LoginCommID == "124106" || LoginCommID == "124107")
				{
                    sbRowData.Append("<dw>样例丙号公司" + System.Security.SecurityElement.Escape(strCommName) + "专用收据</dw>");
				}
				else if (LoginCommID == "121902" || LoginCommID == "121903")
				{
                    sbRowData.Append("<dw>样例乙号公司" + System.Security.SecurityElement.Escape(strCommName) + "专用收据</dw>");
				}
				else if (LoginCommID == "128602")
				{
					sbRowData.Append("<dw>样例甲号公司样例花园项目专用收据</dw>");
				}
				else if (LoginCommID.Substring(0, 4) == "1329")
				{
					sbRowData.Append("<dw>" + System.Security.SecurityElement.Escape(strCorpName) + "专用收据</dw>");
					sbRowData.Append("<xqmc>小区名称:" + System.Security.SecurityElement.Escape(strCommName) + "</xqmc>");
				}
                else if (LoginCommID.Substring(0, 4) == "1295" )
                {
                    sbRowData.Append("<dw>" + System.Security.SecurityElement.Escape(strCommName) + "项目专用收据</dw>");
                }
                else
                {
                    sbRowData.Append("<dw>" + System.Security.SecurityElement.Escape(strCorpName) + System.Security.SecurityElement.Escape(strCommName) + "项目专用收据</dw>");
                }

				if (LoginCommID.Substring(0, 4) == "1227")
				{
				sbRowData.Append("<yqr>" + System.Security.SecurityElement.Escape(strCommName) + " " + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "(" + System.Security.SecurityElement.Escape(dt.Rows[0]["RoomSign"].ToString()) + ")" + "</yqr>");

                    
				}

                else if (LoginCommID == "130602")
                {
                    sbRowData.Append("<yqr>(" + System.Security.SecurityElement.Escape(strCommName) + ")" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "</yqr>");
                }
                else
                {
                    sbRowData.Append("<yqr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["CustName"].ToString()) + "(" + System.Security.SecurityElement.Escape(dt.Rows[0]["RoomSign"].ToString()) + ")" + "</yqr>");
                }

				sbRowData.Append("<nyr>" + AppGlobal.StrToDate(dt.Rows[0]["PrecDate"].ToString()).ToString("yyyy年MM月dd日") + "</nyr>");

                if (LoginCommID == "130602")
                {
                    sbRowData.Append("<fph></fph>");
                }
                else
                {
                    sbRowData.Append("<fph>" + System.Security.SecurityElement.Escape(dt.Rows[0]["BillsSign"].ToString()) + "</fph>");
                }


				// Only communities whose ID starts with 1258 get a command, an image insert; for
				// all others CommandData is saved empty.
				if (LoginCommID.Substring(0, 4) == "1258")
				{
					sbCommandData.Append("<COMMAND>InsertCellImage 1,2,\"../images/logo_hj01.jpg\",402</COMMAND>");
				}

				int intAccountWay = 0;
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					num += 1;
					strTag = "fymc" + num.ToString();

					// An empty RepCostNames prints the fixed text 全部费用 instead.
					if (dt.Rows[i]["RepCostNames"].ToString() != "")
					{
						sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(dt.Rows[i]["RepCostNames"].ToString()) + "</" + strTag + ">");
					}
					else
					{
						sbRowData.Append("<" + strTag + ">全部费用</" + strTag + ">");
					}

					strTag = "zy" + num.ToString();
					string strMemo = "";
					// The summary starts with a label only for the PreCosts or PreRefund account
					// ways and then adds PrecMemo with tabs removed. For any other way, only the
					// memo is shown.
					intAccountWay = AppGlobal.StrToInt(dt.Rows[i]["AccountWay"].ToString());
					if (intAccountWay == (int)TWAccountWay.PreCosts) { strMemo += "预交收款"; }
					if (intAccountWay == (int)TWAccountWay.PreRefund) { strMemo += "预交余额退款"; }
					if (dt.Rows[i]["PrecMemo"].ToString().Replace("\t", "") != "")
					{
						strMemo += dt.Rows[i]["PrecMemo"].ToString().Replace("\t", "");
					}
					sbRowData.Append("<" + strTag + ">" + System.Security.SecurityElement.Escape(strMemo) + "</" + strTag + ">");

					strTag = "je" + num.ToString();
					decimal dcAmount = AppGlobal.StrToDec(dt.Rows[i]["PrecAmount"].ToString());
					// Negative amounts are flipped so refunds print as positive; for example, rows
					// of -200 and 50 write 200 and 50 and sum to 250.
					if (dcAmount < 0)
					{
						dcAmount = -1 * dcAmount;
					}
					sbRowData.Append("<" + strTag + ">" + dcAmount + "</" + strTag + ">");
					Amount += dcAmount;
				}

				// Pads empty slots up to five; with five or more rows, no padding is written.
				for (int j = num + 1; j <= 5; j++)
				{
					strTag = "fymc" + j.ToString();
					sbRowData.Append("<" + strTag + "></" + strTag + ">");

					strTag = "zy" + j.ToString();
					sbRowData.Append("<" + strTag + "></" + strTag + ">");


					strTag = "je" + j.ToString();
					sbRowData.Append("<" + strTag + "></" + strTag + ">");

				}

				// Both total tags carry the same absolute sum, written as a plain decimal string.
				sbRowData.Append("<dxje>" + Amount + "</dxje>");
				sbRowData.Append("<xxje>" + Amount + "</xxje>");
				string strChargeMode;//支付方式
				// A non-empty result from LoadPrecChargeMode replaces the first row's ChargeMode.
				string strMode = LoadPrecChargeMode(lngReceID, LoginSQLConnStr);//多种支付方式
				if (strMode != "")
				{
					strChargeMode = strMode;//多种支付方式
				}
				else
				{
					strChargeMode = dt.Rows[0]["ChargeMode"].ToString();//单种支付方式
				}
				string strBank;
				strBank = "付款方式：" + strChargeMode + "；付款银行：" + dt.Rows[0]["BankName"].ToString() + "；帐号：" + dt.Rows[0]["BankAccount"].ToString();
				sbRowData.Append("<bz>" + System.Security.SecurityElement.Escape(strBank) + "</bz>");
				sbRowData.Append("<bz1>" + System.Security.SecurityElement.Escape(dt.Rows[0]["ReceMemo"].ToString()) + "</bz1>");
				sbRowData.Append("<skr>" + System.Security.SecurityElement.Escape(dt.Rows[0]["UserName"].ToString()) + "</skr>");


				//软件提示
				string strPrint = "";
				// intAccountWay still holds the last row's value from the loop, so that row alone
				// decides the label. Any other account way leaves the note without a time.
				if (intAccountWay == (int)TWAccountWay.PreCosts){strPrint = "收款时间:" + dt.Rows[0]["PrecDate"].ToString();}
				if (intAccountWay == (int)TWAccountWay.PreRefund) { strPrint = "退款时间:" + dt.Rows[0]["PrecDate"].ToString(); }
     


				// Reprint notes appear only when PrintTimes is above 1; for example, 2 adds
				// "第2次打印…" with the reprinting user and the current time.
				if (intPrintTimes > 1)
				{
                    strPrint += " 第" + intPrintTimes.ToString() + "次打印，请避免重复做帐。补打人：" + LoginUserName + "　" + System.DateTime.Now.ToString();
				}
				sbRowData.Append("<cs>" + strPrint + "</cs>");

				
				sbRowData.Append("</ROW>");



				//自打印记录的保存
				TbReportPreReceipt tbPreReport = new TbReportPreReceipt();
				tbPreReport.CommID = AppGlobal.StrToInt(LoginCommID);
				// The record's print date is today's date, not the receipt date, and IsEmpty is
				// set to -1.
				tbPreReport.PrintDate = System.DateTime.Now.ToString("yyyy-MM-dd");
				tbPreReport.UserCode = LoginUserCode;
				tbPreReport.IsEmpty = -1;
				tbPreReport.BillsSign = dt.Rows[0]["BillsSign"].ToString();
				tbPreReport.Rowdata = sbRowData.ToString();
				tbPreReport.CommandData = sbCommandData.ToString();
				new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_Report_PreReceipt_Insert(ref tbPreReport);

			
			}
		}

		/// <summary>
		/// Uses only the first row of the table parsed from Attribute. A missing column makes the
		/// row indexer throw, and an empty table does nothing.
		/// </summary>
		public override string GetReportData(System.Data.DataSet Ds, string Attribute)
		{
			string StrError = "";

			DataTable dt = Ds.Tables[0].Copy();
			DataTable dts = XmlToDatatTable(Attribute);
			if (dts.Rows.Count > 0)
			{
				DataRow dtr = dts.Rows[0];

				GetPreReceiveReport(dtr["LoginSQLConnStr"].ToString(), dtr["LoginCorpRegionCode"].ToString(), dtr["LoginCommID"].ToString(),
					dtr["LoginUserName"].ToString(), dtr["LoginUserCode"].ToString(), dtr["strReceID"].ToString());
			}
			dt.Dispose();

			return StrError;
		}

	}

}
