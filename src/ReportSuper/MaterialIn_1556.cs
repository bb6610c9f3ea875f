/*
 * Builds a printable receipt report. The constructor sets the template URL, the viewer page and
 * the paper layout. PrintReport opens the common data page in a new window, with the report name
 * and attributes in the query string. PrintScript writes the browser script that loads template
 * and data into a print viewer. GetReportData takes the receipt ID and display values from the XML
 * in Session["Attribute"], loads the receipt's detail rows and master row through TWMaterial, adds
 * title, amount-in-words and print-history columns to the master row, and passes both sets to
 * ReportData.GenNodeXmlData.
 */
namespace ReportSuper
{
    using BusinessRule;
    using DBComTables.Club;
    using Model;
    using System;
    using System.Data;
    using System.Text;
    using System.Web.UI;

    public class MaterialIn_1556 : GridReport
    {
        /// <summary>
        /// Backing fields for the overridden properties below, empty or false until the constructor
        /// or a caller assigns them.
        /// </summary>
        private string _BottomMargin = "";
        private bool _ToCompress = false;
        private string _LeftMargin = "";
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        private string _ReportName = "";
        private string _ReportViewPage = "";
        private string _RightMargin = "";
        private string _TopMargin = "";
        private string _SubReportEvent = "";
        private string _PaperSize = "";
        private string _PrintDuplex = "";
        private string _PaperName = "";
        private string _PaperOrientation = "";
        private string _PaperWidth = "";
        private string _LoginCorpId = "";
        private string _PaperLength = "";
        private string _Attribute = "";

        /// <summary>
        /// Fills every value the printing methods read, so the instance can print right after it is
        /// constructed.
        /// </summary>
        public MaterialIn_1556()
        {
            this.LoginCorpId = DefaultLoginCorpId;
            this.ReportViewPage = "ReportViewCommon.aspx";
            this.ReportGrf = "MaterialIn1556.grf";
            this.ReportDataPage = "ReportDataCommon.aspx";
            // ReportViewUrl is inherited and gains the viewer page name here, so it must already
            // hold the base URL.
            this.ReportViewUrl = this.ReportViewUrl + this.ReportViewPage;
            // Prefixes the bare template name with ReportGrfUrl. The order matters because
            // PrintScript emits ReportGrf as it stands.
            this.ReportGrf = ReportGrfUrl + this.ReportGrf;
            // Supplied as the compression flag to ReportData.GenNodeXmlData in GetReportData.
            this.ToCompress = false;


            // Stored as text because PrintScript concatenates these into the script. All but
            // PaperName go in unquoted, so each must be a valid JavaScript number.
            this.PaperSize = "256";
            this.PaperName = "自定义纸张";
            this.PaperWidth = "21";
            this.PaperLength = "29.7";
            this.PaperOrientation = "1";
            this.LeftMargin = "2.5";
            this.RightMargin = "2.5";
            this.TopMargin = "1";
            this.BottomMargin = "1";
        }


        /// <summary>
        /// 生成页面脚本
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            // Creates one inline script that, in order, builds the viewer and report, loads the
            // template, loads the data, sets design paper values and attaches the report to the
            // viewer.
            StringBuilder strSBScript = new StringBuilder();
            strSBScript.Append("<script language=\"javascript\">\r\n");
            strSBScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            strSBScript.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data URL is taken from the base-class Data member, so PrintReport's rewrite of
            // ReportDataPage does not change it.
            strSBScript.Append("var ReportDataPage = \"" + this.Data.ToString() + "\";\r\n");
            strSBScript.Append("CreateReport(\"Report\");\r\n");
            strSBScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strSBScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            // Values are inserted raw except PaperName. For example, PaperWidth "21" gives
            // "Report.DesignPaperWidth = 21;".
            strSBScript.Append("Report.DesignPaperSize = " + this.PaperSize + ";\r\n");
            strSBScript.Append("Report.DesignPaperName = \"" + this.PaperName + "\";\r\n");
            strSBScript.Append("Report.DesignPaperWidth = " + this.PaperWidth + ";\r\n");
            strSBScript.Append("Report.DesignPaperLength = " + this.PaperLength + ";\r\n");
            strSBScript.Append("Report.DesignPaperOrientation = " + this.PaperOrientation + ";\r\n");
            strSBScript.Append("Report.DesignLeftMargin = " + this.LeftMargin + ";\r\n");
            strSBScript.Append("Report.DesignRightMargin = " + this.RightMargin + ";\r\n");
            strSBScript.Append("Report.DesignTopMargin = " + this.TopMargin + ";\r\n");
            strSBScript.Append("Report.DesignBottomMargin = " + this.BottomMargin + ";\r\n");

            // After the report's interface is assigned to the viewer, the viewer is stopped and
            // started again so it runs with that report.
            strSBScript.Append("var IFReport= Report.MyInterface;\r\n");
            strSBScript.Append("ReportViewer.Report = IFReport;\r\n");
            strSBScript.Append("ReportViewer.Stop();\r\n");
            strSBScript.Append("ReportViewer.Start();\r\n");
            strSBScript.Append("</script>");
            // Sent directly into the response at the current output position.
            DataPage.Response.Write(strSBScript.ToString());
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            // The data URL joins the base ReportDataUrl, the page name and URL-encoded ReportName
            // and Attribute values. It is stored back into ReportDataPage, which holds the full
            // URL from then on.
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(this.ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(this.Attribute);

            // JavaScriptStringEncode makes the URL safe to place inside the single-quoted
            // window.open argument.
            string strScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');</script>";
            // One startup script is kept per type and key, so a repeated "PrintGridReport"
            // registration on the same page is ignored.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strScript);
        }

        /// <summary>
        /// 大写金额
        /// </summary>
        public string GetToZHString(decimal value)
        {
            string returnString = "";
            string[] unit = new string[] { "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟" };
            char[] number = new char[] { '零', '壹', '贰', '叁', '肆', '伍', '陆', '柒', '捌', '玖' };
            bool minus = value < 0;
            if (minus)
            {
                value = -value;
                returnString = "负";
            }
            // Rounds to two decimals and removes the point: 0.5 becomes "050" and 123.45 becomes
            // "12345".
            string s = value.ToString("#0.00").Replace(".", string.Empty);
            // j is the last digit's index. A digit at position i sits j - i places from the right,
            // which selects its unit.
            int i, j = s.Length - 1;
            for (i = 0; i <= j; i++)
            {
                // Each digit, zeros included, is followed by its unit. For 0.5, j = 2 and the
                // result is 零元伍角零分. For 123.45, it is 壹佰贰拾叁元肆角伍分. Only 14 units exist, so amounts
                // of 10^12 or more index past the table and throw.
                returnString += number[(int.Parse(s[i].ToString()))].ToString() + unit[j - i];
            }
            return returnString;
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        public override string GetReportData(Page DataPage)
        {
            // The attribute XML must be in the session. Its first row supplies the receipt ID and
            // all display values, and an empty table throws on Rows[0].
            DataTable AttributeTable = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow AttributeRow = AttributeTable.Rows[0];
            TbClubReceiptDetail tb_Detail = new TbClubReceiptDetail();
            DataSet ds = new DataSet();

            #region 表格数据

            DataTable dtDetail = new DataTable();

            // The receipt ID is converted to a long before being concatenated, so the filter
            // fragment holds a numeric ID.
            tb_Detail.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(AttributeRow["ReceiptID"].ToString());

            dtDetail = new TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_ReceiptDetail_Base_GetDetailFilter(ref tb_Detail);

            // The detail rows form the first data set, passed to GenNodeXmlData separately from
            // the master set.
            ds.Tables.Add(dtDetail);

            #endregion

            #region 单据打印的内容

            TbClubReceipt Receipt = new TbClubReceipt();
            Receipt.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(AttributeRow["ReceiptID"].ToString());
            // Same receipt filter, this time for the master record. The writes to Rows[0] below
            // need at least one returned row.
            DataTable tbMaster = new TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_Receipt_Base_Filter(ref Receipt);

            //加一列:制作报表的标题
            DataColumn colReportTitle = new DataColumn();
            // The extra columns are added as strings before any value is set, since assigning to
            // an absent column throws.
            colReportTitle.ColumnName = "ReportTitle";
            colReportTitle.DataType = System.Type.GetType("System.String");
            tbMaster.Columns.Add(colReportTitle);

            //加一列:大写金额
            DataColumn CAmount = new DataColumn();
            CAmount.ColumnName = "CAmount";
            CAmount.DataType = System.Type.GetType("System.String");
            tbMaster.Columns.Add(CAmount);

            //加一列:打印记录
            DataColumn colPrintHistoryData = new DataColumn();
            colPrintHistoryData.ColumnName = "PrintHistoryData";
            colPrintHistoryData.DataType = System.Type.GetType("System.String");
            tbMaster.Columns.Add(colPrintHistoryData);


            // Only the first master row is filled. Its title is the session's corp name plus the
            // Title attribute.
            tbMaster.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + AttributeRow["Title"].ToString();
            // The amount in words comes from the Amount attribute via AppGlobal.StrToDec, not from
            // the master table.
            tbMaster.Rows[0]["CAmount"] = GetToZHString(AppGlobal.StrToDec(AttributeRow["Amount"].ToString()));
            // SupplierName is not added above, so the master query must already return it. The
            // value is replaced from the attributes, and PrintHistoryData is copied the same way.
            tbMaster.Rows[0]["SupplierName"] = AttributeRow["SupplierName"].ToString();
            tbMaster.Rows[0]["PrintHistoryData"] = AttributeRow["PrintHistoryData"].ToString();

            DataSet dsMaster = new DataSet();
            dsMaster.Tables.Add(tbMaster);

            #endregion

            // Returns the generated data for both sets, using the ToCompress flag set in the
            // constructor.
            return ReportData.GenNodeXmlData(DataPage, ds, dsMaster, ToCompress);
        }

        /// <summary>
        /// The constructor appends this page name to ReportViewUrl.
        /// </summary>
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

        /// <summary>
        /// Holds the bare page name until PrintReport replaces it with the full URL and query
        /// string.
        /// </summary>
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

        /// <summary>
        /// Full template URL from the constructor, placed inside double quotes by PrintScript.
        /// </summary>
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

        public override bool ToCompress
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

        /// <summary>
        /// Starts as the base-class DefaultLoginCorpId.
        /// </summary>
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

        /// <summary>
        /// PrintReport URL-encodes this as the ReportName query value.
        /// </summary>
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

        /// <summary>
        /// PrintReport URL-encodes this as the Attribute query value.
        /// </summary>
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

        /// <summary>
        /// Emitted unquoted into the script, so it must remain numeric text.
        /// </summary>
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

        /// <summary>
        /// The only paper value PrintScript encloses in quotes.
        /// </summary>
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

        /// <summary>
        /// Written as a numeric literal, as are PaperLength and PaperOrientation.
        /// </summary>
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

        /// <summary>
        /// Margins become numeric literals in the script, for example "Report.DesignLeftMargin =
        /// 2.5;".
        /// </summary>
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
    }
}
