/*
 * Produces the printable stock-count sheet for a single inventory record, along with the client
 * script and pop-up that show it. The constructor fixes the layout file URL and the page settings.
 * PrintScript writes a viewer script built from those settings into the response, and PrintReport
 * opens the data page with ReportName and Attribute in its query string. GetReportData turns the
 * first row of the Attribute XML into a detail query and a header row, then passes both to
 * ReportData.GenNodeXmlData. Attribute must hold the parameter XML before PrintReport or
 * GetReportData runs, since both read it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Text;
using ELBELIA.DBUtility;



namespace ReportSuper
{
    public class Inventory_1862 : GridReport
    {
        /// <summary>
        /// 打印预览页面
        /// </summary>
        private string _ReportViewPage = "";
        public override string ReportViewPage { get { return _ReportViewPage; } set { _ReportViewPage = value; } }

        /// <summary>
        /// 数据请求页面文件
        /// </summary>
        private string _ReportDataPage = "";
        public override string ReportDataPage { get { return _ReportDataPage; } set { _ReportDataPage = value; } }

        /// <summary>
        /// 打印格式文件
        /// </summary>
        private string _ReportGrf = "";
        public override string ReportGrf { get { return _ReportGrf; } set { _ReportGrf = value; } }

        /// <summary>
        /// 报表是否具备压缩数据功能(新增加功能)
        /// </summary>
        private bool _ToCompress = false;
        /// <summary>
        /// Passed as the last argument to ReportData.GenNodeXmlData; the constructor sets it to
        /// false for this report.
        /// </summary>
        public override bool ToCompress { get { return _ToCompress; } set { _ToCompress = value; } }

        /// <summary>
        /// 报表的登陆法人机构(新增功能)
        /// </summary>
        private string _LoginCorpId = "";
        public override string LoginCorpId { get { return _LoginCorpId; } set { _LoginCorpId = value; } }

        /// <summary>
        /// 要打印的报表名-Pb报表名
        /// </summary>
        private string _ReportName = "";
        public override string ReportName { get { return _ReportName; } set { _ReportName = value; } }

        /// <summary>
        /// 该报表需要的参数
        /// </summary>
        private string _Attribute = "";
        /// <summary>
        /// Parameter XML: GetReportData parses it and reads Id and InstanceId from its first row,
        /// and PrintReport URL-encodes it into the data page query string.
        /// </summary>
        public override string Attribute { get { return _Attribute; } set { _Attribute = value; } }

        /// <summary>
        /// 子报表丢失事件处理方法(已无用)
        /// </summary>
        private string _SubReportEvent = "";
        public override string SubReportEvent { get { return _SubReportEvent; } set { _SubReportEvent = value; } }

        /// <summary>
        /// 纸张编号
        /// </summary>
        private string _PaperSize = "";
        /// <summary>
        /// 纸张编号
        /// </summary>
        public override string PaperSize { get { return _PaperSize; } set { _PaperSize = value; } }

        /// <summary>
        /// 纸张名称
        /// </summary>
        private string _PaperName = "";
        /// <summary>
        /// 纸张名称
        /// </summary>
        public override string PaperName { get { return _PaperName; } set { _PaperName = value; } }

        /// <summary>
        /// 纸张宽度(CM)
        /// </summary>
        private string _PaperWidth = "";
        /// <summary>
        /// 纸张宽度(CM)
        /// </summary>
        public override string PaperWidth { get { return _PaperWidth; } set { _PaperWidth = value; } }

        /// <summary>
        /// 纸张长度(CM)
        /// </summary>
        private string _PaperLength = "";
        /// <summary>
        /// 纸张长度(CM)
        /// </summary>
        public override string PaperLength { get { return _PaperLength; } set { _PaperLength = value; } }

        /// <summary>
        /// 纸张打印方向 1=横向,2=纵向
        /// </summary>
        private string _PaperOrientation = "";
        /// <summary>
        /// 纸张打印方向 1=横向,2=纵向
        /// </summary>
        public override string PaperOrientation { get { return _PaperOrientation; } set { _PaperOrientation = value; } }

        /// <summary>
        /// 双面打印 1=正面打印,2=翻转打印
        /// </summary>
        private string _PrintDuplex = "";
        /// <summary>
        /// 双面打印 1=正面打印,2=翻转打印
        /// </summary>
        public override string PrintDuplex { get { return _PrintDuplex; } set { _PrintDuplex = value; } }

        /// <summary>
        /// 打印左边距(CM)
        /// </summary>
        private string _LeftMargin = "";
        /// <summary>
        /// 打印左边距(CM)
        /// </summary>
        public override string LeftMargin { get { return _LeftMargin; } set { _LeftMargin = value; } }

        /// <summary>
        /// 打印右边距(CM)
        /// </summary>
        private string _RightMargin = "";
        /// <summary>
        /// 打印右边距(CM)
        /// </summary>
        public override string RightMargin { get { return _RightMargin; } set { _RightMargin = value; } }

        /// <summary>
        /// 打印上边距(CM)
        /// </summary>
        private string _TopMargin = "";
        /// <summary>
        /// 打印上边距(CM)
        /// </summary>
        public override string TopMargin { get { return _TopMargin; } set { _TopMargin = value; } }

        /// <summary>
        /// 打印下边距(CM)
        /// </summary>
        private string _BottomMargin = "";
        /// <summary>
        /// 打印下边距(CM)
        /// </summary>
        public override string BottomMargin { get { return _BottomMargin; } set { _BottomMargin = value; } }

        /// <summary>
        /// 报表构造函数
        /// </summary>
        public Inventory_1862()
        {
            // Takes the corporation id default exposed by the base class; nothing else in this
            // class reads it.
            LoginCorpId = base.DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Mt_Inventory_1862.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            // Appends the page name to whatever ReportViewUrl already holds, so the view URL ends
            // in ReportViewCommon.aspx.
            ReportViewUrl += ReportViewPage;
            // Must follow the bare file name assignment above: the property becomes prefix plus
            // file name, i.e. ReportGrfUrl + "Mt_Inventory_1862.grf". Swapping the two lines would
            // leave only the bare name.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;
            // PrintScript splices these strings into JavaScript, and all but PaperName go in
            // unquoted, so each must be numeric text. Here that gives a 21 x 29.7 cm sheet,
            // orientation 2 (portrait per the field comment) and 2.5/0.8 cm margins. PrintDuplex
            // is not set here and PrintScript does not write it.
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperWidth = "21";
            PaperLength = "29.7";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "0.8";
            BottomMargin = "0.8";
        }

        //替换报表的显示脚本
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // Writes the script straight to the response, so it lands at the page's current output
            // position. The script creates the viewer and a report object, loads the layout and
            // then the data from URLs, applies this class's paper settings, binds the report's
            // MyInterface to the viewer and restarts it.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The data URL in the script is Data.ToString(), not the ReportDataPage property.
            sb.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Numeric values go in unquoted. An empty value would yield "Report.DesignPaperSize =
            // ;", which is not valid script, so the constructor's values must stay non-empty
            // numbers.
            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            sb.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            sb.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            sb.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            sb.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            sb.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            sb.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            sb.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            sb.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            sb.Append("var IFReport= Report.MyInterface;\r\n");
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            sb.Append("ReportViewer.Stop();\r\n");
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");
            DataPage.Response.Write(sb.ToString());
        }

        //替换报表的打印（prints）
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Rebuilds the property in place from its current value, e.g. ReportDataUrl +
            // "ReportDataCommon.aspx?ReportName=Inventory_1862&Attribute=%3c...". UrlEncode keeps
            // ampersands and angle brackets in the XML from splitting the query.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            string Script;
            // JavaScriptStringEncode escapes quotes and backslashes so the URL stays inside the
            // single-quoted window.open argument.
            Script = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // Registered under this class's type and the key PrintGridReport; ClientScript ignores
            // a second registration with the same type and key on one page.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", Script);
        }

        //替换报表XML数据方法
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            //获取报表需要的参数
            DataTable ReportParaTable = XmlToDatatTable(Attribute);
            // Only the first parameter row is used; an Attribute that yields no rows throws here.
            DataRow row = ReportParaTable.Rows[0];

            //创建DataSet，准备赋值操作
            DataSet PrintDataSet = new DataSet();
            DataTable PrintDataTable = new DataTable();

            //查询打印SQL
            ELBELIA.BLL.Mt.Bll_Tb_Mt_InventoryDetail bllInventoryDetail = new ELBELIA.BLL.Mt.Bll_Tb_Mt_InventoryDetail();
            ELBELIA.BLL.Mt.Bll_Tb_Mt_Inventory bllInventory = new ELBELIA.BLL.Mt.Bll_Tb_Mt_Inventory();
            // Doubling single quotes keeps the id inside the quoted SQL literal, so an id of a'b
            // becomes a''b. The same escaped value is reused for the header lookup.
            string inventoryId = row["Id"].ToString().Replace("'", "''");
            // Sorting by MaterialTypeName keeps the rows of one material type together in the
            // detail data.
            string sql = @"select * from View_Tb_Mt_InventoryDetailList_1862 where InventoryId='" + inventoryId + "' ORDER BY MaterialTypeName ASC";
            PrintDataTable = ELBELIA.DBUtility.DbHelperSQL.Query(sql).Tables[0];
            // A DataTable can belong to only one DataSet, and this one already belongs to the set
            // Query returned, so a copy is added instead.
            PrintDataSet.Tables.Add(PrintDataTable.Copy());
            #region 附加信息
            // Header record for the same id. The code below writes to Rows[0], so a missing record
            // throws rather than giving an empty header.
            DataTable HeadDataTable = bllInventory.GetList("Id='" + inventoryId + "'").Tables[0];
            DataColumn ReportTitle = new DataColumn();
            ReportTitle.ColumnName = "ReportTitle";
            ReportTitle.DataType = System.Type.GetType("System.String");
            // The extra string columns are appended to the fetched header table, so GenNodeXmlData
            // receives them alongside the record's own columns.
            HeadDataTable.Columns.Add(ReportTitle);

            DataColumn CAmount = new DataColumn();
            CAmount.ColumnName = "CAmount";
            CAmount.DataType = System.Type.GetType("System.String");
            HeadDataTable.Columns.Add(CAmount);

            DataColumn CheckHistoryData = new DataColumn();
            CheckHistoryData.ColumnName = "CheckHistoryData";
            CheckHistoryData.DataType = System.Type.GetType("System.String");
            HeadDataTable.Columns.Add(CheckHistoryData);

            // A null or DBNull WareHouseName turns into an empty string, which leaves just the
            // 物资盘点单 suffix as the title.
            HeadDataTable.Rows[0]["ReportTitle"] = HeadDataTable.Rows[0]["WareHouseName"]?.ToString() + "物资盘点单";
            //获取审核历史
            BusinessRule.TWOAWorkFlow WF = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
            //获取原始单信息
            DataTable RecordDataTable = WF.OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(row["InstanceId"].ToString()), "0015");
            // Each workflow record adds one line of user name, work date and content, separated by
            // spaces and ended by \n. Two records give two lines; with no records the history
            // stays an empty string.
            string strHistoryData = "";
            foreach (DataRow Datarow in RecordDataTable.Rows)
            {
                strHistoryData = strHistoryData + Datarow["RecordUserName"].ToString() + " " + Datarow["WorkDate"].ToString() + " " + Datarow["RecordContent"].ToString() + "\n";
            }
            // The whole accumulated history goes into the single header cell.
            HeadDataTable.Rows[0]["CheckHistoryData"] = strHistoryData;
            DataSet HeadDataSet = new DataSet();
            // Copied for the same reason as the detail table: the fetched table already belongs to
            // the DataSet that GetList returned.
            HeadDataSet.Tables.Add(HeadDataTable.Copy());
            #endregion
            // Detail set first, header set second; the generated string is returned unchanged.
            return ReportData.GenNodeXmlData(DataPage, PrintDataSet, HeadDataSet, ToCompress);
        }
    }
}
