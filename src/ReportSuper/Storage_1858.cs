/*
 * Produces the print view of one storage record and its detail lines for a browser-side grid
 * report control, on a short, wide custom page. The constructor fixes the template, helper pages
 * and layout. PrintReport opens the data page in a new window with ReportName and Attribute in the
 * query string. PrintScript writes the client script that loads the template and data and applies
 * the layout. GetReportData takes Id and InstanceId from the XML in Attribute, builds a detail set
 * and a header set carrying approval history, and returns ReportData.GenNodeXmlData's XML for
 * both.
 */
using System;
using System.Data;
using BusinessRule;

using ELBELIA.BLL.Mt;
//以下是程序员添加的引用
using System.Web;

namespace ReportSuper
{
    /// <summary>
    /// *****入库单******
    /// </summary>
    public class Storage_1858 : GridReport
    {
        /// <summary>
        /// Every property override in this class just stores or returns its private field, with no
        /// checks, so paper text reaches PrintScript unchanged.
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }

        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }

        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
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
            set { _SubReportEvent = value; }
        }

        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }

        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }

        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }

        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }

        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }

        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }

        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }

        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }

        /// <summary>
        /// Fields start empty or false. The constructor leaves ReportName, Attribute,
        /// SubReportEvent and PrintDuplex unset, so ReportName and Attribute must be assigned
        /// before PrintReport or GetReportData.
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

        //构造函数
        public Storage_1858()
        {
            //初始化参数
            this.LoginCorpId = DefaultLoginCorpId;
            // Bare page names are stored here. ReportViewPage and ReportGrf are joined to base
            // URLs at the end of the constructor, and ReportDataPage only inside PrintReport.
            this.ReportViewPage = "ReportViewCommon.aspx";
            // The bare name must be in place before the prefixing step below turns it into
            // ReportGrfUrl followed by "Mt_Storage_1858.grf".
            this.ReportGrf = "Mt_Storage_1858.grf";
            this.ReportDataPage = "ReportDataCommon.aspx";

            //纸张设置
            this.PaperSize = "256";
            // PrintScript quotes only this value. The remaining paper values go in raw, so each
            // must be non-empty JavaScript number text such as "24.5".
            this.PaperName = "自定义纸张";
            // These values become Report.DesignPaperWidth = 24.5;, Report.DesignPaperLength = 10;
            // and Report.DesignPaperOrientation = 1; in the emitted script.
            this.PaperWidth = "24.5";
            this.PaperLength = "10";
            this.PaperOrientation = "1";
            // Margins of 2.5 left and right and 1 top and bottom are written as
            // Report.DesignLeftMargin = 2.5; through Report.DesignBottomMargin = 1;.
            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "1";
            this.BottomMargin = "1";

            // Appends to the inherited ReportViewUrl, so the result is its base value plus
            // "ReportViewCommon.aspx".
            this.ReportViewUrl += this.ReportViewPage;
            // Must follow the bare-name assignment and run once per instance; running it again
            // would add the base URL twice.
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
            // Handed directly to ReportData.GenNodeXmlData, so GetReportData's XML is requested
            // uncompressed.
            this.ToCompress = false;
        }

        /// <summary>
        /// Writes a script block straight into DataPage's response while the page renders.
        /// Statements execute in the browser in the order appended.
        /// </summary>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            System.Text.StringBuilder BufferString = new System.Text.StringBuilder();

            BufferString.Append("<script language=\"javascript\">\r\n");
            BufferString.Append("CreatePrintViewer(\"\", \"\");\r\n");
            // ReportGrf already contains the base URL from the constructor and is inserted between
            // double quotes unescaped.
            BufferString.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data address is Data_1's value, not the ReportDataPage property, so
            // PrintReport's URL does not reach this script.
            BufferString.Append("var ReportDataPage = \"" + this.Data_1.ToString() + "\";\r\n");
            BufferString.Append("CreateReport(\"Report\");\r\n");
            BufferString.Append("Report.LoadFromURL(ReportGrf);\r\n");
            BufferString.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Values are concatenated raw; with these defaults the first line is
            // Report.DesignPaperSize = 256;. These assignments follow both load calls on the same
            // Report object.
            BufferString.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            BufferString.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            BufferString.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            BufferString.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            BufferString.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            BufferString.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            BufferString.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            BufferString.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            BufferString.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            // The viewer gets Report.MyInterface only after all paper settings, and Stop is
            // emitted before Start.
            BufferString.Append("var IFReport= Report.MyInterface;\r\n");
            BufferString.Append("ReportViewer.Report = IFReport;\r\n");
            BufferString.Append("ReportViewer.Stop();\r\n");
            BufferString.Append("ReportViewer.Start();\r\n");
            BufferString.Append("</script>");

            DataPage.Response.Write(BufferString.ToString());
        }

        /// <summary>
        /// Rewrites ReportDataPage from ReportDataUrl, the bare page name and a query string, so it
        /// assumes the constructor's bare name; another call on the same instance would stack the
        /// prefix and query again. Example: ReportName "R" and Attribute "&lt;a&gt;" produce
        /// ReportDataUrl + "ReportDataCommon.aspx?ReportName=R&amp;Attribute=%3ca%3e".
        /// </summary>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            //生成报表检视Url
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage
                    + "?" + "ReportName=" + HttpUtility.UrlEncode(this.ReportName)
                    + "&" + "Attribute=" + HttpUtility.UrlEncode(this.Attribute);

            //执行打开报表检视网页操作
            string PageScript = "<script language=\"javascript\" >"
                    + "window.open('" + HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');"
                    + "</script>";
            // JavaScriptStringEncode escapes the URL for the single-quoted window.open argument. A
            // second registration with this type and key "PrintGridReport" on the same page is
            // ignored.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", PageScript);
        }

        /// <summary>
        /// 将报表实际数据生成Xml字符串返回给报表ReportView.aspx.cs网页
        /// </summary>
        /// <param name="DataPage">被调用报表打印内容的网页</param>
        /// <returns>报表实际数据</returns>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // 报表的XML属性
            DataTable PropertyData = this.XmlToDatatTable(this.Attribute);
            // Reads only the first row parsed from Attribute, which must provide Id and
            // InstanceId. If Attribute yields no rows, Rows[0] throws before any query.
            DataRow PropertyRow = PropertyData.Rows[0];

            /**************************************************************/

            /* 构建主子数据集
             * (1)主表数据源名称 "Data_0"
             * (2)子表1数据源名称 "Data_1"
             * (3)子表2数据源名称 "Data_2"
             * ...以此类推
             */

            //主表数据
            DataSet ReportMainData = new DataSet();
            DataTable ReportMainDataSource = new DataTable();

            //子表1数据,业务子查询
            //业务逻辑实体
            Bll_Tb_Mt_StorageDetail StorageDetailEntityIMP = new Bll_Tb_Mt_StorageDetail();
            // The detail object fills the main set and the header object the second. Both SQL
            // filters double single quotes in Id, so Id O'1 becomes 'O''1'; detail rows come back
            // ordered by MaterialTypeName.
            Bll_Tb_Mt_Storage StorageEntityIMP = new Bll_Tb_Mt_Storage();

            //得到子查询数据
            ReportMainDataSource = StorageDetailEntityIMP.GetListForPrint(
                     " StorageId = '" + PropertyRow["Id"].ToString().Replace("'", "''")
                     + "' ORDER BY MaterialTypeName ASC").Tables[0];

            // A copy is added since the query's table already belongs to its own DataSet and
            // cannot join another. This copy is the first set given to GenNodeXmlData.
            ReportMainData.Tables.Add(ReportMainDataSource.Copy());

            /**************************************************************/

            //子表2数据
            DataSet ReportData1 = new DataSet();
            // Holds the header row for Id. Rows[0] is written below without a check, so an Id with
            // no header row throws at that point.
            DataTable ReportDataSource1 = new DataTable();

            //得到子查询数据
            ReportDataSource1 = StorageEntityIMP.GetList(
                     " Id = '" + PropertyRow["Id"].ToString().Replace("'", "''") + "'").Tables[0];

            //增加第一个自定义列并封装
            DataColumn MyDataColumn = new DataColumn();
            // The string columns ReportTitle, CAmount and CheckHistoryData are appended for the
            // template to bind. If the query already has one of these names, Add throws
            // DuplicateNameException.
            MyDataColumn.ColumnName = "ReportTitle";
            MyDataColumn.DataType = System.Type.GetType("System.String");
            ReportDataSource1.Columns.Add(MyDataColumn);

            MyDataColumn = new DataColumn();
            MyDataColumn.ColumnName = "CAmount";
            MyDataColumn.DataType = System.Type.GetType("System.String");
            ReportDataSource1.Columns.Add(MyDataColumn);

            //添加审核历史列，将审核历史写入数据源
            MyDataColumn = new DataColumn();
            MyDataColumn.ColumnName = "CheckHistoryData";
            MyDataColumn.DataType = System.Type.GetType("System.String");
            ReportDataSource1.Columns.Add(MyDataColumn);

            //写入自定义列内容
            ReportDataSource1.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "入库单"; //公司名称

            //审核历史写入变量
            BusinessRule.TWOAWorkFlow AllProcess = new TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
            // The title above needs Session["LoginCorpName"]; for example "ABC" gives "ABC入库单",
            // and a missing entry throws on ToString. Approval records come from a workflow object
            // on the session connection string, filtered by InstanceId through AppGlobal.StrToInt
            // and by the fixed code "0015".
            DataTable RecordSource = AllProcess.OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(PropertyRow["InstanceId"].ToString()), "0015");
            // Starts empty, so when there are no records the column holds an empty string, not
            // null.
            string CheckHistory = "";
            foreach (DataRow MyDataRow in RecordSource.Rows)
            {
                // Each record contributes user name, work date and content separated by spaces and
                // ended with \n. Two records yield "u1 d1 c1\nu2 d2 c2\n".
                CheckHistory = CheckHistory
                    + MyDataRow["RecordUserName"].ToString() + " "
                    + MyDataRow["WorkDate"].ToString() + " "
                    + MyDataRow["RecordContent"].ToString()
                    + "\n";
            }
            // Stored only in the first header row, and before the copy below so that the copy
            // contains it.
            ReportDataSource1.Rows[0]["CheckHistoryData"] = CheckHistory;

            // Copied for the same reason as the detail table, once the title and history are set.
            // GenNodeXmlData then receives the detail set, this header set and ToCompress.
            ReportData1.Tables.Add(ReportDataSource1.Copy());

            /**************************************************************/

            //主子数据存放设置其他明细数据表

            //返回报表Xml数据
            return ReportData.GenNodeXmlData(DataPage, ReportMainData, ReportData1, ToCompress);
        }
    }
}
