/*
 * Builds the report for a grid report viewer from HSPR_RefundCollectReport rows, filtered to the
 * logged-in CommID and user code held in the session. The constructor fixes the template, the page
 * names and a custom paper layout. PrintReport opens the common view page, passing the template
 * path and the data URL as query values, and PrintScript writes the viewer script. GetReportData
 * runs the filter, takes the report period from the first returned row, and pairs the rows with a
 * one-row condition table of the office name from Session["Attribute"] and those dates.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dapper;
using Common;
using DBUtility;
using BusinessRule;
using Model;
using Libraries.Web;
using Libraries.Common;
using Libraries.ControlLib;
using DBComTables.HSPR;

namespace ReportSuper
{
	/// <summary>
	/// 工资条-1000
	/// </summary>
	public class SalaryDataReport_1000 : GridReport
	{
        /// <summary>
        /// Each overridden property below is a private field with a plain getter and setter. The
        /// constructor sets the values, and the print and data methods read them.
        /// </summary>
        private string _ReportViewPage = "";
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }


        /// <summary>
        /// Holds the bare page name until PrintReport expands it into the full data URL with its
        /// query.
        /// </summary>
        private string _ReportDataPage = "";
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }


        private string _ReportGrf = "";
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }


        private bool _ToCompress = false;
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }


        private string _LoginCorpId = "";
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }


        private string _ReportName = "";
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }


        private string _Attribute = "";
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        private string _SubReportEvent = "";
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }

        private string _PaperSize = "";
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        private string _PaperName = "";
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }

        private string _PaperWidth = "";
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }

        private string _PaperLength = "";
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }

        private string _PaperOrientation = "";
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }

        private string _PrintDuplex = "";
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        private string _LeftMargin = "";
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }

        private string _RightMargin = "";
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }

        private string _TopMargin = "";
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }

        private string _BottomMargin = "";
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }

        public SalaryDataReport_1000()
        {	
            LoginCorpId = DefaultLoginCorpId;

            ReportViewPage = "ReportViewCommon.aspx";			
            ReportGrf = "SalaryDataReport.grf";
            ReportDataPage = "ReportDataCommon.aspx";
					
            // The order matters: the view URL and the template path are built from the names
            // assigned just above.
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
			
            ToCompress = false;

            // All of these except PaperName become bare JavaScript numbers in PrintScript, so they
            // must remain numeric strings.
            PaperSize="256";PaperName="自定义纸张";PaperWidth="29.7";PaperLength="21";PaperOrientation="1";
            LeftMargin="2.5";RightMargin="2.5";TopMargin="1";BottomMargin="1";
        }

        /// <summary>
        /// 打开Grid统计报表查看页面脚本
        /// </summary>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            StringBuilder strScript = new StringBuilder();
            strScript.Append("<script language=\"javascript\">\r\n");
            strScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            // Values are concatenated without escaping, so quoted ones must not contain a double
            // quote or a line break.
            strScript.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            strScript.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            strScript.Append("CreateReport(\"Report\");\r\n");
            strScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            strScript.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            strScript.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            strScript.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            strScript.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            strScript.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            strScript.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            strScript.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            strScript.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            strScript.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");
            strScript.Append("var IFReport= Report.MyInterface;\r\n");
            strScript.Append("ReportViewer.Report = IFReport;\r\n");
            strScript.Append("ReportViewer.Stop();\r\n");
            strScript.Append("ReportViewer.Start();\r\n");
            strScript.Append("</script>");

            DataPage.Response.Write(strScript.ToString());
        }
        /// <summary>
        /// 打开Grid统计报表查看页面
        /// </summary>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Rewrites ReportDataPage in place, so calling this twice on one instance would prefix
            // and append the query again.
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(this.ReportName) 
                + "&Attribute=" + HttpUtility.UrlEncode(this.Attribute);
            // The data URL, with its own query, is URL-encoded once more to ride as the
            // ReportDataPage value of the view page's query. The result is then JavaScript-encoded
            // for the single-quoted window.open literal.
            string strScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(this.ReportViewUrl + "?ReportName="+HttpUtility.UrlEncode(this.ReportName.ToString())+"&ReportGrf="+HttpUtility.UrlEncode(this.ReportGrf)+"&ReportDataPage="+HttpUtility.UrlEncode(this.ReportDataPage))+"');</script>";
            DataPage.ClientScript.RegisterStartupScript(this.GetType(),"PrintGridReport", strScript);
        }
        /// <summary>
        /// Spells an amount in Chinese capital numerals. For example, 0 becomes "000" and then
        /// 零元零角零分, and a negative value gets 负 in front.
        /// </summary>
        public string GetToZHString(decimal value)
        {
            string s = "";
            string[] vChar = new string[] { "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟" };
            char[] vCharZH= new char[]{'零', '壹', '贰', '叁','肆', '伍', '陆', '柒','捌', '玖' };
            bool boolNegative = value < 0;
            if (boolNegative)
            {
                value = 0 - value;
                s = "负";
            }
            // Rounds to two decimals and removes the point, so the last two digits are always jiao
            // and fen.
            string strTmp = value.ToString("#0.00").Replace(".", string.Empty);
            int len = strTmp.Length - 1;
            for (int i = 0; i <= len; i++)
            {
                // Each digit takes the unit vChar[len - i], counted from 分 at the right, and zeros
                // are spelled out rather than merged. More than 12 integer digits would index past
                // the 14 units and throw.
                s += vCharZH[int.Parse( strTmp[i].ToString())].ToString() + vChar[len - i];
            }
            return s;
        }
        /// <summary>
        /// 取得收款台账各种统计数据
        /// </summary>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Only the first row of the attribute XML is used, and here only its CommName. An
            // empty table throws.
            System.Data.DataTable tblAttribute = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow drAttribute = tblAttribute.Rows[0];

            DataSet dsReport = new DataSet();
            DataTable dtCond = new DataTable();

            string comm = DataPage.Session["LoginCommID"].ToString();
            string user = DataPage.Session["UserCode"].ToString();
            string beginDatetime = "";
            string endDatetime = "";
            long commId;
            // A non-numeric LoginCommID leaves commId at 0, so the filter then matches CommID = 0
            // instead of throwing. Writing the parsed number back keeps the SQL fragment numeric.
            long.TryParse(comm, out commId);
            // Single quotes in UserCode are doubled so that the value stays inside its SQL
            // literal. This fragment is appended as tb.SQLEx.
            string strJoin = "  and CommID = " + commId.ToString() + " and UserCode = '" + user.Replace("'", "''") + "' ";

            TbHSPRRefundCollectReport tb = new TbHSPRRefundCollectReport();
            tb.SQLEx = strJoin;

            dtCond = new BusinessRule.TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString()).HSPR_RefundCollectReport_Filter(ref tb);
            // With no rows, the period stays empty. Otherwise both dates come from the first row
            // and are reformatted as yyyy-MM-dd, which throws if either value cannot be read as a
            // date.
            if (dtCond.Rows.Count > 0)
            { 
                DataRow driCond1 = dtCond.Rows[0];
                beginDatetime = System.Convert.ToDateTime(driCond1["BeginDate"].ToString()).ToString("yyyy-MM-dd");
                endDatetime = System.Convert.ToDateTime(driCond1["EndDate"].ToString()).ToString("yyyy-MM-dd");
            }

            dsReport.Tables.Add(dtCond);
            
            DataTable dtCond1 = new DataTable();
            DataColumn dc = new DataColumn();
            dc.ColumnName = "CommName";
            dc.DataType = System.Type.GetType("System.String");
            dtCond1.Columns.Add(dc);

            dc = new DataColumn();
            dc.ColumnName = "BeginDate";
            dc.DataType = System.Type.GetType("System.String");
            dtCond1.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "EndDate";
            dc.DataType = System.Type.GetType("System.String");
            dtCond1.Columns.Add(dc);

            DataRow driCond = dtCond1.NewRow();
            // CommName must exist in the attribute XML, or this lookup throws.
            driCond["CommName"] = drAttribute["CommName"].ToString();
            driCond["BeginDate"] = beginDatetime.ToString();
            driCond["EndDate"] = endDatetime.ToString();
            dtCond1.Rows.Add(driCond);
            
            DataSet dsCond = new DataSet();
            dsCond.Tables.Add(dtCond1);

            dtCond.Dispose();
            // The filtered rows and the one-row condition table go to GenNodeXmlData as the two
            // datasets, and its string is returned.
            return ReportData.GenNodeXmlData(DataPage, dsReport, dsCond, ToCompress);
            
        }
	}
}
