/*
 * Builds the data and client script for a short printed receipt with one header row and its detail
 * lines. The constructor sets the template MaterialOut1293.grf and a custom 21.5 by 9.2 page with
 * margins of 1. PrintReport opens the data page in a new window, and PrintScript writes the script
 * that loads template and data into a print viewer. GetReportData queries details and header by
 * the receipt ID from Session["Attribute"]. It adds only a title and an uppercase amount to the
 * header before converting both data sets to XML.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text;

namespace ReportSuper
{
    public class MaterialOut_1293 : GridReport
    {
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
        /// <summary>
        /// These strings are inserted into JavaScript without quotes by PrintScript, so each must
        /// stay a numeric literal; PaperName is the one quoted value.
        /// </summary>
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

        public MaterialOut_1293()
	    {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "MaterialOut1293.grf";
            ReportDataPage = "ReportDataCommon.aspx";

            // ReportViewUrl is extended with the page name. ReportGrf must already hold the bare
            // file name when ReportGrfUrl is prefixed to it.
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;

            PaperSize = "256";
            PaperName = "入出库单";
            PaperWidth = "21.5";
            PaperLength = "9.2";
            PaperOrientation = "1";
            LeftMargin = "1";
            RightMargin = "1";
            TopMargin = "1";
            BottomMargin = "1";
        }

        /// <summary>
        /// 打印报表脚本文件
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintScript(Page DataPage)
        {
            // The viewer is created first, then the report is loaded and given the paper
            // overrides, and finally the viewer is stopped and restarted with the report's
            // interface.
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The client loads data from the base member Data rather than from the ReportDataPage
            // property.
            sb.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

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

        /// <summary>
        /// 报表打印处理
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintReport(Page DataPage)
        {
            // ReportDataPage is replaced by the full data URL with URL-encoded query values. The
            // change persists on the instance, so another call would prefix it again.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            // The URL is JavaScript-string-encoded because it is placed inside single quotes in
            // window.open.
            string strScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            DataPage.ClientScript.RegisterStartupScript(GetType(), "PrintGridReport", strScript);
        }

        /// <summary>
        /// 获取大写金额
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetToZHString(decimal value)
        {
            // Pairs every digit, the two decimals included, with a Chinese numeral and place unit.
            // For 7.05, "7.05" becomes "705" and the result is 柒元零角伍分.
            string result = "";
            string[] unit = { "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟" };
            char[] number = { '零', '壹', '贰', '叁', '肆', '伍', '陆', '柒', '捌', '玖' };

            if (value < 0)
            {
                value = 0 - value;
                result = "负";
            }
            // The sign is removed before this line because int.Parse cannot read '-' as a digit.
            // The 14-unit table covers integer parts up to twelve digits.
            string s = value.ToString("#0.00").Replace(".", string.Empty);
            int k = s.Length - 1;
            for (int i = 0; i <= k; i++)
            {
                result += number[int.Parse(s[i].ToString())].ToString() + unit[k - i];
            }
            return result;
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="DataPage"></param>
        /// <returns></returns>
        public override string GetReportData(Page DataPage)
        {
            // Only the first row of the attribute XML is read. It needs ReceiptID, Title and
            // Amount here.
            DataTable dt = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow dr = dt.Rows[0];

            //出库单
            DBComTables.Club.TbClubReceiptDetail tbClubReceiptDetail = new DBComTables.Club.TbClubReceiptDetail();
            DataSet ds = new DataSet();
            DataTable dtReceiptDetail = new DataTable();

            // The ID is passed through AppGlobal.StrToLong and back to text before being appended
            // to the filter; the header query repeats the same clause.
            tbClubReceiptDetail.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(dr["ReceiptID"].ToString()).ToString();
            dtReceiptDetail = new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_ReceiptDetail_Base_GetDetailFilter(ref tbClubReceiptDetail);
            ds.Tables.Add(dtReceiptDetail);

            //打印相关数据
            DBComTables.Club.TbClubReceipt tbClubReceipt = new DBComTables.Club.TbClubReceipt();
            tbClubReceipt.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(dr["ReceiptID"].ToString()).ToString();

            // Only the header's first row is filled below, so the query must return at least one
            // row.
            DataTable dtReceipt = new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_Receipt_Base_Filter(ref tbClubReceipt);
            // Only ReportTitle and CAmount are added to the header, and they are added before
            // assignment because writing to a missing column throws.
            DataColumn colReceipt = new DataColumn();
            colReceipt.ColumnName = "ReportTitle";
            colReceipt.DataType = System.Type.GetType("System.String");
            dtReceipt.Columns.Add(colReceipt);

            colReceipt = new DataColumn();
            colReceipt.ColumnName = "CAmount";
            colReceipt.DataType = System.Type.GetType("System.String");
            dtReceipt.Columns.Add(colReceipt);
            
            // The title joins Session["LoginCorpName"] with the attribute Title. CAmount is
            // derived from the attribute Amount, not from the detail rows.
            dtReceipt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + dr["Title"].ToString();
            dtReceipt.Rows[0]["CAmount"] = GetToZHString(AppGlobal.StrToDec(dr["Amount"].ToString()));

            DataSet dsReceipt = new DataSet();
            dsReceipt.Tables.Add(dtReceipt);

            // Details and header are passed as separate data sets to ReportData.GenNodeXmlData,
            // with compression off.
            return ReportData.GenNodeXmlData(DataPage, ds, dsReceipt, ToCompress);
        }
    }
}
