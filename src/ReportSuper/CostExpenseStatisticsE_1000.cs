/*
 * Configures a printable expense-statistics grid report that takes all of its data from
 * CostExpenseStatistics_1000 and differs only in the template file it loads. The constructor sets
 * the page names, the template path and the paper layout. PrintReport registers a startup script
 * that opens the data page, passing the report name and Attribute in its query string. PrintScript
 * writes a script that loads the template and the data into a viewer. GetReportData hands the
 * Attribute to a new CostExpenseStatistics_1000 and returns that object's result unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using BusinessRule;
using Libraries;
using System.Xml.Schema;
using System.Linq;
using DBUtility;

namespace ReportSuper
{
    /// <summary>
    /// 费用统计
    /// </summary>
    public class CostExpenseStatisticsE_1000 : GridReport
    {
        #region 私有字段
        private string _ReportViewPage = "";//报表查看WEB页
        private string _ReportDataPage = "";//报表数据WEB页
        private string _ReportGrf = "";//报表模板
        /// <summary>
        /// GetReportData here does not read this flag, because the delegated instance uses its own,
        /// which its constructor sets to false.
        /// </summary>
        private bool _ToCompress = false;//数据是否压缩
        private string _LoginCorpId = "";//用户企业ID
        private string _ReportName = "";//报表名称
        private string _Attribute = "";//报表参数
        private string _SubReportEvent = "";//子报表参数
        private string _PaperSize = "";//纸张种类
        private string _PaperName = "";//纸张名称
        private string _PaperWidth = "";//纸张宽度
        private string _PaperLength = "";//纸张长度
        private string _PaperOrientation = "";//打印方向
        private string _PrintDuplex = "";//是否双面打印
        private string _LeftMargin = "";//左边距
        private string _RightMargin = "";//右边距
        private string _TopMargin = "";//上边距
        private string _BottomMargin = "";//下边距
        #endregion

        #region 增加属性

        /// <summary>
        /// 报表查看WEB页
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        /// <summary>
        /// 报表数据WEB页
        /// </summary>
        public override string ReportDataPage
        {
            // After construction this holds only the page name. PrintReport replaces it with the
            // full URL and query string, so any read after PrintReport sees the built URL.
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }

        /// <summary>
        /// 报表模板
        /// </summary>
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }


        /// <summary>
        /// 数据是否压缩
        /// </summary>
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }

        /// <summary>
        /// 用户企业ID
        /// </summary>
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }

        /// <summary>
        /// 报表名称
        /// </summary>
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }


        /// <summary>
        /// 报表参数
        /// </summary>
        public override string Attribute
        {
            // XML parameter text that GetReportData passes unchanged to the delegated report,
            // which reads Year and CommId from the first row.
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        /// <summary>
        /// 子报表参数
        /// </summary>
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }

        /// <summary>
        /// 纸张种类
        /// </summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        /// <summary>
        /// 纸张名称
        /// </summary>
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }

        /// <summary>
        /// 纸张宽度
        /// </summary>
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }


        /// <summary>
        /// 纸张长度
        /// </summary>
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }

        /// <summary>
        /// 打印方向
        /// </summary>
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }

        /// <summary>
        /// 是否双面打印
        /// </summary>
        public override string PrintDuplex
        {
            // The constructor never assigns this, so it stays empty, and PrintScript does not emit
            // it.
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        /// <summary>
        /// 左边距
        /// </summary>
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }

        /// <summary>
        /// 右边距
        /// </summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }

        /// <summary>
        /// 上边距
        /// </summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }

        /// <summary>
        /// 下边距
        /// </summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public CostExpenseStatisticsE_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Cm_CostExpenseStatisticsE.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            // Appends the page name to the value ReportViewUrl already holds rather than replacing
            // it.
            ReportViewUrl += ReportViewPage;
            // Must run after the bare file name is assigned. It adds the ReportGrfUrl prefix,
            // turning the name into the path that PrintScript loads.
            ReportGrf = ReportGrfUrl + ReportGrf;

            ToCompress = false;
            // PrintScript writes these layout values into the viewer script as bare literals, so
            // they must stay valid numeric text. Only PaperName is quoted there.
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperLength = "48";
            PaperWidth = "29.7";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";
        }

        /// <summary>
        /// 输出预览报表的脚本
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            StringBuilder strScript = new StringBuilder();
            strScript.Append("<script language=\"javascript\">\r\n");
            strScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            strScript.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The data URL comes from Data_1.ToString(), not from ReportDataPage, so the URL built
            // by PrintReport has no effect on the preview.
            strScript.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
            // The order matters in the generated script: template and data are loaded into Report,
            // the design paper settings are applied, and only then is the report given to
            // ReportViewer and the viewer stopped and restarted.
            strScript.Append("CreateReport(\"Report\");\r\n");
            strScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            strScript.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            strScript.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            strScript.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            strScript.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            strScript.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            strScript.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            strScript.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            strScript.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            strScript.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            strScript.Append("var IFReport= Report.MyInterface;\r\n");
            strScript.Append("ReportViewer.Report = IFReport;\r\n");
            strScript.Append("ReportViewer.Stop();\r\n");
            strScript.Append("ReportViewer.Start();\r\n");
            strScript.Append("</script>");
            // Written straight into the response body instead of being registered as a startup
            // script, so it lands wherever the response output currently stands.
            DataPage.Response.Write(strScript.ToString());
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            // Both query values are URL-encoded, so the commas and XML markup in Attribute survive
            // the request. The result is stored back into ReportDataPage.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode escapes quotes and similar characters, so the URL cannot
            // close the single-quoted window.open argument early.
            string strpackageScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // Registration is keyed by this type and "PrintGridReport". A second registration with
            // the same pair on one page is treated as a duplicate and not emitted twice.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strpackageScript);
        }

        /// <summary>
        /// 得到报表数据：与 CostExpenseStatistics_1000 相同，只是报表模板不同
        /// </summary>
        public override string GetReportData(Page DataPage)
        {
            // Only Attribute is copied. The new instance's constructor sets its own template,
            // paper values and ToCompress, and its ToCompress (not this object's) controls the
            // returned data.
            return new CostExpenseStatistics_1000 { Attribute = Attribute }.GetReportData(DataPage);
        }

        /// <summary>
        /// 得到Table列的数组
        /// </summary>
        public static string[] GetColumnsByDataTable(DataTable dt)
        {
            // Returns null, not an empty array, when the table has no columns. Otherwise it
            // returns the column names in table order; for example, columns CommName, CostType and
            // January give {"CommName","CostType","January"}.
            string[] strDtReturn = null;

            if (dt.Columns.Count > 0)
            {
                int intColumn = 0;
                intColumn = dt.Columns.Count;
                strDtReturn = new string[intColumn];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    strDtReturn[i] = dt.Columns[i].ColumnName;
                }
            }
            return strDtReturn;
        }

        /// <summary>
        /// 月份数字转英文月份
        /// </summary>
        /// <param name="month"></param>
        /// <returns></returns>
        public string CaseMonth(int month)
        {
            // Any value outside 1–12, such as 0, 13 or a negative number, matches no case and
            // returns the empty string.
            string StrMonth = "";
            switch (month)
            {
                case 1:
                    StrMonth = "January";
                    break;
                case 2:
                    StrMonth = "February";
                    break;
                case 3:
                    StrMonth = "March";
                    break;
                case 4:
                    StrMonth = "April";
                    break;
                case 5:
                    StrMonth = "May";
                    break;
                case 6:
                    StrMonth = "June";
                    break;
                case 7:
                    StrMonth = "July";
                    break;
                case 8:
                    StrMonth = "August";
                    break;
                case 9:
                    StrMonth = "September";
                    break;
                case 10:
                    StrMonth = "October";
                    break;
                case 11:
                    StrMonth = "November";
                    break;
                case 12:
                    StrMonth = "December";
                    break;
            }
            return StrMonth;
        }
    }
}
