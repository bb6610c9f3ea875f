/*
 * Prepares a grid report for one checkout record. The constructor sets the template path, the
 * common view and data pages, and a custom page size. PrintReport registers a startup script that
 * opens the data page with ReportName and Attribute in its query. GetReportData reads Id and
 * InstanceId from the Attribute XML, loads detail rows through the detail business object sorted
 * by material type, takes the header row, adds a title and a joined approval history, and returns
 * the XML built by ReportData.GenNodeXmlData. PrintScript emits inline script that loads template
 * and data into the viewer with this class's paper and margin values.
 */
using System;
using System.Text;
using ELBELIA;
using System.Data;

namespace ReportSuper
{
    /// <summary>
    /// Each property below only stores into its backing field. The class keeps no other state, so
    /// the constructor's values hold until a caller sets new ones.
    /// </summary>
    public class CheckOut_1858 : GridReport
    {
        private string _ReportViewPage           = "";                //报表查阅页面(多模板，必须功能)
        public override string ReportViewPage    { get { return _ReportViewPage; } set { _ReportViewPage = value; } }

        private string _ReportDataPage           = "";                //报表数据页面(多模板，必须功能)
        public override string ReportDataPage    { get { return _ReportDataPage; } set { _ReportDataPage = value; } }    

        private string _ReportGrf                = "";                //报表模板(必须功能)
        public override string ReportGrf         { get { return _ReportGrf; } set { _ReportGrf = value; } }

        private bool _ToCompress                 = false;             //数据传输是否压缩(不压缩：方便手工修改数据测试)
        public override bool ToCompress          { get { return _ToCompress; } set { _ToCompress = value; } }

        /// <summary>
        /// Assigned from the base DefaultLoginCorpId; no method in this class reads it again.
        /// </summary>
        private string _LoginCorpId              = "";                //企业编号(用户设置了编号,打开报表前,会检查连接数据库与编号是否符合)
        public override string LoginCorpId       { get { return _LoginCorpId; } set { _LoginCorpId = value; } }

        /// <summary>
        /// Sent URL-encoded as the ReportName query parameter by PrintReport. It stays empty unless
        /// a caller sets it.
        /// </summary>
        private string _ReportName               = "";                //(多模板报表时，要设置报表名称，作为参数传递到ReportDataCommon.aspx，以便进行报表匹配)
        public override string ReportName        { get { return _ReportName; } set { _ReportName = value; } }

        /// <summary>
        /// Needed by both PrintReport and GetReportData; it has to be assigned before either runs.
        /// </summary>
        private string _Attribute                = "";                //打印参数(一般按要求进行XML封装)
        public override string Attribute         { get { return _Attribute; } set { _Attribute = value; } }

        private string _SubReportEvent           = "";                //子报表事件处理
        public override string SubReportEvent    { get { return _SubReportEvent; } set { _SubReportEvent = value; } } 

        private string _PaperSize                = "";                //设置报表纸张大小(多模板打印，后台设置一些)           
        public override string PaperSize         { get { return _PaperSize; } set { _PaperSize = value; } }

        private string _PaperName                = "";                //设置报表纸张名称
        public override string PaperName         { get { return _PaperName; } set { _PaperName = value; } }

        private string _PaperWidth               = "";                //设置报表纸张宽度
        public override string PaperWidth        { get { return _PaperWidth; } set { _PaperWidth = value; } }

        private string _PaperLength              = "";                //设置报表纸张长度
        public override string PaperLength       { get { return _PaperLength; } set { _PaperLength = value; } }

        private string _PaperOrientation         = "";                //设置报表纸张方向(横向纸：2；纵向纸：1)
        public override string PaperOrientation  { get { return _PaperOrientation; } set { _PaperOrientation = value; } }

        private string _PrintDuplex              = "";                //设置报表双联打印
        public override string PrintDuplex       { get { return _PrintDuplex; } set { _PrintDuplex = value; } }
 
        private string _LeftMargin               = "";                //设置左边界  
        public override string LeftMargin        { get { return _LeftMargin; } set { _LeftMargin = value; } }

        private string _RightMargin              = "";                //设置右边界 
        public override string RightMargin       { get { return _RightMargin; } set { _RightMargin = value; } }

        private string _TopMargin                = "";                //设置顶部边界 
        public override string TopMargin         { get { return _TopMargin; } set { _TopMargin = value; } }

        private string _BottomMargin             = "";                //设置底部边界 
        public override string BottomMargin      { get { return _BottomMargin; } set { _BottomMargin = value; } }	    


        /// <summary>
        /// ReportGrf must receive the bare file name before it is prefixed with ReportGrfUrl two
        /// lines down. Reversing those steps would put the prefix in front of an empty name.
        /// </summary>
        public CheckOut_1858()
        {
            this.LoginCorpId        = this.DefaultLoginCorpId;
            this.ReportViewPage     = "ReportViewCommon.aspx";                      //多模板时，可以统一指定报表页面，模板编号就放在联接参数中
            this.ReportGrf          = "Mt_CheckOut_1858.grf";                       //指定一个默认报表模板
            this.ReportDataPage     = "ReportDataCommon.aspx";                      //多模板时，可以统一指明报表数据页面

            // Appends to the base's ReportViewUrl; it does not reset it.
            this.ReportViewUrl      += this.ReportViewPage;                         //连接查看报表页面路径
            this.ReportGrf          = this.ReportGrfUrl + this.ReportGrf;           //报表模板在虚拟目录的路径

            // The size and margin strings end up unquoted in script, so each must parse as a
            // number. This layout is 24.5 wide by 10 long in portrait, with 2.5 side margins and 1
            // at top and bottom.
            this.ToCompress         = false;
            this.PaperSize          = "256";
            this.PaperName          = "自定义纸张";
            this.PaperWidth         = "24.5";
            this.PaperLength        = "10";
            this.PaperOrientation   = "1";       //1纵向；2横向；
            this.LeftMargin         = "2.5";
            this.RightMargin        = "2.5";
            this.TopMargin          = "1";
            this.BottomMargin       = "1";
        }

        /// <summary>
        /// 各报表处理字符串一致的绑定语句
        /// </summary>
        /// <param name="DataPage">当前页面</param>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // The whole block goes directly into the response stream when called. Template loading
            // precedes data loading, and the design paper values are set before the report is
            // handed to the viewer and restarted.
            StringBuilder JsString = new StringBuilder();
            JsString.Append("<script language=\"javascript\">\r\n");
            JsString.Append("CreatePrintViewer(\"\", \"\");\r\n");
            // Values are spliced into double-quoted literals verbatim, so they cannot hold a
            // double quote, backslash or newline.
            JsString.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The data URL variable comes from the inherited Data member rather than from
            // ReportDataPage.
            JsString.Append("var ReportDataPage = \"" + Data + "\";\r\n");
            JsString.Append("CreateReport(\"Report\");\r\n");
            JsString.Append("Report.LoadFromURL(ReportGrf);\r\n");
            JsString.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Numbers are written without quotes: PaperLength "10" becomes
            // "Report.DesignPaperLength = 10;".
            JsString.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            JsString.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            JsString.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            JsString.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            JsString.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            JsString.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            JsString.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            JsString.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            JsString.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");    
            JsString.Append("var IFReport= Report.MyInterface;\r\n");
            JsString.Append("ReportViewer.Report = IFReport;\r\n");
            JsString.Append("ReportViewer.Stop();\r\n");
            JsString.Append("ReportViewer.Start();\r\n");
            JsString.Append("</script>");
            DataPage.Response.Write(JsString.ToString());
        }

        /// <summary>
        /// 各报表对象统一打印
        /// </summary>
        /// <param name="DataPage">当前页面对象</param>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            //参数传递
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);

            //脚本
            string PrintScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";

            // The line above replaces ReportDataPage with the full URL, so calling PrintReport
            // twice on one instance doubles the prefix and query. ReportName and Attribute are
            // URL-encoded, and the URL is JavaScript-string-encoded to stay inside the
            // single-quoted window.open argument. A repeat registration under the same type and
            // key on a page is ignored.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", PrintScript);
        }

        /// <summary>
        /// 各报表处理具体数据的方法    
        /// </summary>
        /// <param name="DataPage">表页面</param>
        ///  <returns>返回Xml Data字符串</returns>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // XmlToDatatTable parses Attribute, and only its first row is read. An empty result
            // makes Rows[0] throw.
            DataTable dt = new DataTable();
            dt = XmlToDatatTable(Attribute);
            DataRow dr = dt.Rows[0];       //只有一行
            //得到报表数据
            DataSet ds = new DataSet();
            DataTable dtable = new DataTable();
            // bll_CD returns the detail rows and bll_C the header row for the same Id.
            ELBELIA.BLL.Mt.Bll_Tb_Mt_CheckOutDetail bll_CD = new ELBELIA.BLL.Mt.Bll_Tb_Mt_CheckOutDetail();
            ELBELIA.BLL.Mt.Bll_Tb_Mt_CheckOut bll_C = new ELBELIA.BLL.Mt.Bll_Tb_Mt_CheckOut();

            // The ORDER BY clause travels inside the filter text passed to GetList, with an empty
            // second argument. The Id has its single quotes doubled, so x'y becomes x''y inside
            // the quoted literal.
            dtable = bll_CD.GetList("CheckOutId='" + dr["Id"].ToString().Replace("'", "''") + "' ORDER BY MaterialTypeName ASC", "").Tables[0];
            // Copy() is needed because the fetched table still belongs to the DataSet that GetList
            // returned, and a DataTable can belong to only one DataSet.
            ds.Tables.Add(dtable.Copy());

            //产品出库信息
            DataTable dt_CheckOut = bll_C.GetList("Id='" + dr["Id"].ToString().Replace("'", "''") + "'").Tables[0];
            // Three string columns are appended to the header table; until they are assigned, they
            // read as DBNull.
            DataColumn dc = new DataColumn();
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dt_CheckOut.Columns.Add(dc);

            dc = new DataColumn();
            dc.ColumnName = "CAmount";
            dc.DataType = System.Type.GetType("System.String");
            dt_CheckOut.Columns.Add(dc);

            //扩展出库历史审核信息
            dc = new DataColumn();
            dc.ColumnName = "CheckHistoryData";
            dc.DataType = System.Type.GetType("System.String");
            dt_CheckOut.Columns.Add(dc);

            // The title combines the session's LoginCorpName with a fixed suffix. If the header
            // query returned no row, Rows[0] throws here.
            dt_CheckOut.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "出库单";

            //根据 InstanceId，得到操作历史记录
            DataTable dt_History = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString()).OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(dr["InstanceId"].ToString()), "0015");
            // The history lines are built as "user date content\n" per workflow record, in the
            // order the rows come back. An empty history leaves the string empty.
            string StrTmp = "";
            foreach (DataRow drTmp in dt_History.Rows)
            {
                StrTmp = StrTmp + drTmp["RecordUserName"].ToString() + " " + drTmp["WorkDate"].ToString() + " " + drTmp["RecordContent"].ToString() + "\n";
            }
            // Only the first header row receives the history text.
            dt_CheckOut.Rows[0]["CheckHistoryData"] = StrTmp;

            // The header goes into a second DataSet, again as a copy, so the details and the
            // header reach GenNodeXmlData separately along with ToCompress.
            DataSet ds_CheckOut = new DataSet();
            ds_CheckOut.Tables.Add(dt_CheckOut.Copy());

            //调用生成XML数据
            return ReportData.GenNodeXmlData(DataPage, ds, ds_CheckOut, ToCompress);
        }	
    }	
}
