/*
 * Serves a store statistics grid report that carries a one-row header table beside its detail
 * data. The constructor fixes the template, the common pages and a 29.7 by 21 paper layout.
 * PrintReport opens the data page with ReportName and the Attribute XML in its URL. GetReportData
 * builds the header row from two session values, runs a TWMaterial query with seven parameters
 * from the Attribute XML, and hands both data sets to GenNodeXmlData. PrintScript writes the
 * client script that loads the template and the data into the print viewer.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;


namespace ReportSuper
{
    /// <summary>
    /// StoreStat31_1000 的摘要说明。
    /// </summary>
    public class StoreStat31_1000 : GridReport
    {
        #region 报表基本属性

        /// <summary>
        /// Accessors only read and write the private fields declared after them, with no checks.
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set
            {
                _ReportViewPage = value;
            }
        }
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set
            {
                _ReportDataPage = value;
            }
        }
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set
            {
                _ReportGrf = value;
            }
        }
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set
            {
                _ToCompress = value;
            }
        }
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set
            {
                _LoginCorpId = value;
            }
        }

        public override string ReportName
        {
            get { return _ReportName; }
            set
            {
                _ReportName = value;
            }
        }
        public override string Attribute
        {
            get { return _Attribute; }
            set
            {
                _Attribute = value;
            }
        }
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set
            {
                _SubReportEvent = value;
            }
        }
        /// <summary>
        /// 报表打印纸张大小
        /// </summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set
            {
                _PaperSize = value;
            }
        }
        /// <summary>
        /// 报表打印纸张名称
        /// </summary>
        public override string PaperName
        {
            get { return _PaperName; }
            set
            {
                _PaperName = value;
            }
        }
        /// <summary>
        /// 报表打印纸张宽度(单位:厘米)
        /// </summary>
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set
            {
                _PaperWidth = value;
            }
        }
        /// <summary>
        /// 报表打印纸张长度(单位:厘米)
        /// </summary>
        public override string PaperLength
        {
            get { return _PaperLength; }
            set
            {
                _PaperLength = value;
            }
        }

        //'1'纵向；'2'横向
        /// <summary>
        /// 报表打印纸张方向
        /// </summary>
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set
            {
                _PaperOrientation = value;
            }
        }
        /// <summary>
        /// 是否双面打印
        /// </summary>
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set
            {
                _PrintDuplex = value;
            }
        }
        /// <summary>
        /// 左边距
        /// </summary>
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set
            {
                _LeftMargin = value;
            }
        }
        /// <summary>
        /// 右边距
        /// </summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set
            {
                _RightMargin = value;
            }
        }
        /// <summary>
        /// 顶边距
        /// </summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set
            {
                _TopMargin = value;
            }
        }
        /// <summary>
        /// 底边距
        /// </summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set
            {
                _BottomMargin = value;
            }
        }
        /// <summary>
        /// Backing fields default to empty strings and false.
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
        #endregion

        #region 方法
        /// <summary>
        /// ReportGrf holds "StoreStat31.grf" only until the following lines prefix it with
        /// ReportGrfUrl, so the two assignments must stay in this order.
        /// </summary>
        public StoreStat31_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "StoreStat31.grf";
            ReportDataPage = "ReportDataCommon.aspx";

            // Appends to ReportViewUrl, which is declared outside this class, rather than
            // replacing it.
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;

            ToCompress = false;
            //***********************************************************************
            //1240(A4,210×297毫米);5（legal,8 1/2×14英寸）;3（letter,8 1/2 × 11英寸）; 
            //9（A4small,210×297毫米）;256（5 1/2 × 8 1/2英寸;267(A5,148×210毫米）;
            //11（A5,148×210毫米）;271(大32开,130×184毫米)
            PaperSize = "256";
            PaperName = "自定义纸张";
            // Length 29.7 and width 21, in centimetres per the property docs, with every margin
            // 2.5.
            PaperLength = "29.7";
            PaperWidth = "21";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "2.5";
            BottomMargin = "2.5";
            //***********************************************************************
        }
        /// <summary>
        /// 将报表数据URL和报表URL加入到打印浏览器
        /// </summary>
        /// <param name="DataPage">调用该方法的页面</param>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // Steps run in this order: create the viewer and Report, load the template and the
            // data, apply the paper values, attach to ReportViewer, then Stop and Start.
            StringBuilder sbScript = new StringBuilder();
            sbScript.Append("<script language=\"javascript\">\r\n");
            sbScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sbScript.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // Data, not ReportDataPage, supplies the data URL, which is placed inside double
            // quotes without further encoding.
            sbScript.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            sbScript.Append("CreateReport(\"Report\");\r\n");
            sbScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sbScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Numeric paper values are written unquoted, so a margin of "2.5" gives
            // Report.DesignLeftMargin = 2.5; and each value must be numeric text.
            sbScript.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            sbScript.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            sbScript.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            sbScript.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            sbScript.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            sbScript.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            sbScript.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            sbScript.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            sbScript.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            sbScript.Append("var IFReport= Report.MyInterface;\r\n");
            sbScript.Append("ReportViewer.Report = IFReport;\r\n");
            sbScript.Append("ReportViewer.Stop();\r\n");
            sbScript.Append("ReportViewer.Start();\r\n");
            sbScript.Append("</script>");
            // Response.Write emits the script immediately, rather than registering it as
            // PrintReport does.
            DataPage.Response.Write(sbScript.ToString());
        }

        /// <summary>
        /// 将报表数据URL和报表URL加入到打印浏览器
        /// </summary>
        /// <param name="DataPage">调用该方法的页面</param>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Builds the full data URL into ReportDataPage from ReportDataUrl, the page name and
            // the URL-encoded ReportName and Attribute. Because it overwrites the property, a
            // second call would extend the already-built URL.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode keeps the URL valid inside the single quotes of window.open.
            string sScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // With the fixed key PrintGridReport, only one such startup script is kept per page.
            DataPage.ClientScript.RegisterStartupScript(GetType(),"PrintGridReport", sScript);
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="DataPage">调用该方法的页面</param>
        /// <returns>报表数据的XML格式</returns>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // All query parameters come from the first row of the parsed Attribute XML; an empty
            // table throws IndexOutOfRangeException at Rows[0].
            DataTable Attr = XmlToDatatTable(Attribute);
            DataRow Param = Attr.Rows[0];

            // dtTop is a one-row table of two string columns, MerchTypeName and CommName, filled
            // from session rather than from Attribute. It travels as a separate data set next to
            // the detail rows.
            DataTable dtTop = new DataTable();
            DataColumn dc = new DataColumn();
            dc.ColumnName = "MerchTypeName";
            // Type.GetType("System.String") resolves to the same type as typeof(string).
            dc.DataType = System.Type.GetType("System.String");
            dtTop.Columns.Add(dc);

            dc = new DataColumn();
            dc.ColumnName = "CommName";
            dc.DataType = System.Type.GetType("System.String");
            dtTop.Columns.Add(dc);

            DataRow dr = dtTop.NewRow();
            // The row is added before its values are set; since it then belongs to dtTop,
            // assigning through Rows[0] fills that same row.
            dtTop.Rows.Add(dr);
            // Both session entries must exist; a missing MerchTypeName or CommName throws
            // NullReferenceException on ToString.
            dtTop.Rows[0]["MerchTypeName"] = DataPage.Session["MerchTypeName"].ToString();
            dtTop.Rows[0]["CommName"] = DataPage.Session["CommName"].ToString();
            DataSet dsTop = new DataSet();
            dsTop.Tables.Add(dtTop);


            DataSet dsM = new DataSet();

            DataTable dtM = new DataTable();

            // Seven parameters are passed as text: OrganCodes, CommIDs, StartDate, EndDate,
            // WarehouseID, SelType and MerchTypeCode. Each must be a column of the row, or the
            // indexer throws ArgumentException. The connection string comes from the
            // LoginSQLConnStr session entry.
            dtM = (new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString())).Club_StoreStat3(
                 Param["OrganCodes"].ToString(), Param["CommIDs"].ToString(), Param["StartDate"].ToString(), Param["EndDate"].ToString(), Param["WarehouseID"].ToString(),
                 Param["SelType"].ToString(), Param["MerchTypeCode"].ToString()
               );
            dsM.Tables.Add(dtM);

            // This overload receives the header data set as well as the detail one, unlike the
            // other reports here, which pass only the query result.
            return ReportData.GenNodeXmlData(DataPage, dsM, dsTop, ToCompress);
        }
        #endregion
    }
}
