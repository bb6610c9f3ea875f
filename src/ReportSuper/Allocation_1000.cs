/*
 * Builds the material allocation print report for a web grid-report viewer. The constructor fixes
 * the viewer page, data page, template path, paper size and margins. PrintReport opens the data
 * URL in a new window, with ReportName and Attribute carried in its query string. PrintScript
 * writes a script block that creates the viewer, loads the template and data, and applies the
 * paper settings. GetReportData reads Id and InstanceId from the first row of the Attribute XML,
 * then loads the allocation detail rows and the allocation header. It adds a title and the
 * approval-history text to the header and returns both tables as XML through
 * ReportData.GenNodeXmlData.
 */
using System;
using System.Text;
using System.Data;
using System.Web.UI;
using AccessUtility;
using ELBELIA.BLL.Mt;
using HM.Model.Mt;
using HM.DBUtility;
namespace ReportSuper
{
    //物料调拨
    public class Allocation_1000 : GridReport
    {
        #region 成员变量
        /// <summary>
        /// Backing fields for the overridden properties. All start empty or false, and the
        /// constructor gives them their working values.
        /// </summary>
        private string _ReportViewPage = "";
        private string _ReportDataPage = "";
        /// <summary>
        /// Holds the bare template file name at first. After the constructor runs, it holds the
        /// name prefixed with ReportGrfUrl.
        /// </summary>
        private string _ReportGrf = "";
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        private string _ReportName = "";
        private string _Attribute = "";
        private string _SubReportEvent = "";

        /// <summary>
        /// The paper and margin settings are kept as strings because PrintScript splices them
        /// straight into JavaScript. Every one except PaperName goes in unquoted, so each must read
        /// as a valid JavaScript number.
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

        #region 属性


        public override string ReportViewPage
        {
            get { return _ReportViewPage;}
            set { _ReportViewPage = value;}
        }

        public override string ReportDataPage
        {
            get { return _ReportDataPage;}
            set { _ReportDataPage = value;}
        }

        public override string ReportGrf
        {
            get { return _ReportGrf;}
            set { _ReportGrf = value;}
        }

        public override bool ToCompress
        {
            get { return _ToCompress;}
            set { _ToCompress = value;}
        }

        public override string LoginCorpId {
            get { return _LoginCorpId;}
            set {_LoginCorpId = value;}
        }

        public override string ReportName
        {
            get { return _ReportName;}
            set { _ReportName = value;}
        }

        public override string Attribute
        {
            get { return _Attribute;}
            set { _Attribute = value;}
        }
        public override string SubReportEvent {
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
            get { return _PaperSize;}
            set { _PaperSize = value; }
           
        }
        public override string PaperName
        {
            get { return _PaperName;}
            set {  _PaperName = value; }
           
        }
        public override string PaperWidth
        {
            get { return _PaperWidth;}
            set {  _PaperWidth = value; }
           
        }
        public override string PaperLength
        {
            get { return _PaperLength;}
            set { _PaperLength = value; }
           
        }
        public override string PaperOrientation
        {
            get { return _PaperOrientation;}
            set { _PaperOrientation = value; }
           
        }
        public override string PrintDuplex
        {
            get { return _PrintDuplex;}
            set { _PrintDuplex = value; }
           
        }
        public override string LeftMargin
        {
            get { return _LeftMargin;}
            set { _LeftMargin = value; }
           
        }
        public override string RightMargin
        {
            get { return _RightMargin;}
            set {_RightMargin = value;}
           
        }
        public override string TopMargin
        {
            get { return _TopMargin;}
            set {  _TopMargin = value;}
           
        }
        public override string BottomMargin
        {
            get { return _BottomMargin;}
            set {  _BottomMargin = value;}
           
        }
        #endregion

        #region 构建函数
        /// <summary>
        /// The order matters. ReportGrf is first set to the file name and then prefixed with
        /// ReportGrfUrl, so assigning ReportGrf again afterwards would drop the path. ReportViewUrl
        /// is appended to with +=, so whatever base value it already holds is kept in front of the
        /// page name.
        /// </summary>
        public Allocation_1000()
        {
            //针对的公司编号
            LoginCorpId = DefaultLoginCorpId;
            //报表浏览页面
            ReportViewPage = "ReportViewCommon.aspx";
            //报表的grf的名字
            ReportGrf = "Mt_Allocation.grf";
            //设置报表数据页面
            ReportDataPage = "ReportDataCommon.aspx";
            //设置报表浏览路径，以便于在子类中被调用
            ReportViewUrl += ReportViewPage;
            //设置报表模板路径
            ReportGrf = ReportGrfUrl + ReportGrf;

            // Output is not compressed, and GetReportData passes this flag on to GenNodeXmlData.
            ToCompress = false;
            //设置报表纸张
            PaperSize = "256";
            PaperName = "自定义纸张";
            PaperWidth = "21";
            PaperLength = "29.7";
            PaperOrientation = "2";
            //设置报表的边距
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";

            
        }
        #endregion
        #region 方法函数

        /// <summary>
        /// Writes the script straight into the response of DataPage. The page must already define
        /// CreatePrintViewer and CreateReport. The data URL comes from Data_1, not from
        /// ReportDataPage.
        /// </summary>
        public override void PrintScript(Page DataPage)
        {


            // Each value is concatenated into a quoted JavaScript string literal, so the template
            // path and Data_1 end up inside double quotes.
            StringBuilder Script = new StringBuilder();
            Script.Append("<script language=\"javascript\">\r\n");
            Script.Append("CreatePrintViewer(\"\", \"\");\r\n");
            Script.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            Script.Append("var ReportDataPage = \"" + this.Data_1 + "\";\r\n");
            Script.Append("CreateReport(\"Report\");\r\n");
            Script.Append("Report.LoadFromURL(ReportGrf);\r\n");
            Script.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // Numeric settings are appended without quotes. For example, PaperLength "29.7" yields
            // the statement Report.DesignPaperLength = 29.7;
            Script.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            Script.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            Script.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            Script.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            Script.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            Script.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            Script.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            Script.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            Script.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            // The viewer is given the report's MyInterface and then stopped and started again, so
            // it renders with the newly assigned report.
            Script.Append("var IFReport= Report.MyInterface;\r\n");
            Script.Append("ReportViewer.Report = IFReport;\r\n");
            Script.Append("ReportViewer.Stop();\r\n");
            Script.Append("ReportViewer.Start();\r\n");

            Script.Append("</script>");
            DataPage.Response.Write(Script.ToString());

        }

        /// <summary>
        /// Reassigns ReportDataPage to the full URL, prefixed with ReportDataUrl and followed by
        /// the encoded ReportName and Attribute parameters. A second call on the same instance
        /// would add the prefix and query string again.
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            //最终传到数据页面的URL地址
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode escapes the URL so it stays inside the single-quoted
            // window.open argument.
            string script = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // ASP.NET registers a startup script only once for a given type and key, so repeating
            // the "PrintGridReport" registration on one page adds nothing.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", script);
        }

        /// <summary>
        /// Expects Attribute to be XML that XmlToDatatTable turns into at least one row with Id and
        /// InstanceId columns. The detail table goes in ds and the header in dsnew, and both are
        /// passed to GenNodeXmlData.
        /// </summary>
        public override string GetReportData(Page DataPage)
        {
            
            //取出属性信息
            
            DataTable dtAttribute = XmlToDatatTable(Attribute);
            // Rows[0] throws IndexOutOfRangeException if the attribute XML yields no rows.
            DataRow row = dtAttribute.Rows[0];
            DataSet ds = new DataSet();
            //获取明细表信息
            DataTable dtDetail = new DataTable();
            
           
            Bll_Tb_Mt_AllocationDetail bll_Detail = new Bll_Tb_Mt_AllocationDetail();

            Bll_Tb_Mt_Allocation bll = new Bll_Tb_Mt_Allocation();
            // Single quotes in Id are doubled to keep the SQL literal intact. For example, an Id
            // of A'1 becomes 'A''1'. Detail rows are matched on AllocationId.
            dtDetail = BusinessRule.DbHelperSQL.Query("SELECT *FROM View_Material_AllocationDetail_Sel_File WHERE AllocationId='" + row["Id"].ToString().Replace("'", "''") + "'").Tables[0];
            // A DataTable can belong to only one DataSet, and the queried table already sits in
            // the DataSet that Query returned. It is therefore copied before being added.
            ds.Tables.Add(dtDetail.Copy());

            //获取主表信息
  
            DataTable dt =BusinessRule.DbHelperSQL.Query("SELECT *FROM View_Mt_Sel_Allocation_File WHERE Id='" + row["Id"].ToString().Replace("'", "''") + "'").Tables[0];
            //为报表追加标题列
            DataColumn dc = new DataColumn();
            // Three string columns are added to the header table. ReportTitle and CheckHistoryData
            // are filled below.
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CAmount";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CheckHistoryData";
            dc.DataType = System.Type.GetType("System.String");
            dt.Columns.Add(dc);
            // Assumes the header query returned a row and that the session holds LoginCorpName.
            // Otherwise the indexer or ToString throws. The title is the company name followed by
            // 调拨单.
            dt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + "调拨单";
            
            //获取审批意见
            DataTable dt_History = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString()).OAWorkFlow_GetWorkFlowNodeRecord_Filter(AppGlobal.StrToInt(row["InstanceId"].ToString()), "0015");
            //循环把审查记录拼接到数据表
            string strtemp = "";
            
            // Each approval record adds one line of the form "<RecordUserName> <WorkDate>
            // <RecordContent>\n". Two records give two lines.
            foreach (DataRow r in dt_History.Rows)
            {
                strtemp = strtemp + r["RecordUserName"].ToString() + " " + r["WorkDate"].ToString() + " " + r["RecordContent"].ToString() + "\n";
                
            }
             
            // If no approval records exist, an empty string is stored.
            dt.Rows[0]["CheckHistoryData"] = strtemp;  
           
            DataSet dsnew = new DataSet();
            // Copied for the same single-DataSet reason as the detail table.
            dsnew.Tables.Add(dt.Copy());
           
            return ReportData.GenNodeXmlData(DataPage,ds,dsnew, ToCompress);


           

        }


        #endregion
    }
   
}
