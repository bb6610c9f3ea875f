/*
 * Produces reward and punishment statistics for a grid report viewer. The constructor fixes the
 * template, the page names and a wide custom paper layout. PrintReport opens the common view page,
 * passing the template path and the data URL as query values, and PrintScript writes the viewer
 * script. GetReportData reads CommID and the date range from the XML in Session["Attribute"] and
 * passes them, with the connection string, to RewardPunishmentStatistics for the detail table. It
 * pairs that table with a one-row condition table holding the office name and the dates as
 * entered. RCC pivots rows keyed by department and category into one row per department, with a
 * column group per category and a final totals row.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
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
    public partial class RewardPunishmentStatistics_1000 : GridReport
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
        /// Holds the bare page name until PrintReport turns it into the full data URL.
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

        public RewardPunishmentStatistics_1000()
        {	
            LoginCorpId = DefaultLoginCorpId;

            ReportViewPage = "ReportViewCommon.aspx";			
            ReportGrf = "RewardPunishmentStatistics.grf";
            ReportDataPage = "ReportDataCommon.aspx";
					
            // This must follow the assignment of ReportViewPage, and the next line must follow the
            // assignment of the file name: both prefix inherited URLs onto the values just set.
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
			
            ToCompress = false;

            // Every value except PaperName is emitted as a bare JavaScript number, so each must
            // stay numeric. Here the width, 50.7, is larger than the length, 21.
            PaperSize="256";PaperName="自定义纸张";PaperWidth="50.7";PaperLength="21";PaperOrientation="1";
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
            // These values are placed inside double quotes without escaping, so they must not
            // contain a double quote or a line break.
            strScript.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            strScript.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            strScript.Append("CreateReport(\"Report\");\r\n");
            strScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // The paper settings are applied after both loads and before the viewer is given the
            // report and restarted.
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
            // Rewrites ReportDataPage in place, so a second call on the same instance would prefix
            // the URL and append the query again.
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(this.ReportName) 
                + "&Attribute=" + HttpUtility.UrlEncode(this.Attribute);
            // The data URL carries its own query, so it is URL-encoded again to travel as the
            // single ReportDataPage value of the view page's query, next to ReportName and the
            // full template path. The whole URL is then JavaScript-encoded for the single-quoted
            // literal.
            string strScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(this.ReportViewUrl + "?ReportName="+HttpUtility.UrlEncode(this.ReportName.ToString())+"&ReportGrf="+HttpUtility.UrlEncode(this.ReportGrf)+"&ReportDataPage="+HttpUtility.UrlEncode(this.ReportDataPage))+"');</script>";
            // If a script with the same type and key is registered again in the same request, only
            // the first one is kept.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(),"PrintGridReport", strScript);
        }
        /// <summary>
        /// Spells an amount in Chinese capital numerals, one digit and one unit at a time, with 负
        /// in front of negative values. For example, -3.2 becomes "320" and then 负叁元贰角零分.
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
            // Rounds to two decimals and removes the point, so the final two digits are always
            // jiao and fen.
            string strTmp = value.ToString("#0.00").Replace(".", string.Empty);
            int len = strTmp.Length - 1;
            for (int i = 0; i <= len; i++)
            {
                // The unit for digit i is vChar[len - i], counted from 分 at the right. Zeros keep
                // their units, so 100.50 gives 壹佰零拾零元伍角零分. With only 14 units, a value with more
                // than 12 integer digits indexes past vChar and throws.
                s += vCharZH[int.Parse( strTmp[i].ToString())].ToString() + vChar[len - i];
            }
            return s;
        }
        /// <summary>
        /// 取得奖惩统计数据
        /// </summary>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Only the first row of the attribute XML is read. An empty table or a missing session
            // value throws.
            System.Data.DataTable tblAttribute = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow drAttribute = tblAttribute.Rows[0];

            DataSet dsReport = new DataSet();
            DataTable dtCond = new DataTable();

            // Any of these three columns missing from the attribute XML becomes an empty string
            // rather than an error.
            string strComm = tblAttribute.Columns.Contains("CommID") ? drAttribute["CommID"].ToString() : "";
            string beginDate = tblAttribute.Columns.Contains("BeginDate") ? drAttribute["BeginDate"].ToString() : "";
            string endDate = tblAttribute.Columns.Contains("EndDate") ? drAttribute["EndDate"].ToString() : "";
            //查询区条件(未选管理处取全部，未选期间不限)
            dtCond = RewardPunishmentStatistics(strComm, beginDate == "" ? "1900/01/01" : beginDate, endDate == "" ? "2100/01/01" : endDate, DataPage.Session["LoginSQLConnStr"].ToString());

            string comm = DataPage.Session["LoginCommID"].ToString();
            string user = DataPage.Session["UserCode"].ToString();
            string beginDatetime = beginDate;
            string endDatetime = endDate;

            if (dtCond.Rows.Count > 0)
            { 
                DataRow driCond1 = dtCond.Rows[0];
            }

            // The statistics table is the only detail table handed to the viewer.
            dsReport.Tables.Add(dtCond);
            
            DataTable dtCond1 = new DataTable();
            DataColumn dc = new DataColumn();
            
            //查询区条件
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
            // CommName is read without a Columns.Contains check, so the attribute XML must carry
            // it even when the other columns are absent.
            driCond["CommName"] = drAttribute["CommName"].ToString();
            driCond["BeginDate"] = beginDatetime.ToString();
            driCond["EndDate"] = endDatetime.ToString();
            dtCond1.Rows.Add(driCond);
            
            DataSet dsCond = new DataSet();
            dsCond.Tables.Add(dtCond1);

            dtCond.Dispose();
            // The statistics rows and the one-row condition table go to GenNodeXmlData as the two
            // datasets.
            return ReportData.GenNodeXmlData(DataPage, dsReport, dsCond, ToCompress);
            
        }

        /// <summary>
        /// Pivots statistics rows into one row per department. Take the source rows (A, 嘉奖, 2
        /// people, 100), (A, 罚款, 1, 50) and (B, 嘉奖, 3, 300). The categories number as 嘉奖=1 and
        /// 罚款=2. Row A gets 2/100 and 1/50. Row B gets 3/300 and keeps the defaults in group 2. The
        /// 合计 row gets 5/400 and 1/50.
        /// </summary>
        private DataTable RCC(DataTable _outDataSource)
        {
            // Distinct category names, in view order, fix the numbering: the n-th category fills
            // the columns whose names end in n.
            DataTable dtKind = _outDataSource.DefaultView.ToTable(true, new string[] { "DictionaryName" });//类别

            DataTable dtReport = new DataTable();
            DataColumn col = new DataColumn();
            col.ColumnName = "部门名称";
            col.Caption = "";
            dtReport.Columns.Add(col);
            System.Text.StringBuilder strTmp = new System.Text.StringBuilder();
            int nTmpl = 0;
            
            foreach (DataRow drKind in dtKind.Rows)
            {
                nTmpl++;
                col = new DataColumn();
                col.DataType = typeof(System.String);
                col.ColumnName = "奖惩类别" + nTmpl.ToString();
                // The name column is a string, so the default 0 is stored as "0". A department
                // with no rows for a category keeps "0" as the name and zero as the count and
                // amount.
                col.DefaultValue = 0;
                dtReport.Columns.Add(col);
                col = new DataColumn();
                col.DataType = typeof(System.Int32);
                col.ColumnName = "奖惩人次" + nTmpl.ToString();
                col.Caption = "ToBaseValue";
                col.DefaultValue = 0;
                dtReport.Columns.Add(col);
                col = new DataColumn();
                col.DataType = typeof(System.Decimal);
                col.ColumnName = "奖惩金额" + nTmpl.ToString();
                col.Caption = "ManCount";
                col.DefaultValue = 0;
                dtReport.Columns.Add(col);
            }
            // Four per-department subtotal columns follow all the category groups, so their
            // position depends on the number of categories.
            col = new DataColumn();
            col.DataType = typeof(System.Int32);
            col.ColumnName = "奖励人次小计";
            col.DefaultValue = 0;
            dtReport.Columns.Add(col);
            col = new DataColumn();
            col.DataType = typeof(System.Decimal);
            col.ColumnName = "奖励金额小计";
            col.DefaultValue = 0;
            dtReport.Columns.Add(col);
            col = new DataColumn();
            col.DataType = typeof(System.Int32);
            col.ColumnName = "处罚人次小计";
            col.DefaultValue = 0;
            dtReport.Columns.Add(col);
            col = new DataColumn();
            col.DataType = typeof(System.Decimal);
            col.ColumnName = "处罚金额小计";
            col.DefaultValue = 0;
            dtReport.Columns.Add(col);

            // One output row is built per distinct RoleName, in view order.
            DataTable dtDep = _outDataSource.DefaultView.ToTable(true, new string[] { "RoleName" });
            foreach (DataRow drDep in dtDep.Rows)
            {
                DataRow drRptNew = dtReport.NewRow();
                drRptNew["部门名称"] = drDep["RoleName"].ToString();
                int i = 0;
                DataRow[] DRs;
                foreach (DataRow drKind2 in dtKind.Rows)
                { 
                    i++;
                    // Quotes are doubled so that the names stay inside the Select filter literals.
                    // Only the first match is used, so the source should hold one row per
                    // department and category.
                    DRs = _outDataSource.Select("RoleName='" + drDep["RoleName"]?.ToString().Replace("'", "''") + "' and DictionaryName='" + drKind2["DictionaryName"]?.ToString().Replace("'", "''") + "'");
                    if (DRs.Length > 0)
                    {                        
                        drRptNew["奖惩类别" + i.ToString()] = drKind2["DictionaryName"];
                        drRptNew["奖惩人次" + i.ToString()] = DRs[0]["ManCount"];
                        drRptNew["奖惩金额" + i.ToString()] = DRs[0]["ToBaseValue"];
                    }
                }
                // The department subtotals come from that department's first source row, in any
                // category.
                DRs = _outDataSource.Select("RoleName='" + drDep["RoleName"].ToString().Replace("'", "''") + "'");
                if (DRs.Length > 0)
                {
                    drRptNew["奖励人次小计"] = DRs[0]["AddMan"];
                    drRptNew["奖励金额小计"] = DRs[0]["AddStatistics"];
                    drRptNew["处罚人次小计"] = DRs[0]["ReduceMan"];
                    drRptNew["处罚金额小计"] = DRs[0]["ReduceStatistics"];
                }
                dtReport.Rows.Add(drRptNew);
            }
            
            //最后加上合计行
            DataRow dr1 = dtReport.NewRow();
            dr1["部门名称"] = "合计";
            int j = 0;
            decimal toalMan = 0;
            decimal totalMoney = 0;
            foreach (DataRow row in dtKind.Rows)
            {
                j++;
                DataRow[] DRs = _outDataSource.Select("DictionaryName='" + row["DictionaryName"]?.ToString().Replace("'", "''") + "'");  
                // Sums only the department rows whose name column for category j holds that
                // category, which skips rows left at the default. In the example, group 1 totals 5
                // people and 400.
                toalMan = System.Convert.ToInt32(dtReport.Compute("sum(奖惩人次"+ j.ToString()+")", "奖惩类别" + j.ToString()+"='" + row["DictionaryName"]?.ToString().Replace("'", "''") + "'"));    //求出具体某个单位的合计数
                totalMoney = System.Convert.ToDecimal(dtReport.Compute("sum(奖惩金额" + j.ToString() + ")", "奖惩类别" + j.ToString() + "='" + row["DictionaryName"]?.ToString().Replace("'", "''") + "'"));
                
                if (DRs.Length > 0)
                {
                    dr1["奖惩类别" + j.ToString()] = row["DictionaryName"];
                    dr1["奖惩人次" + j.ToString()] = toalMan;
                    dr1["奖惩金额" + j.ToString()] = totalMoney;
                }
            }
            
            // The grand subtotals come from the first source row's ...To columns, so every row
            // must carry these totals and the source must not be empty, or Rows[0] throws.
            dr1["奖励人次小计"] = _outDataSource.Rows[0]["AddManTo"];
            dr1["奖励金额小计"] = _outDataSource.Rows[0]["AddStatisticsTo"];

            dr1["处罚人次小计"] = _outDataSource.Rows[0]["ReduceManTo"];
            dr1["处罚金额小计"] = _outDataSource.Rows[0]["ReduceStatisticsTo"];

            dtReport.Rows.Add(dr1);
            return dtReport; 
	
        }

    }
}
