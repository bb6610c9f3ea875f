/*
 * Configures and serves a grid report listing advance-payment offsets grouped by customer. The
 * constructor fixes the template, view and data page names and the paper layout. PrintReport opens
 * the data page in a new browser window, and PrintScript writes the viewer script that loads
 * template and data and applies the paper settings. GetReportData runs a query taken from the
 * session against the offset-and-waiver detail table and returns the rows as generated XML, with
 * no condition table.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using DBUtility;//Please add references
using Libraries;

namespace ReportSuper
{
    /// <summary>
    /// 集成网打印
    /// </summary>
    public class 预交冲抵查询客户分组列表_1000 : GridReport
    {
        /// <summary>
        /// Each override below stores its value in a private backing field with no checks, so any
        /// string, including an empty one, is accepted and returned unchanged.
        /// </summary>
        private string _ReportViewPage = "";

        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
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


        /// <summary>
        /// Differs from the contract statistics report only in its template name and its top and
        /// bottom margins, which are 2.5 here.
        /// </summary>
        public 预交冲抵查询客户分组列表_1000()
        {
            LoginCorpId = DefaultLoginCorpId;

            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "WaiversFeeOffSetList.grf";
            ReportDataPage = "ReportDataCommon.aspx";

            // ReportViewUrl is appended to, and the template name is then rebased onto
            // ReportGrfUrl, so the bare names must be assigned before these two lines.
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;

            ToCompress = false;

            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperLength = "42";
            PaperWidth = "29.7";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "2.5";
            BottomMargin = "2.5";


        }

        /// <summary>
        /// Writes one inline script into the response; the viewer is bound and restarted only after
        /// the template, data URL and paper settings are set.
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            System.Text.StringBuilder PrintScript = new System.Text.StringBuilder();
            PrintScript.Append("<script language=\"javascript\">\r\n");
            PrintScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            PrintScript.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The client's data URL comes from Data.ToString(), not from the ReportDataPage
            // property built in PrintReport.
            PrintScript.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            PrintScript.Append("CreateReport(\"Report\");\r\n");
            PrintScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            PrintScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Numeric settings go in unquoted and only PaperName is quoted, so every numeric
            // property must hold valid numeric text.
            PrintScript.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            PrintScript.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            PrintScript.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            PrintScript.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            PrintScript.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            PrintScript.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            PrintScript.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            PrintScript.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            PrintScript.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            PrintScript.Append("var IFReport= Report.MyInterface;\r\n");
            PrintScript.Append("ReportViewer.Report = IFReport;\r\n");
            PrintScript.Append("ReportViewer.Stop();\r\n");
            PrintScript.Append("ReportViewer.Start();\r\n");
            PrintScript.Append("</script>");
            DataPage.Response.Write(PrintScript.ToString());
        }

        public override void PrintReport(Page DataPage)
        {
            // Overwrites ReportDataPage with the full URL, so it should run once per instance.
            // ReportName and Attribute are URL-encoded for the query string.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScript-string encoding keeps the URL valid inside the single-quoted window.open
            // argument.
            string PrintScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // ASP.NET emits only one startup script per type and key in a request, so one window
            // opens however often this is called.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", PrintScript);
        }

        /// <summary>
        /// The Attribute property, not the session, must parse to at least one row, or Rows[0]
        /// throws.
        /// </summary>
        public override string GetReportData(Page DataPage)
        {
            System.Data.DataTable dtParameter = XmlToDatatTable(Attribute);
            System.Data.DataRow drParameter = dtParameter.Rows[0];

            DBComTables.Charges.TbHSPROffsetWaivDetail tbHSPROffsetWaivDetail = new DBComTables.Charges.TbHSPROffsetWaivDetail();
            // The query text comes from Session["strSQL"]; a missing entry throws here before any
            // data is read.
            tbHSPROffsetWaivDetail.SQLEx = DataPage.Session["strSQL"].ToString();

            DataSet ds = new DataSet();
            DataTable dtMain = new DataTable();
            // The connection string is also read from the session, so both session entries must be
            // set by the page that starts the print.
            dtMain = new BusinessRule.TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString()).HSPR_OffsetWaivDetail_Base_Filter(ref tbHSPROffsetWaivDetail);

            // The returned table is added without copying, so it must not already belong to
            // another DataSet.
            ds.Tables.Add(dtMain);
            // Uses the overload without a condition set, so the report gets only the detail rows;
            // ToCompress is false from the constructor.
            return ReportData.GenNodeXmlData(DataPage, ds, ToCompress);
        }






    }
}
