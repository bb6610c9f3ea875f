/*
 * Sets up a grid report for printing and builds the data it prints. The constructor fixes the
 * template URL, the page names and a landscape paper layout. PrintScript first rebuilds
 * ReportDataPage as a full URL and then writes the viewer script straight into the response.
 * PrintReport builds the same URL and registers a startup script that opens it. GetReportData
 * parses the XML Attribute and passes six values from its first row to
 * BusinessRule.TWMaterial.Club_Receipt_StoreOrganStatics, using the session connection string. The
 * single result table goes into the returned data.
 */
using System;
using System.Data;
using System.Web.UI;
namespace ReportSuper
{
    public class StoreStatisticsCommIDs_1000 : GridReport
    {

        #region 属性
        /// <summary>
        /// Holds only the page name; the constructor adds it to the end of the inherited
        /// ReportViewUrl.
        /// </summary>
        private string _ReportViewPage = "";
        //缺省打印页面
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
        /// <summary>
        /// A bare page name until PrintScript or PrintReport overwrites it with ReportDataUrl, the
        /// page and a query string.
        /// </summary>
        private string _ReportDataPage = "";
        //缺省数据提供页面
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }
        /// <summary>
        /// After construction this holds ReportGrfUrl joined with StoreStatisticsCommIDs.grf.
        /// </summary>
        private string _ReportGrf = "";
        //缺省报表模板
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }
        private bool _ToCompress = false;
        //缺省不压缩数据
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
        /// <summary>
        /// GetReportData parses this XML. Its first row must carry OrganCodes, CommIDs,
        /// FeesStateDate, FeesEndDate, MerchName and nIsInOut.
        /// </summary>
        private string _Attribute = "";
        //配置数据,XML格式
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }
        private string _SubReportEvent = "";
        //子报表事件
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }


        /// <summary>
        /// Stored as text because PrintScript writes it unquoted, so it must read as a number in
        /// script.
        /// </summary>
        private string _PaperSize = "";
        //纸张大小, n代表多少mm, 好象和实际不一样
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }
        private string _PaperName = "";
        //报表的纸张名称, 只可自定义
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }
        private string _PaperWidth = "";
        //设计出来报表实际打印时的纸张宽度
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }
        private string _PaperLength = "";
        //设计出来报表实际打印时的纸张高度
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }
        private string _PaperOrientation = "";
        //设计出来报表纸张的打印方式，分别为纵向，横向，逆纵向，反横向
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }
        private string _PrintDuplex = "";
        //是否双面打印
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }
        private string _LeftMargin = "";
        //左边距
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        private string _RightMargin = "";
        //右边距
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }
        private string _TopMargin = "";
        //上边距
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
        private string _BottomMargin = "";
        //下边距
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }
        #endregion
        /// <summary>
        /// 设置缺省参数，程序中请使用属性名配置参数，以免下属性内容变化
        /// </summary>
        public StoreStatisticsCommIDs_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "StoreStatisticsCommIDs.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            // Adds the page name to the end of the inherited ReportViewUrl, so the view URL is
            // that base followed by ReportViewCommon.aspx.
            ReportViewUrl = ReportViewUrl + ReportViewPage;
            // Puts ReportGrfUrl in front of the file name assigned just above. The order matters:
            // doing this before that assignment would leave only the bare file name.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;
            // Every layout value is a string written unquoted into script, so each must be
            // numeric. This report uses length 42 and width 29.7, with a margin of 2.5 on all four
            // sides.
            PaperSize = "256";
            PaperName = "自定义纸张";
            //以下均相对于横向
            PaperLength = "42";//高度
            PaperWidth = "29.7";//宽度
            PaperOrientation = "2";
            LeftMargin = "2.5";//左边距
            RightMargin = "2.5";//右边距
            TopMargin = "2.5";//上边距
            BottomMargin = "2.5";//下边距
        }



        #region Report Function

        /// <summary>
        /// 在页面上加入打印控件和脚本
        /// </summary>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // Overwrites ReportDataPage with the full URL, with ReportName and Attribute
            // URL-encoded into the query, just as PrintReport does. After this the property no
            // longer holds the bare page name.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            System.Text.StringBuilder sber = new System.Text.StringBuilder();
            sber.Append("<script language=\"javascript\">\r\n");
            sber.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sber.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The viewer's data URL in the script comes from the inherited Data member's ToString.
            sber.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            sber.Append("CreateReport(\"Report\");\r\n");
            sber.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sber.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // The paper values are written without quotes and read as numbers; PaperName alone is
            // quoted.
            sber.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            sber.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            sber.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            sber.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            sber.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            sber.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            sber.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            sber.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            sber.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            // The report interface is attached to the viewer before Stop and Start, so the
            // restarted viewer shows the freshly loaded report.
            sber.Append("var IFReport= Report.MyInterface;\r\n");
            sber.Append("ReportViewer.Report = IFReport;\r\n");
            sber.Append("ReportViewer.Stop();\r\n");
            sber.Append("ReportViewer.Start();\r\n");
            sber.Append("</script>");
            DataPage.Response.Write(sber.ToString());
        }


        /// <summary>
        /// 添加打印脚本显示报表
        /// </summary>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Builds ReportDataUrl + page + "?ReportName=…&Attribute=…" with both values
            // URL-encoded. For example, ReportName "A&B" becomes A%26B, so it cannot split the
            // query.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            string strScript = "";

            // JavaScriptStringEncode escapes quotes so the URL fits inside the single-quoted
            // window.open call. A repeat registration under the same type and the key
            // "PrintGridReport" is ignored, so at most one such script is emitted per page.
            strScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";


            //在打印页上添加打印脚本
            DataPage.ClientScript.RegisterStartupScript(GetType(),
                "PrintGridReport",
                strScript);
        }

        /// <summary>
        /// 取得打印数据
        /// </summary>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {

            // Rows[0] throws IndexOutOfRangeException when the parsed XML gives no rows; any rows
            // after the first are ignored.
            DataTable dt = XmlToDatatTable(Attribute);
            DataRow dr = dt.Rows[0];

            DataSet ds1 = new DataSet();
            DataTable dtm1 = new DataTable();
            // Every argument is read from the first Attribute row, and a missing column throws
            // ArgumentException. nIsInOut is the only value converted, through AppGlobal.StrToInt,
            // before it is passed. A missing LoginSQLConnStr session entry makes ToString throw
            // NullReferenceException.
            dtm1 = new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_Receipt_StoreOrganStatics(
          dr["OrganCodes"].ToString(),
          dr["CommIDs"].ToString(),
          dr["FeesStateDate"].ToString(),
          dr["FeesEndDate"].ToString(),
          dr["MerchName"].ToString(),
           AppGlobal.StrToInt(dr["nIsInOut"].ToString())
          );
            ds1.Tables.Add(dtm1);

            // Unlike a report with a header table, only the single result set and ToCompress go to
            // GenNodeXmlData, and its string is returned unchanged.
            return ReportData.GenNodeXmlData(DataPage, ds1, ToCompress);
        }


        #endregion
    }
}
