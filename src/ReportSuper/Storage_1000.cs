/*
 * Prints one storage receipt through the grid-report viewer, using the Mt_Storage layout. The
 * constructor sets the layout, the pages and the paper values, which PrintScript writes into the
 * browser script. PrintReport opens the data page with ReportName and Attribute in the query.
 * GetReportData reads Id and InstanceId from the Attribute XML and loads the receipt's detail
 * lines ordered by material type name. It also loads the master row with its print-only columns
 * and the approval history, then returns what ReportData.GenNodeXmlData builds from both sets.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ELBELIA.BLL.Mt;
using ELBELIA.Common;

namespace ReportSuper
{

    /// <summary>
    /// 11.11
    /// </summary>
    public class Storage_1000 : GridReport
    {
        private string _ReportViewPage = "";
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }
        /// <summary>
        /// Holds the bare page name until PrintReport rewrites it with the full address and query
        /// string built from its current value.
        /// </summary>
        private string _ReportDataPage = "";
        public override string ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }
        /// <summary>
        /// Becomes ReportGrfUrl followed by Mt_Storage.grf in the constructor; PrintScript writes
        /// it into the script inside quotes.
        /// </summary>
        private string _ReportGrf = "";
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }
        /// <summary>
        /// Passed as the last argument of ReportData.GenNodeXmlData; the constructor sets it to
        /// false.
        /// </summary>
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


        /// <summary>
        /// The bare layout name is assigned before ReportGrfUrl is put in front of it, and
        /// ReportViewPage is set before being appended to ReportViewUrl, which starts with the
        /// value supplied by the base class.
        /// </summary>
        public Storage_1000()
        {
            LoginCorpId = DefaultLoginCorpId;

            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Mt_Storage.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;

            // Kept as text but emitted unquoted as JavaScript values, so they must stay numeric
            // literals such as 21 or 29.7; only PaperName is quoted.
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperWidth = "21";
            PaperLength = "29.7";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";
        }


        private string _ReportName = "";
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }
        /// <summary>
        /// XML text for the selected receipt: GetReportData needs its first row to hold Id and
        /// InstanceId, and PrintReport URL-encodes it into the query.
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
            get { return _PaperName; }
            set { _PaperName = value; }
        }
        private string _PaperWidth = "";
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }
        private string _PaperLength = "";
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }
        private string _PaperOrientation = "";
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }
        private string _PrintDuplex = "";
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }
        private string _LeftMargin = "";
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        private string _RightMargin = "";
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }
        private string _TopMargin = "";
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
        private string _BottomMargin = "";
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }

        /// <summary>
        /// Sends the script to the response directly. It creates the viewer, loads the layout and
        /// the data, and applies the paper and margin values. It then hands the report interface to
        /// ReportViewer and stops and restarts the viewer so it displays the new report.
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            StringBuilder Script = new StringBuilder();



            Script.Append("<script language=\"javascript\">\r\n");
            Script.Append("CreatePrintViewer(\"\", \"\");\r\n");
            Script.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The JavaScript ReportDataPage variable takes the value of Data_1, not the property
            // with the same name.
            Script.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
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
            Script.Append("var IFReport= Report.MyInterface;\r\n");
            Script.Append("ReportViewer.Report = IFReport;\r\n");
            Script.Append("ReportViewer.Stop();\r\n");
            Script.Append("ReportViewer.Start();\r\n");
            Script.Append("</script>");
            DataPage.Response.Write(Script.ToString());
        }

        public override void PrintReport(Page DataPage)
        {
            // Gives ReportDataUrl + "ReportDataCommon.aspx?ReportName=...&Attribute=...", with
            // both values URL-encoded so the XML travels safely in the query.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode escapes quotes so the address stays inside the single-quoted
            // window.open argument.
            string Script = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // With a fixed type and key, ASP.NET emits this startup script only once per page.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", Script);
        }

        public override string GetReportData(Page DataPage)
        {
                // Only the first row of the parsed Attribute table is used; an empty result throws
                // here.
                DataTable dtRe = XmlToDatatTable(Attribute);
                DataRow dr = dtRe.Rows[0];   //得到提交的数据内容

                DataSet ds_1 = new DataSet();//Data_1数据集
                DataTable dt = new DataTable();
                Bll_Tb_Mt_StorageDetail bll_Tb_Mt_StorageDetail = new Bll_Tb_Mt_StorageDetail();
                Bll_Tb_Mt_Storage bll_Tb_Mt_Storage_Master = new Bll_Tb_Mt_Storage();

                // The filter text holds the StorageId condition with single quotes in the Id
                // doubled, e.g. A'1 gives StorageId='A''1', and ends with ORDER BY
                // MaterialTypeName ASC.
                dt = bll_Tb_Mt_StorageDetail.GetListForPrint("StorageId='" + dr["Id"].ToString().Replace("'", "''") + "' ORDER BY MaterialTypeName ASC").Tables[0];
                // Copied because a table owned by the DataSet returned from GetListForPrint cannot
                // be added to a second DataSet.
                ds_1.Tables.Add(dt.Copy());//添加到第Data_1数据子集

                // The same quote doubling applies; at least one master row must match, since
                // Rows[0] is written below.
                DataTable dtMaster = bll_Tb_Mt_Storage_Master.GetList("Id='" + dr["Id"].ToString().Replace("'", "''") + "'").Tables[0];
                //添加打印字段(跟主表一起打印)
                DataColumn dtColumn;

                // All three columns are added unconditionally, so a fetched table that already had
                // one of these names would make Columns.Add throw; CAmount is never filled here
                // and stays DBNull.
                dtColumn = new DataColumn();
                dtColumn.ColumnName = "ReportTitle";
                dtColumn.DataType = System.Type.GetType("System.String");
                dtMaster.Columns.Add(dtColumn);

                dtColumn = new DataColumn();
                dtColumn.ColumnName = "CAmount";
                dtColumn.DataType = System.Type.GetType("System.String");
                dtMaster.Columns.Add(dtColumn);


                dtColumn = new DataColumn();
                dtColumn.ColumnName = "CheckHistoryData";
                dtColumn.DataType = System.Type.GetType("System.String");
                dtMaster.Columns.Add(dtColumn);



                // Needs LoginCorpName in session; the title is that name followed by a fixed
                // suffix.
                dtMaster.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "-外购入库单";

                BusinessRule.TWOAWorkFlow workFlow = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
                // Needs LoginSQLConnStr in session; InstanceId is converted with
                // AppGlobal.StrToInt, and the code 0015 is passed as given.
                DataTable dtHis = workFlow.OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(dr["InstanceId"].ToString()), "0015");

                string strHis = "";
                // Each history record becomes one line of user, date and content, e.g. "u1 d1
                // c1\nu2 d2 c2\n" for two records; without records the column holds an empty
                // string.
                foreach (DataRow drHis in dtHis.Rows)
                {
                    strHis = strHis + drHis["RecordUserName"].ToString() + " " + drHis["WorkDate"].ToString() + " " + drHis["RecordContent"].ToString() + "\n";
                }
                dtMaster.Rows[0]["CheckHistoryData"] = strHis;



                // The master row is copied into its own DataSet so GenNodeXmlData gets the details
                // and the master as separate sets.
                DataSet ds = new DataSet();
                ds.Tables.Add(dtMaster.Copy());
                return ReportData.GenNodeXmlData(DataPage, ds_1, ds, ToCompress);
        }

    }
}
