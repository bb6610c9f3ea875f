/*
 * Serves the MaterialStatOrgan_2.grf grid report. The data comes from
 * TWMaterial.Club_Receipt_StoreStaticsOrganCommIDs_2, filtered by organisation codes, CommIDs, a
 * date range, MerchName and nIsInOut. The constructor sets the template link, page names and paper
 * layout. PrintReport builds the data URL from ReportName and Attribute and registers a script
 * that opens the viewer with it. PrintScript emits the script that loads template and data into
 * the viewer. GetReportData decodes Attribute, runs the query, pairs the result with a
 * CommNames/StartDate/EndDate row read from session, and returns the XML from the inherited
 * ReportData helper.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Exc;
using System.Web.UI;
using BusinessRule;
using DBUtility;

namespace ReportSuper
{
    /// <summary>
    /// 机构别物料入出库统计快速查询表
    /// </summary>
    public class MaterialStatOrgan2_1000 : GridReport
    {
        #region 父类属性重写
        /// <summary>
        /// The overrides below each wrap a private field that starts as "" (false for ToCompress).
        /// The constructor sets most of them, while ReportName, Attribute, SubReportEvent and
        /// PrintDuplex are left to callers.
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
        /// <summary>
        /// Attribute is the XML parameter text. PrintReport puts it URL-encoded into the data link,
        /// and GetReportData reads it back through XmlToDatatTable.
        /// </summary>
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
            get
            {
                return _PaperName;
            }
            set
            {
                _PaperName = value;
            }
        }
        private string _PaperWidth = "";
        public override string PaperWidth
        {
            get
            {
                return _PaperWidth;
            }
            set
            {
                _PaperWidth = value;
            }
        }
        private string _PaperLength = "";
        public override string PaperLength
        {
            get
            {
                return _PaperLength;
            }
            set
            {
                _PaperLength = value;
            }
        }
        private string _PaperOrientation = "";
        public override string PaperOrientation
        {
            get
            {
                return _PaperOrientation;
            }
            set
            {
                _PaperOrientation = value;
            }
        }
        private string _PrintDuplex = "";
        public override string PrintDuplex
        {
            get
            {
                return _PrintDuplex;
            }
            set
            {
                _PrintDuplex = value;
            }
        }
        private string _LeftMargin = "";
        public override string LeftMargin
        {
            get
            {
                return _LeftMargin;
            }
            set
            {
                _LeftMargin = value;
            }
        }
        private string _RightMargin = "";
        public override string RightMargin
        {
            get
            {
                return _RightMargin;
            }
            set
            {
                _RightMargin = value;
            }
        }
        private string _TopMargin = "";
        public override string TopMargin
        {
            get
            {
                return _TopMargin;
            }
            set
            {
                _TopMargin = value;
            }
        }
        private string _BottomMargin = "";
        public override string BottomMargin
        {
            get
            {
                return _BottomMargin;
            }
            set
            {
                _BottomMargin = value;
            }
        }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public MaterialStatOrgan2_1000()
        {
            //报表默认参数
            this.LoginCorpId = this.DefaultLoginCorpId;
            // The order of these steps matters. ReportViewUrl has the view page name appended to
            // its inherited value. ReportGrf first holds MaterialStatOrgan_2.grf and is then
            // prefixed with ReportGrfUrl, so the file name has to be assigned before that line.
            this.ReportViewPage = "ReportViewCommon.aspx";
            //报表格式文件命名原则：报表模块模板.grf
            this.ReportGrf = "MaterialStatOrgan_2.grf";
            //程序默认论证页面
            this.ReportDataPage = "ReportDataCommon.aspx";
            //视图地址
            this.ReportViewUrl += this.ReportViewPage;
            //报表格式文件物理外链地址
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
            //是否压缩
            this.ToCompress = false;

            // These values reach the client script unquoted, so each must be valid JavaScript
            // numeric text. Only PaperName is quoted in the output.
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperLength = "42";
            this.PaperWidth = "29.7";
            this.PaperOrientation = "2";
            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "2.5";
            this.BottomMargin = "2.5";
        }
        /// <summary>
        /// 报表预览
        /// </summary>
        /// <param name="DataPage">数据传输页面</param>
        public override void PrintScript(Page DataPage)
        {
            //输出报表视图结果
            System.Text.StringBuilder Script = new System.Text.StringBuilder();

            // Viewer first, then report object, template and data loads, then layout, and finally
            // the hand-over to the viewer.
            Script.Append("<script language=\"javascript\">\r\n");
            Script.Append("CreatePrintViewer(\"\", \"\");\r\n");
            Script.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data URL written here is the inherited Data value. The ReportDataPage property
            // is not used in this method.
            Script.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            Script.Append("CreateReport(\"Report\");\r\n");
            Script.Append("Report.LoadFromURL(ReportGrf);\r\n");
            Script.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Because these lines come after LoadFromURL in the script, the constructor's paper
            // settings are assigned after the template request.
            Script.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            Script.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            Script.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            Script.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            Script.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            Script.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            Script.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            Script.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            Script.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            // After receiving MyInterface, the viewer is stopped and restarted so that it runs
            // with the newly assigned report.
            Script.Append("var IFReport= Report.MyInterface;\r\n");
            Script.Append("ReportViewer.Report = IFReport;\r\n");
            Script.Append("ReportViewer.Stop();\r\n");
            Script.Append("ReportViewer.Start();\r\n");
            Script.Append("</script>");

            // The script is written directly into the response at the point of this call.
            DataPage.Response.Write(Script.ToString());
        }
        /// <summary>
        /// 报表输出
        /// </summary>
        /// <param name="DataPage">数据传输页面</param>
        public override void PrintReport(Page DataPage)
        {
            //临时数据
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage
                + "?ReportName=" + System.Web.HttpUtility.UrlEncode(this.ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(this.Attribute);
            //打开预览
            string Script = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(this.ReportViewUrl + "?ReportName=" + System.Web.HttpUtility.UrlEncode(this.ReportName.ToString()) + "&ReportGrf=" + System.Web.HttpUtility.UrlEncode(this.ReportGrf)
                + "&ReportDataPage=" + System.Web.HttpUtility.UrlEncode(this.ReportDataPage)) + "');</script>";
            // The data URL is rebuilt by prefixing ReportDataUrl to the current ReportDataPage,
            // which is expected to still hold the constructor's bare name. Nested encoding keeps
            // the data URL whole: its own ?ReportName=…&Attribute=… is percent-encoded into one
            // ReportDataPage value of the viewer link. JavaScriptStringEncode then makes that link
            // safe inside window.open's single-quoted string. Registration under type and key
            // PrintGridReport means a second registration on the same page is not added.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", Script);
        }
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="DataPage">数据传输页面</param>
        public override string GetReportData(Page DataPage)
        {
            //查询SQL
            DataTable dtRuleXml = this.XmlToDatatTable(this.Attribute);
            // Rows[0] throws when the parsed Attribute has no rows. Each column named below must
            // be present, or the DataRow indexer throws.
            DataRow drXml = dtRuleXml.Rows[0];

            #region 查询集

            DataSet dsData = new DataSet();


            DataTable dt = new DataTable();
            // The session key LoginSQLConnStr supplies the connection string, and a missing value
            // makes ToString throw. The filter values are passed as text, with nIsInOut converted
            // by AppGlobal.StrToInt.
            dt = new TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_Receipt_StoreStaticsOrganCommIDs_2
            (
                drXml["OrganCodes"].ToString(),
                drXml["CommIDs"].ToString(),
                drXml["FeesStateDate"].ToString(),
                drXml["FeesEndDate"].ToString(),
                drXml["MerchName"].ToString(),
                AppGlobal.StrToInt(drXml["nIsInOut"].ToString())
            );


            // The query result is the single table of the data set.
            dsData.Tables.Add(dt);
            #endregion

            #region 查询条件集

            // The condition table has one row of three string columns: CommNames, StartDate and
            // EndDate. They are copied from the session keys of the same names rather than from
            // Attribute, so those keys must be set beforehand.
            DataTable dtCondition = new DataTable();
            DataColumn dcCommNames = new DataColumn();
            dcCommNames.ColumnName = "CommNames";
            dcCommNames.DataType = System.Type.GetType("System.String");
            dtCondition.Columns.Add(dcCommNames);

            DataColumn dcStartDate = new DataColumn();
            dcStartDate.ColumnName = "StartDate";
            dcStartDate.DataType = System.Type.GetType("System.String");
            dtCondition.Columns.Add(dcStartDate);

            DataColumn dcEndDate = new DataColumn();
            dcEndDate.ColumnName = "EndDate";
            dcEndDate.DataType = System.Type.GetType("System.String");
            dtCondition.Columns.Add(dcEndDate);

            DataRow dr = dtCondition.NewRow();
            dtCondition.Rows.Add(dr);
            dtCondition.Rows[0]["CommNames"] = DataPage.Session["CommNames"].ToString();
            dtCondition.Rows[0]["StartDate"] = DataPage.Session["StartDate"].ToString();
            dtCondition.Rows[0]["EndDate"] = DataPage.Session["EndDate"].ToString();

            DataSet dsConditionData = new DataSet();
            dsConditionData.Tables.Add(dtCondition);

            #endregion

            // The data set, the condition set and ToCompress are combined by the inherited
            // ReportData helper into the returned string.
            return base.ReportData.GenNodeXmlData(DataPage, dsData, dsConditionData, this.ToCompress);
        }
    }
}
