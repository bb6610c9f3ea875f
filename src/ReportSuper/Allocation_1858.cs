/*
 * Builds the printable material transfer slip for one record named in the Attribute XML. The
 * constructor sets the template and page URLs and the paper settings. PrintReport opens the data
 * page in a new window, with ReportName and Attribute in its query string. PrintScript writes a
 * client script that loads the template and its data, applies the paper settings and restarts the
 * viewer. GetReportData reads detail rows and a header row from two database views, fills a title
 * and the approval history into the header, and returns what ReportData.GenNodeXmlData builds from
 * both sets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELBELIA.DBUtility;
using Common;
using Libraries;
using ELBELIA.BLL.Mt;
using ELBELIA.BLL.OA;
using BusinessRule;
using ELBELIA.BLL;
using ELBELIA.Model;
using Dapper;

namespace ReportSuper
{
    /// <summary>
    /// 材料调拨单 使用
    /// </summary>
    public class Allocation_1858 : GridReport
    {
        /// <summary>
        /// Backing fields for the overridden properties below; each starts empty or false until the
        /// constructor assigns it.
        /// </summary>
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        /// <summary>
        /// Passed as the last argument to ReportData.GenNodeXmlData at the end of GetReportData.
        /// </summary>
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        /// <summary>
        /// XML text that GetReportData parses with XmlToDatatTable; only the first row is read, and
        /// it must carry Id and InstanceId columns.
        /// </summary>
        private string _Attribute = "";
        private string _ReportName = "";
        private string _SubReportEvent = ""; //打印后触发的事件，参数view\design\setup等
        /// <summary>
        /// The paper fields hold text that PrintScript splices into JavaScript as it stands, so the
        /// numeric ones must be valid number literals; only PaperName is quoted.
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
        /// The overrides below only read and write their backing fields, with no checks or
        /// conversion.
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
        public Allocation_1858()
        {
            LoginCorpId = DefaultLoginCorpId;
            // ReportViewPage must be set before ReportViewUrl is extended with it just below, or
            // an empty name would be appended.
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Mt_Allocation_1858.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            //复制参数
            ReportViewUrl += ReportViewPage;
            // The bare file name set above is replaced by ReportGrfUrl plus that name, so each
            // instance applies the prefix once, here.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;

            //页面设置
            PaperSize = "256";     //系统纸张
            PaperName = "自定义纸张";  //系统纸张
            // Width 24.5 and length 9.5 are emitted as the literals 24.5 and 9.5 in PrintScript.
            PaperWidth = "24.5";       //纸宽
            PaperLength = "9.5";      //纸高   
            PaperOrientation = "1";    //纸张方向，1-纵，2-横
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
            // The script creates the viewer, loads the template before its data, sets paper values
            // on Report, then hands Report.MyInterface to the viewer and stops and starts it.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The script variable ReportDataPage takes its value from Data.ToString(); the
            // ReportDataPage property is not read here.
            sb.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Numeric values go in unquoted: PaperSize "256" gives "Report.DesignPaperSize =
            // 256;", and an empty value would leave "= ;" in the script.
            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");        //系统纸张           
            sb.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");   //系统纸张           
            sb.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");          //纸宽
            sb.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");        //纸高     
            sb.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");  //纸张方向，1-纵，2-横  0页面方向错误
            sb.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");         //左边距
            sb.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");          //右边距
            sb.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");           //上边距
            sb.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");          //下边距
            sb.Append("var IFReport= Report.MyInterface;\r\n");
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            sb.Append("ReportViewer.Stop();\r\n");
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");
            // Written straight into the response at whatever point of page output this method is
            // called.
            DataPage.Response.Write(sb.ToString());
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            // Both values are URL-encoded so XML characters in Attribute survive the query string.
            // The property is overwritten with the full URL, so a second call on the same instance
            // would prefix it again.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode escapes quotes and backslashes so the URL can sit inside the
            // single-quoted window.open argument.
            string script = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // ClientScriptManager ignores a second registration with the same type and key, so the
            // window opens once per page request.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", script);
        }

        /// <summary>
        /// 打印数据
        /// </summary>
        /// <returns></returns>
        public override string GetReportData(Page DataPage)
        {
            // Rows[0] throws IndexOutOfRangeException if the Attribute XML yields no rows.
            DataTable dtPara = XmlToDatatTable(Attribute);
            DataRow drPara = dtPara.Rows[0];
            DataSet ds = new DataSet();
            DataTable dtReport = new DataTable();

            Bll_Tb_Mt_AllocationDetail bll = new Bll_Tb_Mt_AllocationDetail();
            Bll_Tb_Mt_Allocation bll_Allocation = new Bll_Tb_Mt_Allocation();
            // The connection string comes from session state; if "LoginSQLConnStr" is missing,
            // ToString throws NullReferenceException.
            IDbConnection conn = new SqlConnection(DataPage.Session["LoginSQLConnStr"].ToString());
            // The detail view is filtered by AllocationId through a Dapper parameter, with Id
            // passed as a string; only the first table of the converted set is used.
            dtReport = Dapper.DataConversion.ToDataSet(Dapper.SqlMapper.ExecuteReader(conn, "SELECT * FROM View_Material_AllocationDetail_Sel_File WHERE AllocationId=@Id", new { Id = drPara["Id"].ToString() }, null, null, System.Data.CommandType.Text)).Tables[0]; ;
          
            conn.Dispose();
            // A DataTable can belong to only one DataSet, and dtReport already belongs to the set
            // made by ToDataSet, so a copy is added instead.
            ds.Tables.Add(dtReport.Copy());

            //抬头
            conn = new SqlConnection(DataPage.Session["LoginSQLConnStr"].ToString());
            // The header row for the same Id; later steps write to Rows[0], so this view must
            // return at least one row for the Id.
            DataTable dt = Dapper.DataConversion.ToDataSet(Dapper.SqlMapper.ExecuteReader(conn, "SELECT * FROM View_Mt_Sel_Allocation_File WHERE Id=@Id", new { Id = drPara["Id"].ToString() }, null, null, System.Data.CommandType.Text)).Tables[0];
            DataColumn dc;
            dc = new DataColumn();
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            // These string columns are added after the query so the template can bind them;
            // CAmount is added but not filled in this method.
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CAmount";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CheckHistoryData";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
          
            // The title is the company name from session state followed by "调拨单".
            dt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "调拨单";

            //取出历史审批数据
            DataTable dtCheckHistory = new TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString()).OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(drPara["InstanceId"].ToString()), "0015");
            string CheckHistoryData = "";
            foreach (DataRow dr in dtCheckHistory.Rows)
            {
                // Each record becomes one line "user date content" ending in "\n"; two records
                // give two lines, and no records leave an empty string.
                CheckHistoryData += dr["RecordUserName"].ToString() + " " + dr["WorkDate"].ToString() + " " + dr["RecordContent"].ToString() + "\n";
            }
            dt.Rows[0]["CheckHistoryData"] = CheckHistoryData;
           
            DataSet dsReport = new DataSet();
            // dt also belongs to the set made by ToDataSet, so its copy goes into the header set.
            dsReport.Tables.Add(dt.Copy());

            // Detail rows and the single header row are passed as separate sets, together with
            // ToCompress.
            return ReportData.GenNodeXmlData(DataPage, ds, dsReport, ToCompress);
        }
    }
}
