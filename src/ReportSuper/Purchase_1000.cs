/*
 * Produces a printable purchase requisition for a browser report viewer. The constructor fixes the
 * template and paper layout, PrintReport opens the data page with the report name and Attribute
 * XML in its query string, and PrintScript writes the script that loads template and data into the
 * viewer. GetReportData reads the purchase Id and workflow InstanceId from the Attribute XML. It
 * loads the detail lines through a library call and the header through the business-layer list
 * query. It then adds title, amount and review-history columns to the header and passes both sets
 * to ReportData.GenNodeXmlData.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;

using System.Data.SqlClient;
using Dapper;
using System.Data;



using ELBELIA.BLL.CN;
using ELBELIA.BLL.IN;
using ELBELIA.BLL.SA;
using ELBELIA.BLL.SM;
using ELBELIA.BLL.OM;
using ELBELIA.BLL.AM;
using ELBELIA.BLL.SC;
using ELBELIA.BLL.FM;
using ELBELIA.BLL.BM;
using ELBELIA.BLL.CM;
using ELBELIA.BLL.PM;
using ELBELIA.BLL.MO;
using ELBELIA.BLL.DM;
using ELBELIA.BLL.OA;
using ELBELIA.BLL.WF;

using ELBELIA.BLL.PO;
using ELBELIA.BLL.Mt;

using ELBELIA.Model;
using ELBELIA.BLL;
using ELBELIA.WF.BLL;
using ELBELIA.BLL.cArchives;
using ELBELIA.BLL.InOut;
using ELBELIA.BLL.BankCash;

using ELBELIA.Web.UserControl.Gen;

using BusinessRule;

using ReportData = Libraries.ReportData;

//******************************************
//A区域    
//生成打印预览
//做法 
// 1 生成预览页面
// 2 捆绑固定的预览以及打印
// 3 捆绑报表数据
//******************************************
//B区域
//获得打印的数据
//调用相应的FunctionLibaries读取针对性数据库中的数据
//比如  FastUpdateData类
//******************************************

namespace ReportSuper
{
    //采购申请单(供购货者参考使用)
    public class Purchase_1000 : GridReport
    {
        #region 内部私有变量

        /// <summary>
        /// Backing fields all begin as empty strings (or false), which is what the getters return
        /// until a value is assigned.
        /// </summary>
        private string _ReportViewPage = ""; 	 
        private string _ReportDataPage = "";  
        private string _ReportGrf = "";

        private bool _ToCompress = false;
        private string _LoginCorpId = "";

        private string _ReportName = "";
        private string _Attribute = "";
        private string _SubReportEvent = "";
			
        /// <summary>
        /// Paper values are text because PrintScript pastes them unquoted into JavaScript, so each
        /// must read as a number; only PaperName is quoted.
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

        #endregion  
        #region 公共属性声明
        /// <summary>
        /// 报表预览页面名称
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
        /// <summary>
        /// 报表数据页面名称
        /// </summary>
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }

        /// <summary>
        /// 报表报表路径
        /// </summary>
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }
        /// <summary>
        /// 是否压缩报表数据
        /// </summary>
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }
        /// <summary>
        /// 当前登录的公司ID，用于多公司跨公司报表数据中
        /// </summary>
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }

        /// <summary>
        /// 预览报表名称
        /// </summary>
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }

        /// <summary>
        /// 报表属性XML格式字符串
        /// </summary>
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }
        /// <summary>
        /// 子报表Gotfocus的事件名称
        /// </summary>
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }

        /// <summary>
        /// 设置纸张为自定义使用的纸张大小枚举 
        /// </summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }
        /// <summary>
        /// The name is written inside double quotes in the generated script, so it must not contain
        /// a double quote.
        /// </summary>
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }
        /// <summary>
        /// 设置纸张自定义使用的宽度，单位厘米
        /// </summary>
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }
        /// <summary>
        /// 设置纸张自定义使用的高度，单位厘米
        /// </summary>
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }
        /// <summary>
        /// 设置纸张类型是纵向或横向，1表示纵向打印，2表示横向打印
        /// </summary>
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }
        /// <summary>
        /// 设置双面打印标志，1表示双面打印，0表示单面打印
        /// </summary>
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        /// <summary>
        /// 设置纸张自定义使用的左边距，单位厘米
        /// </summary>
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        /// <summary>
        /// 设置纸张自定义使用的右边距，单位厘米
        /// </summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }
        /// <summary>
        /// 设置纸张自定义使用的上边距，单位厘米
        /// </summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
        /// <summary>
        /// 设置纸张自定义使用的下边距，单位厘米
        /// </summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }
        #endregion

        /// <summary>
        /// 类的构建函数 
        /// </summary>
        public Purchase_1000()  
        {
            //纸张页面定义
            this.LoginCorpId = DefaultLoginCorpId;
            
			// The names start bare, because the following two lines combine them with base-class
			// URLs.
			this.ReportViewPage = "ReportViewCommon.aspx";
            this.ReportGrf = "Mt_Purchase.grf";
            this.ReportDataPage = "ReportDataCommon.aspx";

            // Appends the page name to the ReportViewUrl value inherited from the base class.
            this.ReportViewUrl += this.ReportViewPage;  //ctrl 固定为余下的路径.
            // ReportGrf becomes ReportGrfUrl + "Mt_Purchase.grf". ReportDataPage keeps its bare
            // name until PrintReport adds ReportDataUrl and the query string.
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;

            this.ToCompress = false;

            // PrintScript copies each of these values unchanged into a Report.Design* assignment;
            // nothing converts or checks them here.
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperWidth = "21";
            this.PaperLength = "29.7";
            this.PaperOrientation = "2";

            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "1";
            this.BottomMargin = "1";
        }

        /// <summary>
        /// 设置页面预览的JavaScript语句
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintScript(Page DataPage)
        {
            // The generated statements run in order: create the viewer, load the template, load
            // the data, override paper settings, attach the report, restart the viewer.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");

            sb.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data address is read from the base-class member Data rather than from
            // ReportDataPage, so PrintReport's rewrite of that property does not reach this
            // script.
            sb.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");

            sb.Append("CreateReport(\"Report\");\r\n");

            // The template loads before the Design* assignments, so those assignments are made on
            // the report that already holds it.
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Joined without quotes, an empty value would produce "Report.DesignPaperSize = ;",
            // which fails to parse in the browser.
            sb.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            sb.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            sb.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            sb.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            sb.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");

            sb.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            sb.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            sb.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            sb.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            sb.Append("var IFReport= Report.MyInterface;\r\n");
 
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            // Stop then Start follow the assignment, so the viewer restarts with the newly
            // attached report.
            sb.Append("ReportViewer.Stop();\r\n");
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");

            // Written directly into the response at the current output position, not through
            // ClientScript.
            DataPage.Response.Write(sb.ToString());
        }

        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintReport(Page DataPage)
        {
            //取报表数据
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(this.ReportName) + "&Attribute=" + HttpUtility.UrlEncode(this.Attribute);

            // The previous line replaced ReportDataPage with ReportDataUrl +
            // "ReportDataCommon.aspx?ReportName=…&Attribute=…", with both values URL-encoded so
            // that XML characters pass through the query. Calling again on the same instance would
            // prefix that full URL a second time.
            string strjs = "<script language=\"javascript\" >window.open('" + this.ReportDataPage + "');</script>";
            // ClientScriptManager keeps only the first script registered under this type and the
            // key "PrintGridReport" on a page.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strjs);
        }

        /// <summary>
        /// 得到报表数据
        /// </summary>
        /// <param name="DataPage">页面引用</param>
        /// <returns>字符串，格式为NodeXmlData结构，每个节点为数据列表的DataSchema结构</returns>
        public override string GetReportData(Page DataPage)
        {
            // Only the first row of the table parsed from the Attribute XML is used. It needs Id
            // and InstanceId, and an empty table makes Rows[0] throw IndexOutOfRangeException.
            DataTable dt = XmlToDatatTable(this.Attribute);
            DataRow dr = dt.Rows[0];

            //----------------------------------------------------------------------------
            //得到你需要的数据，dsReport.Tables[0]为第一个dataschema的数据，以此类推
            DataSet dsData = new DataSet();
            DataTable dtData = new DataTable();

            //需要处理的业务类
            Bll_Tb_Mt_PurchaseDetail bPurchaseDetail = new Bll_Tb_Mt_PurchaseDetail();
            Bll_Tb_Mt_Purchase bPurchase = new Bll_Tb_Mt_Purchase();
            // GetModel below loads the purchase for the same Id into this variable, but the report
            // header rows come from GetList.
            ELBELIA.Model.Mt.Tb_Mt_Purchase mPurchase = new ELBELIA.Model.Mt.Tb_Mt_Purchase();

            // Detail lines come from the library call with the session connection string and Id,
            // and only the first table is kept. It is copied before being added to dsData, because
            // a table owned by the returned DataSet cannot be added to a second DataSet.
            dtData = Libraries.Purchase.GetPurchaseDetailList(DataPage.Session["LoginSQLConnStr"].ToString(), dr["Id"].ToString()).Tables[0];

            //增加了需要报表显示的其他字段在这里处理
            dsData.Tables.Add(dtData.Copy());

            //----------------------------------------------------------------------------
            //得到你需要的数据，dsReport.Tables[0]为第一个dataschema的数据，以此类推
            mPurchase = bPurchase.GetModel(dr["Id"].ToString());
            // The filter doubles single quotes, so an Id of a'b becomes Id='a''b' and stays one
            // literal. Rows[0] is used below, so a purchase must match or the method throws.
            DataTable dtReport = bPurchase.GetList("Id='" + dr["Id"].ToString().Replace("'", "''") + "'").Tables[0];

            //动态构造表结构
            DataColumn dc = new DataColumn();
            // Three string columns are added to the loaded header table and stay empty until
            // assigned.
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dtReport.Columns.Add(dc);

            dc = new DataColumn();
            // CAmount is not given a value anywhere in this method, so it reaches GenNodeXmlData
            // as DBNull on every row.
            dc.ColumnName = "CAmount";
            dc.DataType = System.Type.GetType("System.String");
            dtReport.Columns.Add(dc);

            dc = new DataColumn();
            dc.ColumnName = "CheckHistoryData";
            dc.DataType = System.Type.GetType("System.String");
            dtReport.Columns.Add(dc);

            //公司名称
            dtReport.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "采购申请单";

            //审核处理历史数据
            TWOAWorkFlow twoawf = new TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
            //工单审核的流程编号在WF系统初始化的时候自动生成
            DataTable dtRecord = twoawf.OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(dr["InstanceId"].ToString()), "0015");
            // Review records for InstanceId (converted by AppGlobal.StrToInt) with the fixed code
            // "0015" become one "user date content" line each. For example, two records yield "u1
            // d1 ok\nu2 d2 ok\n", and none yields an empty string.
            string strRecordContent = "";
            foreach (DataRow drR in dtRecord.Rows)
            { strRecordContent = strRecordContent + drR["RecordUserName"].ToString() + " " + drR["WorkDate"].ToString() + " " + drR["RecordContent"].ToString() + "\n"; }
            // Only the first header row receives the history text and the title; any further rows
            // keep empty values in both columns.
            dtReport.Rows[0]["CheckHistoryData"] = strRecordContent;

            //增加了需要报表显示的其他字段在这里处理
            DataSet dsReport = new DataSet();
            // The header copy goes into its own DataSet, so GenNodeXmlData receives detail lines
            // and header as separate sets, together with ToCompress, which the constructor leaves
            // false.
            dsReport.Tables.Add(dtReport.Copy());

            //----------------------------------------------------------------------------
            //在这里集合成要输出的结果给NodeXML
            return ReportData.GenNodeXmlData(DataPage, dsData, dsReport, this.ToCompress);
        }
    }
}
