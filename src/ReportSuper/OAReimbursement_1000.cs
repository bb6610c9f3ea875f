/*
 * Builds a grid report from a reimbursement form and its detail lines. It uses the same shared
 * view and data pages and A4-sized portrait layout as the other grid reports, with the
 * ReimbursementA template. PrintReport opens the data page with SubReportEvent=1. PrintScript
 * emits client script that loads the master report from Data_1 and a sub-report from Data_2.
 * GetReportData takes either workflow node records or the session's reimbursement detail table as
 * the detail rows. For a non-workflow request it copies bank details and the total attachment
 * count onto the form row, then hands both sets to ReportData.GenNodeXmlData.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Text;
using Libraries;
using BusinessRule;
using DBComTables.OAPublicWork;

namespace ReportSuper
{
    //报销单
    public class OAReimbursement_1000 : GridReport
    {
        private string _ReportViewPage = "";
        /// <summary>
        /// 报表视图
        /// </summary>
        override public string ReportViewPage { get { return this._ReportViewPage; } set { this._ReportViewPage = value; } }

        private string _ReportDataPage = "";
        /// <summary>
        /// 报表数据打印
        /// </summary>
        override public string ReportDataPage { get { return this._ReportDataPage; } set { this._ReportDataPage = value; } }

        private string _ReportGrf = "";
        /// <summary>
        /// 报表GRF名
        /// </summary>
        override public string ReportGrf { get { return this._ReportGrf; } set { this._ReportGrf = value; } }

        private bool _ToCompress = false;
        /// <summary>
        /// 是否压缩
        /// </summary>
        override public bool ToCompress { get { return this._ToCompress; } set { this._ToCompress = value; } }

        private string _LoginCorpId = "";
        /// <summary>
        /// 登录单位ID
        /// </summary>
        override public string LoginCorpId { get { return this._LoginCorpId; } set { this._LoginCorpId = value; } }

        private string _ReportName = "";
        /// <summary>
        /// 报表名
        /// </summary>
        override public string ReportName { get { return this._ReportName; } set { this._ReportName = value; } }

        private string _Attribute = "";
        /// <summary>
        /// 参数
        /// </summary>
        override public string Attribute { get { return this._Attribute; } set { this._Attribute = value; } }

        private string _SubReportEvent = "";
        /// <summary>
        /// Compared against "1" twice in GetReportData: once to choose the detail source and once
        /// to decide whether the form row gets bank fields, the file count total and the title
        /// prefix.
        /// </summary>
        override public string SubReportEvent { get { return this._SubReportEvent; } set { this._SubReportEvent = value; } }

        #region 纸张设置


        private string _PaperSize = "";
        /// <summary>
        /// 纸张大小 精度为0.1英寸或0.1毫米
        /// </summary>
        override public string PaperSize { get { return this._PaperSize; } set { this._PaperSize = value; } }

        private string _PaperName = "";
        /// <summary>
        /// 纸张名称
        /// </summary>
        override public string PaperName { get { return this._PaperName; } set { this._PaperName = value; } }

        private string _PaperWidth = "";
        /// <summary>
        /// 纸张宽度 单位:厘米
        /// </summary>
        override public string PaperWidth { get { return this._PaperWidth; } set { this._PaperWidth = value; } }

        private string _PaperLength = "";
        /// <summary>
        /// 纸张长度 单位:厘米
        /// </summary>
        override public string PaperLength { get { return this._PaperLength; } set { this._PaperLength = value; } }

        private string _PaperOrientation = "";
        /// <summary>
        /// 纸张方向 1:纵向 2:横向
        /// </summary>
        override public string PaperOrientation { get { return this._PaperOrientation; } set { this._PaperOrientation = value; } }

        private string _PrintDuplex = "";
        /// <summary>
        /// 是否是两面打印 1:是1:否
        /// </summary>
        override public string PrintDuplex { get { return this._PrintDuplex; } set { this._PrintDuplex = value; } }

        private string _LeftMargin = "";
        /// <summary>
        /// 左边距
        /// </summary>
        override public string LeftMargin { get { return this._LeftMargin; } set { this._LeftMargin = value; } }

        private string _RightMargin = "";
        /// <summary>
        /// 右边距
        /// </summary>
        override public string RightMargin { get { return this._RightMargin; } set { this._RightMargin = value; } }

        private string _TopMargin = "";
        /// <summary>
        /// 上边距
        /// </summary>
        override public string TopMargin { get { return this._TopMargin; } set { this._TopMargin = value; } }

        private string _BottomMargin = "";
        /// <summary>
        /// 下边距
        /// </summary>
        override public string BottomMargin { get { return this._BottomMargin; } set { this._BottomMargin = value; } }
        #endregion

        /// <summary>
        /// ReportGrf is set to the bare file name first and then prefixed with ReportGrfUrl, and
        /// ReportViewPage is appended onto the inherited ReportViewUrl; reversing either pair
        /// changes the resulting paths.
        /// </summary>
        public OAReimbursement_1000()
        {
            this.LoginCorpId = this.DefaultLoginCorpId;
            this.ReportViewPage = "ReportViewCommon.aspx";
            this.ReportGrf = "ReimbursementA.grf";
            this.ReportDataPage = "ReportDataCommon.aspx";

            this.ReportViewUrl += this.ReportViewPage;
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
            this.ToCompress = false;
            // Stored as strings because PrintScript writes them into script verbatim; width 21 by
            // length 29.7 centimetres, orientation "1" meaning portrait per the property comments.
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperLength = "29.7";
            this.PaperWidth = "21";
            this.PaperOrientation = "1";
            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "2.5";
            this.BottomMargin = "2.5";
        }
        /// <summary>
        /// 输出加载打印网格的脚本
        /// </summary>
        /// <param name="DataPage"></param>
        override public void PrintScript(Page DataPage)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");

            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // Encoding keeps the Data_1 URL inside its double-quoted script literal.
            sb.Append("var ReportDataPage = \"" + HttpUtility.JavaScriptStringEncode(this.Data_1.ToString()) + "\";\r\n");

            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Numeric settings are emitted without quotes, so each must contain numeric text for
            // the script to parse.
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
            // The viewer stays stopped while the SubReportOne control is bound and given its data
            // URL, then starts once both reports are attached.
            sb.Append("ReportViewer.Stop();\r\n");

            sb.Append("CreateReport(\"SubReportOne\");");
            sb.Append("ReportViewer.Report.ControlByName(\"SubReportOne\").AsSubReport.Report = SubReportOne.MyInterface;");
            sb.Append("SubReportOne.LoadDataFromURL(\"" + HttpUtility.JavaScriptStringEncode(this.Data_2.ToString()) + "\");");

            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");

            DataPage.Response.Write(sb.ToString());
        }

        public override void PrintReport(Page DataPage)
        {
            // Builds the full data-page URL in place, so ReportDataPage holds the complete URL
            // after the call and a repeat call would prefix ReportDataUrl again.
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?SubReportEvent=1&ReportName=" + HttpUtility.UrlEncode(this.ReportName)
                                      + "&Attribute=" + HttpUtility.UrlEncode(this.Attribute);
            string strScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');</script>";
            // The startup script opens that URL in a new window; the key "PrintGridReport" keeps
            // it from being emitted twice on the same page.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strScript);
        }
        override public string GetReportData(Page DataPage)
        {
            // Parameters are read from the XML held in Session["Attribute"]; only the first row is
            // used, and an empty table makes Rows[0] throw.
            DataTable Dt_P = this.XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow Dr_One = Dt_P.Rows[0];

            //取操作步骤
            DataTable dt_Active = null;
            if (this.SubReportEvent.ToString() == "1")
            {
                // In workflow mode the detail rows are the node records for this instance id and
                // instance type code.
                dt_Active = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString()).OAWorkFlow_GetWorkFlowNodeRecord_Filter(Convert.ToInt32(Dr_One["InstanceId"].ToString()), Dr_One["InstanceTypeCode"].ToString());
            }
            else
            {
                // Otherwise the detail rows are the reimbursement detail table kept in the
                // session, taken as is; it is copied later, before being placed in a DataSet.
                dt_Active = (DataTable)DataPage.Session["Tb_OAPublicWork_TbOAPublicWorkReimbursementDetail"];
            }

            TbOAPublicWorkReimbursement tbOAPublicWorkReimbursement = new TbOAPublicWorkReimbursement();
            // Unlike the workflow lookup, the form record is selected by the parameter row's
            // InfoId; Convert.ToInt32 limits the appended SQL text to an integer and throws on
            // non-numeric input.
            tbOAPublicWorkReimbursement.SQLEx = " AND InfoID=" + Convert.ToInt32(Dr_One["InfoId"].ToString());

            System.Data.DataTable dt_Form = new BusinessRule.TWOAWorkFlow(DataPage.Session["LoginSQLConnStr"].ToString())
                .OAPublicWork_Reimbursement_Filter(ref tbOAPublicWorkReimbursement);

            if (SubReportEvent.ToString() != "1")
            {
                DataTable dtDetai = (DataTable)DataPage.Session["Tb_OAPublicWork_TbOAPublicWorkReimbursementDetail"];
                // Bank name, account and payee come from the first detail row only; with no detail
                // rows these three columns are never added to the form table.
                if (dtDetai.Rows.Count > 0)
                {
                    dt_Form.Columns.Add("BankName");
                    dt_Form.Rows[0]["BankName"] = dtDetai.Rows[0]["BankName"];
                    dt_Form.Columns.Add("BankAccount");
                    dt_Form.Rows[0]["BankAccount"] = dtDetai.Rows[0]["BankAccount"];
                    dt_Form.Columns.Add("CustName");
                    dt_Form.Rows[0]["CustName"] = dtDetai.Rows[0]["CustName"];
                }
                int fileCountTotal = 0;
                // Each FileCount is added only if int.TryParse accepts it, so empty or non-numeric
                // cells count as zero. For example, values 2, "" and 3 give a total of 5.
                foreach (DataRow dr in dtDetai.Rows)
                {
                    int cur = 0;
                    if (int.TryParse(dr["FileCount"].ToString(), out cur))
                    {
                        fileCountTotal += cur;
                    }
                }
                dt_Form.Columns.Add("FileCountTotal");
                dt_Form.Rows[0]["FileCountTotal"] = fileCountTotal.ToString();
                // The title is prefixed to the content with three spaces between them; this only
                // happens outside workflow mode, so the form row must already exist.
                dt_Form.Rows[0]["InfoContent"] = dt_Form.Rows[0]["Title"] + "   " + dt_Form.Rows[0]["InfoContent"];
            }
            DataSet Ds_Form = new DataSet();
            Ds_Form.Tables.Add(dt_Form);
            DataTable dt_Params_2 = new DataTable();
            // A copy is used because a DataTable can belong to only one DataSet, and the session
            // or workflow table itself is left unattached and unchanged.
            dt_Params_2 = dt_Active.Copy();
            DataSet Ds_Params_2 = new DataSet();
            Ds_Params_2.Tables.Add(dt_Params_2);
            // The detail DataSet is passed first and the form DataSet second.
            return ReportData.GenNodeXmlData(DataPage, Ds_Params_2, Ds_Form, this.ToCompress);
        }
    }
}
