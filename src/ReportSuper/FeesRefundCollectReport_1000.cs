/*
 * Produces the fee refund summary report for a grid-report viewer on a custom sheet with margins.
 * The constructor sets the template, pages, paper size and margins. PrintScript writes the client
 * script that loads template and data and applies those settings. PrintReport opens the viewer
 * page, passing the report name, template URL and data URL in its query string. GetReportData
 * filters the refund summary by the community and user held in session and takes the period dates
 * from the first result row. It returns those rows together with a one-row parameter table of
 * community name and dates through ReportData.GenNodeXmlData. GetToZHString separately renders a
 * decimal as an uppercase Chinese money amount.
 */
namespace ReportSuper
{
    public class FeesRefundCollectReport_1000 : GridReport
    {
        private string _ReportViewPage = "";
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        /// <summary>
        /// This starts as a page name. PrintReport overwrites it with the full data URL, so calling
        /// PrintReport twice on one instance would build on the already-expanded value.
        /// </summary>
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
        /// PrintReport puts this value into the data URL, whereas GetReportData reads
        /// Session["Attribute"] instead of this property.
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
        /// <summary>
        /// DMPAPER_USER = 256 
        /// </summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        private string _PaperName = "";
        /// <summary>
        /// 自定义纸张
        /// </summary>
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
        /// <summary>
        /// 纵向
        /// </summary>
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

        public FeesRefundCollectReport_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "HSPR_FeesRefundCollectReport.grf";
            ReportDataPage = "ReportDataCommon.aspx";

            // Both lines append to a base address held in an inherited member. ReportGrf must
            // already hold the file name here, or the prefix would be joined to an empty or wrong
            // value.
            ReportViewUrl = ReportViewUrl + ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;

            ToCompress = false;
            PaperSize = "256";//自定义纸张
            PaperName = "自定义纸张";
            // Here width is larger than length, paired with orientation 1. Like the margins below,
            // these strings are emitted unquoted into the script, so they must remain valid
            // numeric literals.
            PaperWidth = "29.7";
            PaperLength = "21";
            PaperOrientation = "1";

            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";
        }

        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The JavaScript ReportDataPage variable is filled from the inherited Data value, not
            // from this class's ReportDataPage property.
            sb.Append("var ReportDataPage = \"" + Data + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");

            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            // Only the paper name is quoted; all other paper and margin values are inserted as raw
            // script text.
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
            // The script is written directly into the response body of the given page.
            DataPage.Response.Write(sb.ToString());
        }

        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // The data page URL is built with ReportName and Attribute URL-encoded, and stored
            // back into ReportDataPage for the next line.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            // Unlike the label reports, this opens the viewer page rather than the data page. The
            // template and data URLs travel as separate URL-encoded parameters, so the data URL's
            // own query string is nested, encoded, inside the outer one. The full address is then
            // JavaScript-string-encoded for the single-quoted window.open argument.
            string scriptStr = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportViewUrl + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName.ToString()) + "&ReportGrf=" + System.Web.HttpUtility.UrlEncode(ReportGrf) + "&ReportDataPage=" + System.Web.HttpUtility.UrlEncode(ReportDataPage)) + "');</script>";
            // There is one startup script per type and key per page, so a second registration with
            // PrintGridReport in the same request is ignored.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", scriptStr);
        }

        /// <summary>
        /// 创建汉字大写的数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetToZHString(decimal value)
        {
            string result = "";

            //单位
            string[] danwei = { "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟" };
            //可能的数字
            char[] cnn = new char[] { '零', '壹', '贰', '叁', '肆', '伍', '陆', '柒', '捌', '玖' };

            //负的先转正的，最后前面补上‘负’
            bool _Negative = value < 0;
            // The sign is handled first so the formatted string never contains a minus sign, which
            // int.Parse of a single character would reject.
            if (_Negative)
            {
                value = -value;
                result = "负";
            }

            // The amount is formatted with two decimals and the point removed, so the digit count
            // plus two decimals indexes danwei from the right. For example, 12.5 becomes "12.50"
            // and then "1250", with length 3. The digits take danwei[3], [2], [1] and [0], giving
            // 壹拾贰元伍角零分.
            string strValue = value.ToString("#0.00").Replace(".", string.Empty);
            int length = strValue.Length - 1;
            // Zeros are spelled out with their unit rather than collapsed, so 100 gives
            // 壹佰零拾零元零角零分. Only 14 units exist, so values of 10^12 or more produce 15 or more
            // digits and index past danwei, which throws.
            for (int i = 0; i <= length; i++)
            {
                // Each character is a single digit 0 to 9, so int.Parse selects the matching
                // uppercase numeral from cnn.
                result += cnn[int.Parse(strValue[i].ToString())] + danwei[length - i];
            }

            return result;
        }

        /// <summary>
        ///  生成报表数据
        /// </summary>
        /// <param name="DataPage"></param>
        /// <returns></returns>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Session["Attribute"] must be present and parse to at least one row; otherwise
            // ToString or Rows[0] throws.
            System.Data.DataTable AttributeDt = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            System.Data.DataRow pAttrDr = AttributeDt.Rows[0];

            System.Data.DataSet dsReport = new System.Data.DataSet();   //定义数据集
            System.Data.DataTable dtReport = new System.Data.DataTable();   //定义报表场景值对应的数据表

            string BeginDate = "";  //处理时间起始值
            string EndDate = "";    //处理时间结束值
            // The session must hold LoginCommID, UserCode, LoginSQLConnStr and CommName; a missing
            // key makes ToString throw.
            string CommID = DataPage.Session["LoginCommID"].ToString();     //登录社区
            string UserCode = DataPage.Session["UserCode"].ToString();      //当前用户
            // CommID is inserted as-is. UserCode is wrapped in quotes with embedded single quotes
            // doubled, so ab'c is written as 'ab''c'.
            string pwhere = "  and CommID = " + CommID + " and UserCode = '" + UserCode.Replace("'", "''") + "' "; //(1)向后台传过滤条件 
            DBComTables.HSPR.TbHSPRRefundCollectReport myHSPR_RefundCollectReportFilter = new DBComTables.HSPR.TbHSPRRefundCollectReport();
            myHSPR_RefundCollectReportFilter.SQLEx = pwhere;
            // The filter object carrying the condition in SQLEx is passed by reference to the
            // business rule, which returns the detail table.
            dtReport = new BusinessRule.TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString()).HSPR_RefundCollectReport_Filter(ref myHSPR_RefundCollectReportFilter);
            // The dates come from the first row only and are reformatted as yyyy-MM-dd. With no
            // rows both stay empty strings in the parameter row, and an unparseable BeginDate or
            // EndDate makes Convert.ToDateTime throw.
            if (dtReport.Rows.Count > 0)
            {
                System.Data.DataRow _dr = dtReport.Rows[0];
                BeginDate = System.Convert.ToDateTime(_dr["BeginDate"].ToString()).ToString("yyyy-MM-dd");
                EndDate = System.Convert.ToDateTime(_dr["EndDate"].ToString()).ToString("yyyy-MM-dd");
            }
            // The detail rows become the only table of the main data set.
            dsReport.Tables.Add(dtReport);

            #region 报表参数区对应的表

            //定义数据表对象
            var _TableParam = new System.Data.DataTable();
            // The parameter table has three string columns, CommName, BeginDate and EndDate, and
            // receives exactly one row below.
            System.Data.DataColumn _Column1 = new System.Data.DataColumn();
            _Column1.ColumnName = "CommName";
            _Column1.DataType = System.Type.GetType("System.String");
            _TableParam.Columns.Add(_Column1);

            System.Data.DataColumn _Column2 = new System.Data.DataColumn();
            _Column2.ColumnName = "BeginDate";
            _Column2.DataType = System.Type.GetType("System.String");
            _TableParam.Columns.Add(_Column2);

            System.Data.DataColumn _Column3 = new System.Data.DataColumn();
            _Column3.ColumnName = "EndDate";
            _Column3.DataType = System.Type.GetType("System.String");
            _TableParam.Columns.Add(_Column3);

            System.Data.DataRow _CommRow; //一行对象

            _CommRow = _TableParam.NewRow();
            // The community name for CommID is looked up through WebUser, built from the session
            // connection string, user code and community name.
            _CommRow["CommName"] = new ELBELIA.Web.WebUser(DataPage.Session["LoginSQLConnStr"].ToString(), DataPage.Session["UserCode"].ToString(), DataPage.Session["CommName"].ToString()).GetCommName(CommID);
            _CommRow["BeginDate"] = BeginDate;
            _CommRow["EndDate"] = EndDate;
            _TableParam.Rows.Add(_CommRow);

            //生成报表数据集
            System.Data.DataSet dsParam = new System.Data.DataSet();
            dsParam.Tables.Add(_TableParam);
            #endregion 报表参数区对应的表

            dtReport.Dispose();
            System.GC.Collect();

            // The detail set and the parameter set are serialized together, with ToCompress passed
            // through, and the resulting text is returned.
            return ReportData.GenNodeXmlData(DataPage, dsReport, dsParam, ToCompress);
        }
    }
}
