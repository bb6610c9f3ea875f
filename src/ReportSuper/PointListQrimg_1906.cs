/*
 * Serves the PointListQrimg_1906.grf grid report, listing rows of View_Tb_Cp_PointList chosen by
 * id. The page layout is width 7, length 5, with zero margins. PrintReport builds the data URL
 * from ReportName and Attribute and opens that data page directly, while PrintScript writes the
 * viewer script that loads template and data. GetReportData reads a comma-separated IdList from
 * Attribute and queries the view in two batches, the first 151 ids and then the rest. It merges
 * the batches and hands the result to GenNodeXmlData as both the data set and the condition set.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Exc;
using HM.BLL.Eq;
using System.Web.UI;
using BusinessRule;

namespace ReportSuper
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class PointListQrimg_1906 : GridReport
    {
        #region 父类属性重写
        /// <summary>
        /// Each override below keeps its value in a private field that starts as "" (false for
        /// ToCompress). The constructor sets most of them, and ReportName, Attribute,
        /// SubReportEvent and PrintDuplex are left to callers.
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
        /// The XML parameter text. It holds the IdList read by GetReportData and is URL-encoded
        /// into the data link by PrintReport.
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
        public PointListQrimg_1906()
        {
            //报表默认参数
            this.LoginCorpId = this.DefaultLoginCorpId;
            // ReportViewUrl has the view page name appended to its inherited value. ReportGrf is
            // assigned its file name first and then prefixed with ReportGrfUrl, so this order must
            // be kept.
            this.ReportViewPage = "ReportViewCommon.aspx";
            //报表格式文件命名原则：报表模块模板.grf
            this.ReportGrf = "PointListQrimg_1906.grf";
            //程序默认论证页面
            this.ReportDataPage = "ReportDataCommon.aspx";
            //视图地址
            this.ReportViewUrl += this.ReportViewPage;
            //报表格式文件物理外链地址
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
            //是否压缩
            this.ToCompress = false;

            // Width, length, orientation and margins are written unquoted into the viewer script,
            // so each must be numeric text. PaperName is the only quoted value.
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperWidth = "7";
            this.PaperLength = "5";
            this.PaperOrientation = "1";
            this.LeftMargin = "0";
            this.RightMargin = "0";
            this.TopMargin = "0";
            this.BottomMargin = "0";
        }
        /// <summary>
        /// 报表预览
        /// </summary>
        /// <param name="DataPage">数据传输页面</param>
        public override void PrintScript(Page DataPage)
        {
            //输出报表视图结果
            System.Text.StringBuilder Script = new System.Text.StringBuilder();

            // The script builds the viewer, then the report, requests template and data, applies
            // the layout, and finally gives the report to the viewer.
            Script.Append("<script language=\"javascript\">\r\n");
            Script.Append("CreatePrintViewer(\"\", \"\");\r\n");
            Script.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data URL in the script is the inherited Data value, not ReportDataPage.
            Script.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            Script.Append("CreateReport(\"Report\");\r\n");
            Script.Append("Report.LoadFromURL(ReportGrf);\r\n");
            Script.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            Script.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            Script.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            Script.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            Script.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            Script.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            Script.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            Script.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            Script.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            Script.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            // The viewer takes MyInterface and is then stopped and started again so it runs with
            // this report.
            Script.Append("var IFReport= Report.MyInterface;\r\n");
            Script.Append("ReportViewer.Report = IFReport;\r\n");
            Script.Append("ReportViewer.Stop();\r\n");
            Script.Append("ReportViewer.Start();\r\n");
            Script.Append("</script>");

            // The script is written straight into the response at this point.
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
            string Script = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');</script>";
            // Unlike PrintScript's viewer flow, the window opens the data URL itself:
            // ReportDataUrl, then ReportDataCommon.aspx, then the encoded ReportName and
            // Attribute. ReportDataPage is rebuilt from its current value, so it must still hold
            // the constructor's bare name. JavaScriptStringEncode keeps the URL intact inside the
            // single-quoted window.open argument.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", Script);
        }
        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="DataPage">数据传输页面</param>
        public override string GetReportData(Page DataPage)
        {
            Bll_Tb_Eq_Equipment BEquipment = new Bll_Tb_Eq_Equipment();
            //查询SQL
            DataTable dtRuleXml = this.XmlToDatatTable(this.Attribute);
            // Only the first parsed row is used, and an Attribute that parses to no rows makes
            // Rows[0] throw.
            DataRow drXml = dtRuleXml.Rows[0];
            // These start empty. If the IdList branch is skipped, SourceData ends up with one
            // table that has no columns.
            DataTable dtPointList = new DataTable();
            DataTable dtPointListHeight = new DataTable();
            if (drXml["IdList"] != null)
            {
                int Pagesize;
                int PageCount;
                int intBeginPageIndex = 1;
                int intEndPageIndex = 65535;
                // The list is split on commas. Empty pieces, such as those from a trailing comma
                // or ",,", are skipped in the loop.
                string[] strIdList = drXml["IdList"].ToString().Split(',');
                // Both filters keep only rows whose ISDELETE is null or 0. Each begins with AND,
                // so GetList receives a fragment to append rather than a full WHERE clause.
                string strWhere = "AND ISNULL(ISDELETE,0)=0 ";
                string strWhereHeight = "AND ISNULL(ISDELETE,0)=0 ";
                if (strIdList != null)
                {
                    string IdList = "";
                    string IdListHeight = "";
                    for (int i = 0; i < strIdList.Length; i++)
                    {
                        // Indices 0 to 150 go to the first batch and the rest to the second. For
                        // example, 200 ids put 151 in IdList and 49 in IdListHeight. Each id is
                        // wrapped in single quotes, with any embedded quote doubled.
                        if(i>150)
                        {
                            if (!string.IsNullOrEmpty(strIdList[i])) IdListHeight = IdListHeight + ",'" + strIdList[i].Replace("'", "''") + "'";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strIdList[i])) IdList = IdList + ",'" + strIdList[i].Replace("'", "''") + "'";
                        }
                        
                    }
                    // Substring drops the leading comma, so ",'a','b'" becomes "'a','b'". When the
                    // first batch is empty, AND 1 = 0 makes the first query return no rows.
                    if (IdList.Length > 0)
                    {
                        IdList = IdList.Substring(1, IdList.Length - 1);
                        strWhere = strWhere + " AND PointId IN (" + IdList + ")";
                    }
                    else strWhere = strWhere + " AND 1 = 0";
                    // The second filter gains a PointId clause only when ids exist beyond index
                    // 150.
                    if (IdListHeight.Length > 0)
                    {
                        IdListHeight = IdListHeight.Substring(1, IdListHeight.Length - 1);
                        strWhereHeight = strWhereHeight + " AND PointId IN (" + IdListHeight + ")";
                    }
                    // Both queries use the inherited GetList with the same connection string,
                    // begin page 1, end page 65535, view, Sort, PointId and final argument 1. Only
                    // the filter text differs between them.
                    dtPointList = this.GetList(out Pagesize, out PageCount,
                    DataPage.Session["LoginSQLConnStr"].ToString(),
                   strWhere, intBeginPageIndex, intEndPageIndex, "View_Tb_Cp_PointList", "Sort", "PointId", 1).Tables[0];
                    dtPointListHeight = this.GetList(out  Pagesize, out PageCount,
                    DataPage.Session["LoginSQLConnStr"].ToString(),
                   strWhereHeight, intBeginPageIndex, intEndPageIndex, "View_Tb_Cp_PointList", "Sort", "PointId", 1).Tables[0];
                    // The second result is merged only when the second batch had ids. Otherwise
                    // its rows, filtered only by ISDELETE, are left out of the report.
                    if (IdListHeight.Length > 0)
                    {
                        dtPointList.Merge(dtPointListHeight);
                    }
                }
            }

            #region 打印数据集
            DataSet SourceData = new DataSet();
            // A copy is added because dtPointList came from the DataSet returned by GetList. A
            // DataTable can belong to only one DataSet, so adding the original would throw.
            SourceData.Tables.Add(dtPointList.Copy());
            //右部查询列表
            DataSet NewData = new DataSet();
            DataTable dtRight = new DataTable();
            NewData.Tables.Add(dtRight);
            #endregion

            // SourceData is passed as both the data set and the condition set, so the condition
            // side carries the same point rows.
            return base.ReportData.GenNodeXmlData(DataPage, SourceData,SourceData, this.ToCompress);
        }
    }
}
