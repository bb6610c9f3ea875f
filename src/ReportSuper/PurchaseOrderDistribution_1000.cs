/*
 * Prepares a landscape supplier distribution report for a grid report viewer. The constructor
 * fixes the template file, page names and paper layout. PrintReport opens the data page in a new
 * browser window, passing ReportName and the XML parameters in Attribute on its query string.
 * PrintScript writes the client script that loads the template and data and starts the viewer.
 * GetReportData parses Attribute, fetches detail rows from PurchaseOrderCommon, adds a one-row
 * header table and serializes both through ReportData.GenNodeXmlData.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using Model;
using Libraries;


namespace ReportSuper
{
    public class PurchaseOrderDistribution_1000 : GridReport
    {
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        private string _ReportName = "";
        /// <summary>
        /// Holds the parameter XML. GetReportData parses it into a table, and PrintReport
        /// URL-encodes it into the data page query string.
        /// </summary>
        private string _Attribute = "";
        private string _SubReportEvent = "";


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

        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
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
            set { _SubReportEvent = value; }
        }
        /// <summary>打印文档配置参数,比如纸张大小、方向等。见说明文档</summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }
        /// <summary>纸张名称,比如A4,A3等</summary>
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }
        /// <summary>纸张宽度</summary>
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }
        /// <summary>纸张长度</summary>
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }
        /// <summary>打印纸张方向（1：纵向 2：横向）</summary>
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }
        /// <summary>是否双面打印(0:单面 1：双面)</summary>
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }
        /// <summary>左边距</summary>
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        /// <summary>右边距</summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }
        /// <summary>上边距</summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
        /// <summary>下边距</summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }

        #region "构造方法"
        public PurchaseOrderDistribution_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Mt_PurchaseOrderDistribution.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            ReportViewUrl += ReportViewPage;
            // Must follow the assignment above: it turns the bare file name into ReportGrfUrl plus
            // Mt_PurchaseOrderDistribution.grf, which is the address PrintScript hands to the
            // client.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;  //报表数据是否需要压缩

            // These strings are pasted verbatim into the emitted JavaScript. Per the property
            // comments, orientation 2 selects landscape.
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperLength = "52";
            PaperWidth = "29.7";
            PaperOrientation = "2";

            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";

        }

        #endregion

        #region "打印处理过程实现"
        /// <summary>生成START_REPORT.JS文件，主要是报表的设计脚本</summary>
        public override void PrintScript(Page DataPage)
        {
            // Emits one script block that, in order, creates the viewer and report, loads the
            // template and then the data, applies the paper and margin settings, and then hands
            // the report to the viewer.
            StringBuilder JSString = new StringBuilder();
            JSString.Append("<script language=\"javascript\">\r\n");
            JSString.Append("CreatePrintViewer(\"\", \"\");\r\n");  //请勿删除
            JSString.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The client loads its data from the string form of Data_1, not from the
            // ReportDataPage property that PrintReport builds.
            JSString.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
            JSString.Append("CreateReport(\"Report\");\r\n");  //请勿删除
            JSString.Append("Report.LoadFromURL(ReportGrf);\r\n");
            JSString.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Numeric settings are written unquoted, so each must be non-empty numeric text; for
            // example, PaperWidth "29.7" gives Report.DesignPaperWidth = 29.7; in the script. Only
            // PaperName is quoted.
            JSString.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            JSString.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            JSString.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            JSString.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            JSString.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");

            JSString.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            JSString.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            JSString.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            JSString.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");

            JSString.Append("var IFReport= Report.MyInterface;\r\n");
            JSString.Append("ReportViewer.Report = IFReport;\r\n");
            JSString.Append("ReportViewer.Stop();\r\n");
            JSString.Append("ReportViewer.Start();\r\n");
            JSString.Append("</script>");
            // Writes the script straight into DataPage's response output at the point where this
            // method is called.
            DataPage.Response.Write(JSString.ToString());
        }
        /// <summary>产生打印预览或打印的ASPX页面所需的报表数据</summary>
        public override void PrintReport(Page DataPage)
        {
            //需要将报表类名传递到数据产生页
            //ReportDataPage 数据格式：http://localhost:2010/ELTENIX/Report/Datas/ReportData.aspx
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // ReportDataPage now holds ReportDataUrl, the page name and a query whose values are
            // URL-encoded so the XML survives; for example, <a>1 2</a> travels as
            // %3ca%3e1+2%3c%2fa%3e. The property itself is overwritten, so PrintReport expects one
            // call per instance. JavaScriptStringEncode lets the URL sit inside the single-quoted
            // window.open argument.
            string strScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // As a startup script, this runs when the page loads in the browser. ASP.NET keeps
            // only the first script registered with the same type and key during a request.
            DataPage.ClientScript.RegisterStartupScript(GetType(), "PrintGridReport", strScript);
        }
        /// <summary>取得报表数据</summary>
        public override string GetReportData(Page DataPage)
        {
            //转换参数为DataTable表
            DataTable TempTable = XmlToDatatTable(Attribute);
            // Only the first parameter row feeds the header. If Attribute parses to a table with
            // no rows, Rows[0] throws IndexOutOfRangeException.
            DataRow dr = TempTable.Rows[0];
            //生成报表数据集DataSet
            DataSet ds = new DataSet();
            DataTable tbl = new DataTable();
            // The detail rows come from PurchaseOrderCommon.PurchaseOrderSupplierGoods, which
            // receives the whole parameter table rather than the single row.
            tbl = PurchaseOrderCommon.PurchaseOrderSupplierGoods(TempTable);
            // A copy is added because a DataTable can belong to only one DataSet, and Add throws
            // if the returned table already has one.
            ds.Tables.Add(tbl.Copy());

            DataTable dtHead = new DataTable();
            DataColumn dc;
            dc = new DataColumn();
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "WareHouseName";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "SupplierName";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "PurchaseStartDate";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "PurchaseEndDate";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            // The last three header columns carry a Head prefix, while their values come from
            // PurchaseType, BuyMethod and PurchaseNum in the parameter row.
            dc.ColumnName = "HeadPurchaseType";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "HeadBuyMethod";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "HeadPurchaseNum";
            dc.DataType = System.Type.GetType("System.String");
            dtHead.Columns.Add(dc);
            DataRow newHeadRow;
            newHeadRow = dtHead.NewRow();
            dtHead.Rows.Add(newHeadRow);

            // The title is the company name from session plus a fixed suffix. The LoginCorpName
            // session entry must exist, because ToString is called on it directly and a missing
            // entry is null.
            dtHead.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + " 供方配送表";
            // Header values are copied as text from the first parameter row. Each named column
            // must exist in the parsed Attribute table, or the indexer throws ArgumentException.
            dtHead.Rows[0]["WareHouseName"] = dr["WareHouseName"].ToString();
            dtHead.Rows[0]["SupplierName"] = dr["SupplierName"].ToString();
            dtHead.Rows[0]["PurchaseStartDate"] = dr["PurchaseStartDate"].ToString();
            dtHead.Rows[0]["PurchaseEndDate"] = dr["PurchaseEndDate"].ToString();
            dtHead.Rows[0]["HeadPurchaseType"] = dr["PurchaseType"].ToString();
            dtHead.Rows[0]["HeadBuyMethod"] = dr["BuyMethod"].ToString();
            dtHead.Rows[0]["HeadPurchaseNum"] = dr["PurchaseNum"].ToString();

            DataSet NodeDs = new DataSet();
            // dtHead was created in this method and belongs to no DataSet, so it can be added
            // without copying.
            NodeDs.Tables.Add(dtHead);

            // The method's whole result is the string GenNodeXmlData builds from the detail
            // DataSet, the header DataSet and the compression flag.
            return ReportData.GenNodeXmlData(DataPage, ds, NodeDs, ToCompress);
        }
        #endregion
    }
}
