/*
 * Builds a summary of temporary fee receipts and refunds over a date range, taking its criteria
 * from the Attribute XML. The constructor sets template, page URLs and landscape paper settings.
 * PrintReport and PrintScript follow the same steps as in Allocation_1858: open the data page with
 * ReportName and Attribute in the query, then write a script that loads the template and data,
 * applies paper values and restarts the viewer. GetReportData gets detail rows from
 * Libraries.RefundReport.LoadReortData, builds a one-row header table from session state and the
 * criteria, and returns what ReportData.GenNodeXmlData builds from both.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELBELIA.DBUtility;
using Libraries;
using ELBELIA.BLL;
using ELBELIA.Model;

namespace ReportSuper
{
    /// <summary>
    /// 费用收退汇总表 使用
    /// </summary>
    public class RefundReport_1000 : GridReport
    {
        /// <summary>
        /// Backing fields for the overridden properties below; they start empty or false until the
        /// constructor sets them.
        /// </summary>
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        /// <summary>
        /// XML criteria text; GetReportData reads CostNames, StartDate and EndDate from its first
        /// parsed row and passes the whole parsed table on.
        /// </summary>
        private string _Attribute = "";
        private string _ReportName = "";
        private string _SubReportEvent = ""; //打印后触发的事件，参数view\design\setup等
        /// <summary>
        /// Paper fields are text spliced unquoted into JavaScript by PrintScript, except PaperName,
        /// which is quoted.
        /// </summary>
        private string _PaperSize = "";
        private string _PaperName = "";
        private string _PaperWidth = "";
        private string _PaperLength = "";
        private string _PaperOrientation = "";
        private string _PrintDuplex = "";
        private string _LeftMargin = "";
        private string _RightMargin = "";
        private string _TopMargin = "";
        private string _BottomMargin = "";
        /// <summary>
        /// Pass-through overrides with no validation; every value is used as set.
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { this._ReportViewPage = value; }
        }
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { this._ReportDataPage = value; }
        }
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { this._ReportGrf = value; }
        }
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { this._ToCompress = value; }
        }
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { this._SubReportEvent = value; }
        }
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { this._PaperSize = value; }
        }
        public override string PaperName
        {
            get { return _PaperName; }
            set { this._PaperName = value; }
        }
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { this._PaperWidth = value; }
        }
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { this._PaperLength = value; }
        }
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { this._PaperOrientation = value; }
        }
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { this._PrintDuplex = value; }
        }
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { this._LeftMargin = value; }
        }
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { this._RightMargin = value; }
        }
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { this._TopMargin = value; }
        }
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { this._BottomMargin = value; }
        }
        public RefundReport_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "StatisReport_RefundReport.grf";
            // ReportViewPage is set before ReportViewUrl is extended with it, so the full view URL
            // ends with this page name.
            ReportDataPage = "ReportDataCommon.aspx";
            //复制参数
            ReportViewUrl += ReportViewPage;
            // ReportGrf is turned from a file name into ReportGrfUrl plus that name; each instance
            // does this once, in the constructor.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;

            //页面设置
            PaperSize = "256";     //系统纸张
            PaperName = "自定义纸张";  //系统纸张
            // Length 143 and width 29.7 appear as those literals in the script; orientation 2 goes
            // with them.
            PaperLength = "143";      //纸高
            PaperWidth = "29.7";       //纸宽
            PaperOrientation = "2";    //纸张方向，1-纵，2-横
            LeftMargin = "2.5";        //左边距
            RightMargin = "2.5";          //右边距
            TopMargin = "1";           //上边距
            BottomMargin = "1";          //下边距
        }

        /// <summary>
        /// 打印脚本
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            // Order in the script: viewer, template, data, paper values, then hand
            // Report.MyInterface to the viewer and stop and start it.
            StringBuilder strScript = new StringBuilder();
            strScript.Append("<script language=\"javascript\">\r\n");
            strScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            strScript.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The script variable ReportDataPage is filled from Data.ToString(), not from the
            // ReportDataPage property.
            strScript.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            strScript.Append("CreateReport(\"Report\");\r\n");
            strScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // An empty numeric setting would produce "= ;" here, so every numeric paper field
            // needs a value.
            strScript.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");        //系统纸张           
            strScript.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");   //系统纸张           
            strScript.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");          //纸宽
            strScript.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");        //纸高     
            strScript.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");  //纸张方向，1-纵，2-横  0页面方向错误
            strScript.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");         //左边距
            strScript.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");          //右边距
            strScript.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");           //上边距
            strScript.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");          //下边距
            strScript.Append("var IFReport= Report.MyInterface;\r\n");
            strScript.Append("ReportViewer.Report = IFReport;\r\n");
            strScript.Append("ReportViewer.Stop();\r\n");
            strScript.Append("ReportViewer.Start();\r\n");
            strScript.Append("</script>");
            DataPage.Response.Write(strScript.ToString());
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            // ReportName and Attribute are URL-encoded; the property itself is overwritten with
            // the full URL, so a repeat call would prepend ReportDataUrl again.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode lets the URL sit inside the single-quoted window.open
            // argument.
            string strScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // Repeat registrations with the same type and "PrintGridReport" key are ignored by
            // ClientScriptManager.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strScript);
        }

        /// <summary>
        /// 打印数据
        /// </summary>
        /// <returns></returns>
        public override string GetReportData(Page DataPage)
        {
            // Rows[0] throws IndexOutOfRangeException on an empty parse result, and reading a
            // column the XML lacks throws ArgumentException.
            DataTable dtPara = XmlToDatatTable(Attribute);
            DataRow drPara = dtPara.Rows[0];
            DataSet ds = new DataSet();
            DataTable dtReport = new DataTable();
            // The whole parameter table is passed, not just its first row.
            dtReport = Libraries.RefundReport.LoadReortData(dtPara);
            // A copy is added because a DataTable can belong to only one DataSet.
            ds.Tables.Add(dtReport.Copy());

            //报表参数信息
            DataTable dt = new DataTable();
            DataColumn dc;
            dc = new DataColumn();
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CommName";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CostNames";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "StartDate";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "EndDate";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);

            // The row must be added to the table before Rows[0] can be indexed below.
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);
            // Title and CommName both take the organisation name from session state; a missing
            // session entry throws NullReferenceException.
            dt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCurrentOrganName"].ToString() + " 暂收费用收退汇总表";
            dt.Rows[0]["CostNames"] = drPara["CostNames"].ToString();
            dt.Rows[0]["CommName"] = DataPage.Session["LoginCurrentOrganName"].ToString();
            // Dates are copied as text in the form they have in the Attribute XML, with no parsing
            // or formatting.
            dt.Rows[0]["StartDate"] = drPara["StartDate"].ToString();
            dt.Rows[0]["EndDate"] = drPara["EndDate"].ToString();

            DataSet dsReport = new DataSet();
            dsReport.Tables.Add(dt.Copy());

            // The detail set and the one-row header set are passed separately, together with
            // ToCompress.
            return ReportData.GenNodeXmlData(DataPage, ds, dsReport, ToCompress);
        }
    }
}
