/*
 * Sets up a GridReport for the "Ldgbtx.grf" template whose data comes from the
 * Personnel_UserFilesReport business call. The constructor joins the template and view page names
 * to their base URLs and fills in default paper settings. Either print method first turns
 * ReportDataPage into the full data address with URL-encoded ReportName and Attribute. PrintScript
 * then emits the viewer script through Response.Write, and PrintReport registers a window.open
 * startup script. GetReportData takes its keys from the first Attribute row and returns the
 * fetched rows, with CorpName added, through ReportData.GenNodeXmlData.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Text;
using Common;
using System.Web.UI;

namespace ReportSuper
{
    public class ldgbtx_1000 : GridReport
    {
        /// <summary>
        /// Appended to ReportViewUrl once in the constructor; that copy does not follow later
        /// changes to this property.
        /// </summary>
        private string _ReportViewPage = "";
        public override string ReportViewPage
        {
            set { _ReportViewPage = value; }
            get { return _ReportViewPage; }
        }

        /// <summary>
        /// Bare page name at first; PrintScript and PrintReport replace it with base URL, page name
        /// and query string, each building on whatever value it currently holds.
        /// </summary>
        private string _ReportDataPage = "";
        public override string ReportDataPage
        {
            set { _ReportDataPage = value; }
            get { return _ReportDataPage; }
        }

        /// <summary>
        /// Becomes ReportGrfUrl plus "Ldgbtx.grf" in the constructor and is emitted verbatim
        /// between double quotes in the script.
        /// </summary>
        private string _ReportGrf = "";
        public override string ReportGrf
        {
            set { _ReportGrf = value; }
            get { return _ReportGrf; }
        }

        private bool _ToCompress = false;
        public override bool ToCompress
        {
            set { _ToCompress = value; }
            get { return _ToCompress; }
        }

        private string _LoginCorpId = "";
        public override string LoginCorpId
        {
            set { _LoginCorpId = value; }
            get { return _LoginCorpId; }
        }

        private string _ReportName = "";
        public override string ReportName
        {
            set { _ReportName = value; }
            get { return _ReportName; }
        }

        /// <summary>
        /// Parsed by GetReportData, which needs IID, UserFilesPrintNum and CorpName on its first
        /// row; also URL-encoded into the data address.
        /// </summary>
        private string _Attribute = "";
        public override string Attribute
        {
            set { _Attribute = value; }
            get { return _Attribute; }
        }

        private string _SubReportEvent = "";
        public override string SubReportEvent
        {
            set { _SubReportEvent = value; }
            get { return _SubReportEvent; }
        }

        

        /// <summary>
        /// Every paper value except PaperName is emitted without quotes as a script number, so it
        /// must be numeric text; "" would leave a dangling "= ;" in the script.
        /// </summary>
        private string _PaperSize = "";
        public override string PaperSize
        {
            set { _PaperSize = value; }
            get { return _PaperSize; }
        }

        private string _PaperName = "";
        public override string PaperName
        {
            set { _PaperName = value; }
            get { return _PaperName; }
        }

        private string _PaperWidth = "";
        public override string PaperWidth
        {
            set { _PaperWidth = value; }
            get { return _PaperWidth; }
        }

        private string _PaperLength = "";
        public override string PaperLength
        {
            set { _PaperLength = value; }
            get { return _PaperLength; }
        }

        private string _PaperOrientation = "";
        public override string PaperOrientation
        {
            set { _PaperOrientation = value; }
            get { return _PaperOrientation; }
        }

        /// <summary>
        /// PrintDuplex does not appear in the script PrintScript emits.
        /// </summary>
        private string _PrintDuplex = "";
        public override string PrintDuplex
        {
            set { _PrintDuplex = value; }
            get { return _PrintDuplex; }
        }

        private string _LeftMargin = "";
        public override string LeftMargin
        {
            set { _LeftMargin = value; }
            get { return _LeftMargin; }
        }

        private string _RightMargin = "";
        public override string RightMargin
        {
            set { _RightMargin = value; }
            get { return _RightMargin; }
        }

        private string _TopMargin = "";
        public override string TopMargin
        {
            set { _TopMargin = value; }
            get { return _TopMargin; }
        }

        private string _BottomMargin = "";
        public override string BottomMargin
        {
            set { _BottomMargin = value; }
            get { return _BottomMargin; }
        }

        /// <summary>
        /// Each bare name is assigned before it is joined to its base URL, so reordering these
        /// lines would change the stored paths. The defaults are a length of 29.7, a width of 21,
        /// orientation "1" and 2.5 on each margin.
        /// </summary>
        public ldgbtx_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx"; 
            ReportGrf = "Ldgbtx.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperLength = "29.7";
            PaperWidth = "21";
            PaperOrientation = "1";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "2.5";
            BottomMargin = "2.5";
        }

        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // For ReportDataUrl "/R/", ReportName "a b" and Attribute "<x/>", the result is
            // "/R/ReportDataCommon.aspx?ReportName=a+b&Attribute=%3cx%2f%3e".
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            StringBuilder ReportScript = new StringBuilder();
            ReportScript.Append("<script language=\"javascript\">\r\n");
            ReportScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            ReportScript.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            ReportScript.Append("var ReportDataPage = \"" + this.Data_1.ToString() + "\";\r\n");
            ReportScript.Append("CreateReport(\"Report\");\r\n");
            ReportScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            ReportScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            ReportScript.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            ReportScript.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            ReportScript.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            ReportScript.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            ReportScript.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            ReportScript.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            ReportScript.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            ReportScript.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            ReportScript.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");
            ReportScript.Append("var IFReport= Report.MyInterface;\r\n");
            ReportScript.Append("ReportViewer.Report = IFReport;\r\n");
            ReportScript.Append("ReportViewer.Stop();\r\n");
            ReportScript.Append("ReportViewer.Start();\r\n");
            ReportScript.Append("</script>");
            // Written directly to the response rather than through ClientScript registration.
            DataPage.Response.Write(ReportScript.ToString());
        }

        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Same address as PrintScript; JavaScriptStringEncode escapes it for the single-quoted
            // window.open argument.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            string ReportScript = "<script language=\"javascript\" >" + "window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');" + "</script>";
            // A repeat call with this type and key on the same page does not register a second
            // script.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", ReportScript);
        }

        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Needs at least one row in the parsed Attribute table; otherwise Rows[0] throws.
            DataTable AttributeTable = XmlToDatatTable(Attribute);
            DataRow AttributeRow = AttributeTable.Rows[0];
            // The connection string comes from the session, so a missing LoginSQLConnStr throws.
            // PrintNum is zero-padded to three characters: "7" gives "007", and longer values such
            // as "1234" pass unchanged.
            DataTable MainTable = new BusinessRule.TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString()).Personnel_UserFilesReport(AttributeRow["IID"].ToString(), "Proc_Personnel_Report", AttributeRow["UserFilesPrintNum"].ToString().PadLeft(3, '0'));
            // Throws if the result already has a CorpName column; otherwise every row then
            // receives the attribute row's CorpName.
            MainTable.Columns.Add(new DataColumn("CorpName", typeof(string)));
            for (int i = 0; i < MainTable.Rows.Count; i++)
            {
                MainTable.Rows[i]["CorpName"] = AttributeRow["CorpName"].ToString();
            }
            // The result rows take the third argument and an empty DataSet the second.
            DataSet MainSet = new DataSet();
            MainSet.Tables.Add(MainTable);
            DataSet SubSet = new DataSet();
            return ReportData.GenNodeXmlData(DataPage, SubSet, MainSet, ToCompress);
        }
    }
}
