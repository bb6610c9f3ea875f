/*
 * Produces the printable material requisition for a checkout. The constructor records the template
 * file, page names and paper settings. PrintReport expands ReportDataPage into a full URL with
 * ReportName and Attribute and opens it in a new window by startup script. GetReportData uses Id
 * and InstanceId from Attribute to load the checkout detail rows for the grid and the header row,
 * adds a company-based title and a text of workflow records, and passes both sets to
 * ReportData.GenNodeXmlData. PrintScript writes the viewer script.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text;
using System.Web;
using BusinessRule;
using ELBELIA.BLL.Mt;
using ELBELIA.Model;
namespace ReportSuper
{
    ///<summary>
    ///领料单
    ///</summary>
    public class CheckOut_1000 : GridReport
    {
        #region 定义变量
        /// <summary>
        /// Each field backs the override of the same name below, which stores and returns it with
        /// no checks. ReportName and Attribute are not set by the constructor and must be assigned
        /// before PrintReport or GetReportData runs.
        /// </summary>
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        private Boolean _ToCompress = false;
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
        #region 属性设置
        public override string ReportViewPage
        {
            get
            {
                return _ReportViewPage;
            }
            set
            {
                _ReportViewPage = value;
            }
        }
        public override string ReportDataPage
        {
            get
            {
                return _ReportDataPage;
            }
            set
            {
                _ReportDataPage = value;
            }
        }
        public override string ReportGrf
        {
            get
            {
                return _ReportGrf;
            }
            set
            {
                _ReportGrf = value;
            }
        }
        public override Boolean ToCompress
        {
            get
            {
                return _ToCompress;
            }
            set
            {
                _ToCompress = value;
            }
        }
        public override string LoginCorpId
        {

            get
            {
                return _LoginCorpId;
            }
            set
            {
                _LoginCorpId = value;
            }
        }
        public override string ReportName
        {
            get
            {
                return _ReportName;
            }
            set
            {
                _ReportName = value;
            }
        }

        public override string Attribute
        {
            get
            {
                return _Attribute;
            }
            set
            {
                _Attribute = value;
            }
        }
        public override string SubReportEvent
        {
            get
            {
                return _SubReportEvent;
            }
            set
            {
                _SubReportEvent = value;
            }
        }
        public override string PaperSize
        {
            get
            {
                return _PaperSize;
            }
            set
            {
                _PaperSize = value;
            }
        }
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
        /// Assignment order matters here, since the URL lines read the page name and file name set
        /// just before them.
        /// </summary>
        public CheckOut_1000()
        {
            this.LoginCorpId = DefaultLoginCorpId;
            this.ReportViewPage = "ReportViewCommon.aspx";
            this.ReportGrf = "Mt_CheckOut.grf";
            this.ReportDataPage = "ReportDataCommon.aspx";
            // ReportViewUrl keeps its base value with the page name appended.
            this.ReportViewUrl += ReportViewPage;
            // Turns the bare file name into ReportGrfUrl plus that name. For example, "/grf/"
            // gives "/grf/Mt_CheckOut.grf", which PrintScript writes into the script.
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
            this.ToCompress = false;

            // PrintScript quotes only PaperName; the rest are inserted as bare literals and so
            // must be valid JavaScript numbers such as "29.7".
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperWidth = "21"; //厘米为单位
            this.PaperLength = "29.7"; //厘米为单位
            this.PaperOrientation = "2";
            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "1";
            this.BottomMargin = "1";

        }

        /// <summary>
        /// Writes the script to the response with Response.Write rather than registering it. The
        /// script builds the viewer, loads the template from ReportGrf and the data from
        /// Data.ToString(), and applies the design paper values. It then hands Report.MyInterface
        /// to ReportViewer and stops and starts the viewer.
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            StringBuilder commstr = new StringBuilder();
            commstr.Append("<script language=\"javascript\">\r\n");
            commstr.Append("CreatePrintViewer(\"\", \"\");\r\n");
            // These values are inserted into double-quoted JavaScript strings unescaped, so they
            // must not contain a double quote or backslash.
            commstr.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            commstr.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            commstr.Append("CreateReport(\"Report\");\r\n");
            commstr.Append("Report.LoadFromURL(ReportGrf);\r\n");
            commstr.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            //必须首先定义宽度
            commstr.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            commstr.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            commstr.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            commstr.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            commstr.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            commstr.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            commstr.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            commstr.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            commstr.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            commstr.Append("var IFReport= Report.MyInterface;\r\n");
            commstr.Append("ReportViewer.Report = IFReport;\r\n");
            commstr.Append("ReportViewer.Stop();\r\n");
            commstr.Append("ReportViewer.Start();\r\n");

            commstr.Append("</script>");
            DataPage.Response.Write(commstr.ToString());
        }

        /// <summary>
        /// Overwrites ReportDataPage with ReportDataUrl, the page name and a query of URL-encoded
        /// ReportName and Attribute, so markup and ampersands in Attribute stay in one value. For
        /// example, "A B" becomes "A+B". The result depends on the property's value when called.
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            //Report报表使用
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            //打印表格报表
            string script = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // JavaScriptStringEncode keeps quotes and backslashes in the URL from ending the
            // single-quoted window.open argument. Registration under this type and key
            // PrintGridReport happens once per request, and repeats are ignored.
            DataPage.ClientScript.RegisterStartupScript(GetType(), "PrintGridReport", script);
        }

        /// <summary>
        /// Gathers the data for ReportData.GenNodeXmlData. Ds carries the checkout detail rows for
        /// the grid. ReplaceDs carries the header row plus three string columns for title, amount
        /// and history.
        /// </summary>
        public override string GetReportData(Page DataPage)
        {
            //提取报表格式所需的数据
            DataTable AttrDt = XmlToDatatTable(this.Attribute);
            // Only row 0 of the parsed Attribute is used; no rows makes this throw
            // IndexOutOfRangeException.
            DataRow AttrDr = AttrDt.Rows[0];
            DataSet Ds = new DataSet();
            DataTable tempDt = new DataTable();
            Bll_Tb_Mt_CheckOutDetail checkoutingdetailbll = new Bll_Tb_Mt_CheckOutDetail();
            Bll_Tb_Mt_CheckOut checkoutbll = new Bll_Tb_Mt_CheckOut();
            // Doubles single quotes so the id remains inside the quoted literal in both
            // conditions; for example, 7'x becomes 7''x.
            string safeId = AttrDr["Id"].ToString().Replace("'", "''");

            // The condition string includes ORDER BY MaterialTypeName ASC after the id test, and
            // the second argument is an empty string.
            tempDt = checkoutingdetailbll.GetList("CheckOutId='" + safeId + "' ORDER BY MaterialTypeName ASC", "").Tables[0];

            //插入tempDt所有记录，给Grid
            Ds.Tables.Add(tempDt.Copy());
            //根据grf格式替换数据
            DataTable replaceDt = checkoutbll.GetList("Id='" + safeId + "'").Tables[0];
            // Added columns are null in every header row until assigned below.
            DataColumn colReportTitle = new DataColumn();
            colReportTitle.ColumnName = "ReportTitle";
            colReportTitle.DataType = System.Type.GetType("System.String");
            replaceDt.Columns.Add(colReportTitle);
            // //大写金额
            DataColumn colCAmount = new DataColumn();
            colCAmount.ColumnName = "CAmount";
            colCAmount.DataType = System.Type.GetType("System.String");
            replaceDt.Columns.Add(colCAmount);
            //打印流程审批历史数据记录
            DataColumn colCHDName = new DataColumn();
            colCHDName.ColumnName = "CheckHistoryData";
            colCHDName.DataType = System.Type.GetType("System.String");
            replaceDt.Columns.Add(colCHDName);
            // The header query must return a row for this Id, or Rows[0] throws. The title is the
            // session value LoginCorpName, a hyphen and a fixed suffix; for example, "X" gives
            // "X-领料单". A missing session entry throws NullReferenceException.
            replaceDt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "-领料单";
            // Needs session key LoginSQLConnStr to hold the connection string; a missing value
            // throws on ToString.
            TWOAWorkFlow workFlowSearchAgent = new TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString());
            // Selects the node records of the workflow instance given by InstanceId in Attribute;
            // "0015" is passed through as is.
            DataTable worknodeRecordDt = workFlowSearchAgent.OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(AttrDr["InstanceId"].ToString()), "0015");
            string rData = "";
            // Each record contributes user, date and content separated by spaces, with a trailing
            // newline. For example, (U1, D1, ok) then (U2, D2, yes) gives "U1 D1 ok\nU2 D2 yes\n".
            // No records give an empty string.
            foreach (DataRow thisRow in worknodeRecordDt.Rows)
            {
                rData = rData + thisRow["RecordUserName"].ToString() + " " + thisRow["WorkDate"].ToString() + " " + thisRow["RecordContent"].ToString() + "\n";
            }
            replaceDt.Rows[0]["CheckHistoryData"] = rData;
            DataSet ReplaceDs = new DataSet();
            // Copies are added because a DataTable belongs to at most one DataSet, and both tables
            // are still held by the sets their queries returned. Adding the originals would throw
            // ArgumentException.
            ReplaceDs.Tables.Add(replaceDt.Copy());
            //得到传入报表Grid、Report的记录集
            return ReportData.GenNodeXmlData(DataPage, Ds, ReplaceDs, ToCompress);
        }
    }
}
