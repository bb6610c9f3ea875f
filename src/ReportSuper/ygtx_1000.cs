/*
 * Defines one grid report, laid out by MoveOut.grf, for the GridReport framework. The constructor
 * sets the common view and data page names, the full layout path and fixed paper settings.
 * PrintReport and PrintScript build a query URL on ReportDataPage from ReportName and Attribute,
 * and write browser script that opens it or loads a viewer with it. GetReportData takes the first
 * Attribute row, runs Proc_Personnel_Report through TWBusinRule, fills CorpName on each result row
 * and returns the XML made by ReportData.GenNodeXmlData.
 */
using System;
using System.Text;
using System.Data;
using BusinessRule;

namespace ReportSuper
{
    public class ygtx_1000 : GridReport
    {
        #region  基类属性与方法
        /// <summary>
        /// The overrides below simply store into these fields. The constructor sets their defaults,
        /// and the two print methods later rewrite ReportDataPage.
        /// </summary>
        private string _ReportViewPage = "";	//编制报表数据来源文件|页面网址 
        private string _ReportDataPage = "";	//编制报表数据来源文件|页面网址 
        private string _ReportGrf = "";	        //报表打印样式 
        private bool   _ToCompress     = false;	//数据包是否压缩 
        private string _LoginCorpId    = "";	//登录企业编码 
        private string _ReportName     = "";	//查询的那张报表名
        private string _Attribute      = "";	//查询条件

        /// <summary>
        /// 查询调用的报表存储过程名
        /// </summary>
        private string _SubReportEvent = "";
        /// <summary>
        /// 自定义纸张.格式编号
        /// </summary>
        private string _PaperSize = "";
        /// <summary>
        /// 自定义纸张.纸张名称
        /// </summary>
        private string _PaperName = "";
        /// <summary>
        /// 自定义纸张.报表宽度
        /// </summary>
        private string _PaperWidth = "";
        /// <summary>
        /// 自定义纸张.报表长度
        /// </summary>
        private string _PaperLength = "";
        /// <summary>
        /// 自定义纸张.打印方向
        /// </summary>
        private string _PaperOrientation = "";
        /// <summary>
        /// 自定义纸张.双面打印
        /// </summary>
        private string _PrintDuplex = "";
        /// <summary>
        /// 自定义纸张.左边距
        /// </summary>
        private string _LeftMargin = "";
        /// <summary>
        /// 自定义纸张.右边距
        /// </summary>
        private string _RightMargin = "";
        /// <summary>
        /// 自定义纸张.顶边距
        /// </summary>
        private string _TopMargin = "";
        /// <summary>
        /// 自定义纸张.底边距
        /// </summary>
        private string _BottomMargin = "";
        //继承的时候要更改的是，构造函数
        /// <summary>
        /// 编制报表数据来源文件|页面网址
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
        /// <summary>
        /// 编制报表数据网站页面|页面网址 
        /// </summary>
        public override string ReportDataPage
        {
            // Only the page name is held here after construction. Each print method replaces it
            // with ReportDataUrl, the name and a query string.
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }
        /// <summary>
        /// 报表打印样式
        /// </summary>
        public override string ReportGrf
        {
            // Once the constructor has run, this is ReportGrfUrl followed by MoveOut.grf rather
            // than the bare file name.
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }
        /// <summary>
        /// 数据包是否压缩
        /// </summary>
        public override bool  ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }
        /// <summary>
        /// 登录企业编码
        /// </summary>
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }
        /// <summary>
        /// 查询的那张报表名.存储过程的名称.外部程序传进来的参数,可以从子类中可以重新定义很多属性,
        /// </summary>
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }
        /// <summary>
        /// 查询条件
        /// </summary>
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }
        /// <summary>
        /// 查询调用的报表存储过程名
        /// </summary>
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }
        //自定义纸张.格式编号
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }
        //自定义纸张.纸张名称
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }
        //自定义纸张.报表宽度
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }
        //自定义纸张.报表长度
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }
        //自定义纸张.打印方向
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }
        //自定义纸张.双面打印
        public override string PrintDuplex
        {
            // PrintDuplex is set nowhere in this class and is not emitted by PrintScript, so it
            // stays empty unless a caller assigns it.
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }
        //自定义纸张.左边距
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        /// <summary>
        /// 自定义纸张.右边距
        /// </summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }
        /// <summary>
        /// 自定义纸张.顶边距
        /// </summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
        /// <summary>
        /// 自定义纸张.底边距
        /// </summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }
        #endregion

        /// <summary>
        /// 构造函数先初始化可重用属性
        /// </summary>
        public ygtx_1000()
        {
            LoginCorpId    = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf      = "MoveOut.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            // The += keeps the current ReportViewUrl as the prefix and adds ReportViewCommon.aspx
            // after it.
            ReportViewUrl += ReportViewPage;
            // This must follow the assignment of the bare name, because it prefixes it:
            // MoveOut.grf becomes ReportGrfUrl followed by MoveOut.grf.
            ReportGrf      = ReportGrfUrl + ReportGrf;
            ToCompress     = false;
            // These strings are inserted into JavaScript without quotes by PrintScript, so each
            // must stay a valid number; PaperName alone is quoted.
            PaperSize      = "256";
            PaperName      = "自定义纸张";
            PaperLength    = "29.7";
            PaperWidth     = "21";
            PaperOrientation = "1";
            LeftMargin     = "2.5";
            RightMargin    = "2.5";
            TopMargin      = "2.5";
            BottomMargin   = "2.5";
        }
        /// <summary>
        /// 在PrintPage中调用实现打印(先设置报表样式,再提交到报表展现网页
        /// </summary>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // This uses whatever ReportDataPage holds at call time, with both query values
            // URL-encoded. A ReportName of "a b" becomes "a+b", and an & inside Attribute cannot
            // break the query.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);//查询数据
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The result goes straight to the response output where this method is called, not
            // through page script registration.
            sb.Append("<script language=\"javascript\">\r\n");
            // The script calls CreatePrintViewer and CreateReport and uses ReportViewer, so the
            // browser page must define them.
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");

            // Double quotes or backslashes in ReportGrf or PaperName would break the generated
            // JavaScript, since these values are not escaped.
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            sb.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");
            // The layout loads before the data, and the Design paper properties are set once both
            // are loaded.
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            sb.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            sb.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            sb.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            sb.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            sb.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            sb.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            sb.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            sb.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");

            // The report interface is handed to the viewer, which is stopped and restarted so that
            // it runs with this report.
            sb.Append("var IFReport= Report.MyInterface;\r\n");
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            sb.Append("ReportViewer.Stop();\r\n");
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");
            DataPage.Response.Write(sb.ToString());
        }
        /// <summary>
        /// 在PrintPage中调用实现打印(委托给报表展现网页生成Grf和数据)
        /// </summary>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);//查询数据
            // JavaScriptStringEncode escapes quotes and backslashes in the URL so it stays inside
            // the single-quoted window.open argument.
            string ReportScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // ASP.NET accepts only one startup script for each type and key, so registering
            // PrintGridReport again on the same page does nothing.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", ReportScript);
        }
        /// <summary>
        /// 得到打印数据
        /// </summary>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Only the first parsed row is used. It must contain IID, UserFilesPrintNum and
            // CorpName, and a table with no rows makes Rows[0] throw.
            DataTable dt = XmlToDatatTable(Attribute);
            DataRow dr = dt.Rows[0];
            // A missing LoginSQLConnStr session entry makes ToString throw a
            // NullReferenceException here.
            TWBusinRule FO = new TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString());
            // Zeros are padded on the left to at least three characters: 7 gives 007, 45 gives
            // 045, and 1234 is left as it is.
            DataTable lstDT = FO.Personnel_UserFilesReport(dr["IID"].ToString(), "Proc_Personnel_Report", dr["UserFilesPrintNum"].ToString().PadLeft(3, '0'));//调用存储过程
            // Add throws a DuplicateNameException if the procedure's table already has a CorpName
            // column.
            lstDT.Columns.Add(new DataColumn("CorpName",typeof(string)));
            // All rows get the one company name from the Attribute row. An empty result skips the
            // loop and keeps only the new empty column.
            for (int i = 0; i < lstDT.Rows.Count; i++)
            {
                lstDT.Rows[i]["CorpName"] = dr["CorpName"].ToString();
            }
            // The main set holds just the result table, and the sub set stays empty. ToCompress is
            // false from the constructor and is passed on as the compression flag.
            DataSet MainSet = new DataSet();
            MainSet.Tables.Add(lstDT);

            DataSet SubSet = new DataSet();
            return ReportData.GenNodeXmlData(DataPage, SubSet, MainSet, ToCompress);//生成带格式的XML文件
        }
    }
}
