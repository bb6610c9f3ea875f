/*
 * Builds the reimbursement form report, whose template is Reimbursement1319.grf, and hands its
 * data to the print viewer as XML. The constructor turns the view page and template into full URLs
 * and sets the paper layout. PrintScript writes a client script that loads the template and data,
 * applies the paper settings and binds a sub-report named SubReportOne. PrintReport instead opens
 * the data page in a new window with SubReportEvent=1 in the query. GetReportData reads the
 * reimbursement header by InfoId and adds either workflow node records with each user's hand
 * signature or a copy of the detail table held in session.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppModule;
using DBComTables.OAPublicWork;
using DBComTables.Sys;
using DBComTables.MedicalOrg;
using BusinessRule;
using DBComTables.Club;

namespace ReportSuper
{
    /// <summary>
    /// 报销单报表
    /// </summary>
    public class OAReimbursement_1319 : GridReport
    {
        /// <summary>
        /// Backing fields for the GridReport properties overridden below. The constructor leaves
        /// ReportName, Attribute, SubReportEvent and PrintDuplex empty.
        /// </summary>
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        private string _ReportName = "";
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

        public override string ReportViewPage { get { return _ReportViewPage; } set { _ReportViewPage = value; } }
        public override string ReportDataPage { get { return _ReportDataPage; } set { _ReportDataPage = value; } }
        public override string ReportGrf { get { return _ReportGrf; } set { _ReportGrf = value; } }
        public override bool ToCompress { get { return _ToCompress; } set { _ToCompress = value; } }
        public override string LoginCorpId { get { return _LoginCorpId; } set { _LoginCorpId = value; } }
        public override string ReportName { get { return _ReportName; } set { _ReportName = value; } }
        public override string Attribute { get { return _Attribute; } set { _Attribute = value; } }
        public override string SubReportEvent { get { return _SubReportEvent; } set { _SubReportEvent = value; } }
        public override string PaperSize { get { return _PaperSize; } set { _PaperSize = value; } }
        public override string PaperName { get { return _PaperName; } set { _PaperName = value; } }
        public override string PaperWidth { get { return _PaperWidth; } set { _PaperWidth = value; } }
        public override string PaperLength { get { return _PaperLength; } set { _PaperLength = value; } }
        public override string PaperOrientation { get { return _PaperOrientation; } set { _PaperOrientation = value; } }
        public override string PrintDuplex { get { return _PrintDuplex; } set { _PrintDuplex = value; } }
        public override string LeftMargin { get { return _LeftMargin; } set { _LeftMargin = value; } }
        public override string RightMargin { get { return _RightMargin; } set { _RightMargin = value; } }
        public override string TopMargin { get { return _TopMargin; } set { _TopMargin = value; } }
        public override string BottomMargin { get { return _BottomMargin; } set { _BottomMargin = value; } }
        /// <summary>
        /// 构造方法，实始化对象属性
        /// </summary>
        public OAReimbursement_1319()
		{
			// Inherited base URLs are prefixed here, so ReportGrf becomes ReportGrfUrl +
			// "Reimbursement1319.grf". ReportDataPage stays relative until a print method prefixes
			// it.
			LoginCorpId = DefaultLoginCorpId;//登录帐套ID
			ReportViewPage = "ReportViewCommon.aspx";//报表二次打印页面
			ReportGrf = "Reimbursement1319.grf";//报表文件
			ReportDataPage = "ReportDataCommon.aspx";
			ReportViewUrl += ReportViewPage;
			ReportGrf = ReportGrfUrl + ReportGrf;
			ToCompress = false;//压缩
			// These strings go into the script unquoted, so each must be a valid numeric literal.
			// The page is 21 wide by 29.7 long with 2.5 on every margin.
			PaperSize = "256";//纸张大小ID
			PaperName = "自定义纸张";//
			PaperLength = "29.7";//纸长度
			PaperWidth = "21";//纸宽度
			PaperOrientation = "1";//打印方向
			LeftMargin = "2.5";//左边距
			RightMargin = "2.5";//右边距
			TopMargin = "2.5";//上边距
			BottomMargin = "2.5";//下边距
		}

        /// <summary>
        /// 脚本打印
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintScript(Page DataPage)
        {
            // Appends to the current value, so it expects the relative page name set by the
            // constructor. A null ReportName or Attribute becomes an empty, escaped query value.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + Uri.EscapeDataString(ReportName ?? "") + "&Attribute=" + Uri.EscapeDataString(Attribute ?? "");
			StringBuilder StrScript = new StringBuilder();
			// Response.Write puts the script straight into the response body at the current point
			// of output.
			StrScript.Append("<script language=\"javascript\">\r\n");
			StrScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
			StrScript.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
			StrScript.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
			StrScript.Append("CreateReport(\"Report\");\r\n");
			StrScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
			StrScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
			// Paper settings are applied after the template and data loads and before the report
			// is handed to ReportViewer.
			StrScript.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
			StrScript.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
			StrScript.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
			StrScript.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
			StrScript.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
			StrScript.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
			StrScript.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
			StrScript.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
			StrScript.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
			StrScript.Append("var IFReport= Report.MyInterface;\r\n");
			StrScript.Append("ReportViewer.Report = IFReport;\r\n");
			// The sub-report is created and bound between Stop and Start.
			StrScript.Append("ReportViewer.Stop();\r\n");
			StrScript.Append("CreateReport(\"SubReportOne\");");
			// ControlByName looks up a control named SubReportOne in the template loaded from
			// ReportGrf, so that template must contain it.
			StrScript.Append("ReportViewer.Report.ControlByName(\"SubReportOne\").AsSubReport.Report = SubReportOne.MyInterface;");
			StrScript.Append("SubReportOne.LoadDataFromURL(\"" + Data_2.ToString() + "\");");
			StrScript.Append("ReportViewer.Start();\r\n");
			StrScript.Append("</script>");
			DataPage.Response.Write(StrScript.ToString());
        }

        /// <summary>
        /// 直接打印
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintReport(Page DataPage)
        {
            // SubReportEvent=1 in this URL selects the workflow branch of GetReportData.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?SubReportEvent=1&ReportName=" + Uri.EscapeDataString(ReportName ?? "") + "&Attribute=" + Uri.EscapeDataString(Attribute ?? "");
            string strScript = "<script language=\"javascript\" >window.open('" + ReportDataPage + "');</script>";
            // ASP.NET emits a startup script only once for the same type and key in a page, so
            // repeated calls in one request open one window.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strScript);
        }

        public override string GetReportData(Page DataPage)
        {
			// Attributes come from the Session, not from the Attribute property. A missing session
			// value throws on ToString, and an empty table throws on Rows[0].
			DataRow Attr = XmlToDatatTable(DataPage.Session["Attribute"].ToString()).Rows[0];
			DataTable dtActive = null;
			if (SubReportEvent.ToString() == "1")
			{
				BusinessRule.TWOAWorkFlow tWOAWorkFlow = new TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
				// Convert.ToInt32 throws FormatException if InstanceId is not numeric.
				dtActive = tWOAWorkFlow.OAWorkFlow_GetWorkFlowNodeRecord_Filter(Convert.ToInt32(Attr["InstanceId"].ToString()), Attr["InstanceTypeCode"].ToString());
				// HandSign starts out null in every row and is filled only where a user record is
				// found.
				DataColumn dc = new DataColumn();
				dc.ColumnName = "HandSign";
				dc.DataType = Type.GetType("System.String");
				dtActive.Columns.Add(dc);
				TbSysUser UserEntity = new TbSysUser();
				foreach (DataRow drActive in dtActive.Rows)
				{
					// Doubling single quotes keeps the user code inside its SQL string literal.
					UserEntity.SQLEx = " AND UserCode='" + drActive["UserCode"].ToString().Replace("'", "''") + "'";
					// Runs one user query per node row. If no user matches, HandSign stays null
					// for that row.
					DataTable dbSignData = (new TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString())).Sys_User_Base_Filter(ref UserEntity);
					if (dbSignData.Rows.Count > 0)
					{
						drActive["HandSign"] = dbSignData.Rows[0]["HandSign"].ToString();
					}
				}
			}
			else
			{
				// Copy gives a detached table, so the table held in session is not attached to
				// GridDS or changed.
				dtActive = ((DataTable)DataPage.Session["Tb_OAPublicWork_TbOAPublicWorkReimbursementDetail"]).Copy();
			}
            //============================数据
			TbOAPublicWorkReimbursement ReimbursementEntity = new TbOAPublicWorkReimbursement();
			// InfoId passes through StrToInt, so it reaches the SQL as a formatted integer, not
			// raw text.
			ReimbursementEntity.SQLEx = " AND InfoID=" + AppGlobal.StrToInt(Attr["InfoId"].ToString()).ToString();
			DataTable dtMain = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString()).OAPublicWork_Reimbursement_Filter(ref ReimbursementEntity);
			DataColumn dc1 = new DataColumn();
			dc1.ColumnName = "AllFileCount";
			dc1.DataType = Type.GetType("System.String");
			dtMain.Columns.Add(dc1);
			// Only the detail branch sums FileCount. For rows with 2 and 3, every header row gets
			// "5"; in the workflow branch AllFileCount stays null.
			if (SubReportEvent.ToString() != "1")
			{
                int iAllFileCount = 0;//申请报销总附件数量
                foreach (DataRow dr in dtActive.Rows)
                {
                    iAllFileCount = iAllFileCount + AppGlobal.StrToInt(dr["FileCount"].ToString());
                }
                foreach (DataRow dr1 in dtMain.Rows)
                {
                    dr1["AllFileCount"] = iAllFileCount.ToString();
                }
			}
           //=====================数据

			DataSet ReportDS = new DataSet();
			// The header goes into ReportDS and the detail or workflow rows into GridDS, and both
			// are serialised together by GenNodeXmlData.
			ReportDS.Tables.Add(dtMain);
			DataSet GridDS = new DataSet();
			GridDS.Tables.Add(dtActive);
            return ReportData.GenNodeXmlData(DataPage, GridDS, ReportDS, ToCompress);
        }
    }
}
