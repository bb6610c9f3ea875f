/*
 * Builds a receipt report from three parts. The constructor fixes the template, the shared view
 * and data pages, and the page layout. PrintScript and PrintReport emit browser script that either
 * loads the template and data into a viewer or opens the data page in a new window. GetReportData
 * supplies the data: it parses the conditions stored as XML in session, loads one receipt's header
 * and detail lines, and adds four text columns to the header's first row. It then hands both data
 * sets to ReportData.GenNodeXmlData. PrintReport rewrites ReportDataPage, so that value depends on
 * whether PrintReport has already run on the instance.
 */
using System;
using System.Web;
using System.Data;
namespace ReportSuper
{
	///<summary>
	///MaterialOut_1329 的摘要说明
	///</summary>
	public class MaterialOut_1329 : ReportSuper.GridReport
	{
        /// <summary>
        /// 报表客户端脚本的连接页
        /// </summary>
        private string _ReportViewPage = "";

        /// <summary>
        /// 获取报表数据的连接页
        /// </summary>
        private string _ReportDataPage = "";

        /// <summary>
        /// 报表数据文件
        /// </summary>
        private string _ReportGrf = "";

        /// <summary>
        /// 返回的数据是否压缩
        /// </summary>
        private bool _ToCompress = false;

        /// <summary>
        /// 报表客户端脚本的连接页
        /// </summary>
        public override String ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        /// <summary>
        /// 获取报表数据的连接页
        /// </summary>
        public override String ReportDataPage
        {
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }

        /// <summary>
        /// 报表数据文件
        /// </summary>
        public override String ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }

        /// <summary>
        /// 返回的数据是否压缩
        /// </summary>
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }

        /// <summary>
        /// 报表所属的连锁店
        /// </summary>
        private string _LoginCorpId = "";

        /// <summary>
        /// 报表所属的连锁店
        /// </summary>
        public override String LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }

        //报表名称
        private string _ReportName = "";
        /// <summary>
        /// ReportName and Attribute are read here only by PrintReport, which URL-encodes both into
        /// the data page query string; this class never assigns them itself.
        /// </summary>
        public override String ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }

        //查询条件xml
        private string _Attribute = "";
        public override String Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        //子报表文件
        private string _SubReportEvent = "";
        public override String SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }

        //打印纸大小
        private string _PaperSize = "";
        /// <summary>
        /// 打印纸大小
        /// </summary>
        public override String PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        //打印纸名字
        private string _PaperName = "";
        /// <summary>
        /// 打印纸名字
        /// </summary>
        public override String PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }

        //纸宽
        private string _PaperWidth = "";
        /// <summary>
        /// 纸宽
        /// </summary>
        public override String PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }

        //纸高
        private string _PaperLength="";
        /// <summary>
        /// 纸高
        /// </summary>
        public override String PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }

        //打印方向
        private string _PaperOrientation="";
        /// <summary>
        /// 打印方向
        /// </summary>
        public override String PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }

        //双面打印
        private string _PrintDuplex="";
        /// <summary>
        /// 双面打印
        /// </summary>
        public override String PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        //左边距
        private string _LeftMargin="";
        /// <summary>
        /// 左边距
        /// </summary>
        public override String LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }

        //右边距
        private string _RightMargin = "";
        /// <summary>
        /// 右边距
        /// </summary>
        public override String RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }

        //上边距
        private string _TopMargin = "";
        /// <summary>
        /// 上边距
        /// </summary>
        public override String TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }

        //下边距
        private string _BottomMargin = "";
        /// <summary>
        /// 下边距
        /// </summary>
        public override String BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }

        /// <summary>
        /// Order matters here: ReportViewPage and ReportGrf first get bare file names, then
        /// ReportViewUrl has the view page appended and ReportGrf is replaced by ReportGrfUrl plus
        /// the name, so moving the prefix steps earlier would combine the base URLs with empty
        /// strings.
        /// </summary>
        public MaterialOut_1329()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "MaterialOut1329.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            ReportViewUrl += ReportViewPage;
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;
            // Paper and margin values are kept as strings because PrintScript splices them into
            // script text; all but PaperName are written unquoted, so they must stay valid numeric
            // literals. PrintDuplex is left empty.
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
        /// 客户端脚本，用于连接报表查看器
        /// 只在需要Web客户端报表查看时使用
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // Writes the viewer script straight into the response at the point of the call. The
            // script creates the viewer and report objects and loads the template from ReportGrf.
            // It overrides the designed paper and margins with this object's values, attaches the
            // report interface to the viewer, then stops and starts the viewer.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The data URL in the script comes from the inherited Data member, not from the
            // ReportDataPage property, so a value built by PrintReport does not reach this script.
            sb.Append("var ReportDataPage = \"" + Data.ToString() + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            // With the constructor defaults this line emits Report.DesignPaperSize = 256; an empty
            // string would emit "= ;" and break the script.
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
        /// 客户端脚本，用于连接报表打印控件
        /// 只在需要客户端报表打印时使用
        /// </summary>
        /// <param name="DataPage"></param>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Builds ReportDataUrl + page + ?ReportName=…&Attribute=…, URL-encoding both values so
            // spaces and XML characters survive in the query. Because the result is stored back
            // into ReportDataPage, a second call on the same instance prefixes ReportDataUrl and
            // the query again.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            // JavaScriptStringEncode escapes quotes and backslashes so the URL stays a single
            // string inside the single-quoted window.open argument.
            string script = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            // ASP.NET keeps one startup script per type and key, so a second registration under
            // PrintGridReport in the same request is ignored.
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", script);
        }

        //数字转换成中文金额
        public string GetToZHString(decimal value)
        {
            // Spells an amount digit by digit in formal Chinese numerals, giving each digit a unit
            // counted from the right. Zeros are not merged, so 100.5 gives 壹佰零拾零元伍角零分.
            string CAmount = "";
            string[] danwei = { "分", "角", "元", "拾", "佰", "仟", "万", "拾", "佰", "仟", "亿", "拾", "佰", "仟" };
            char[] shuzi = { '零', '壹', '贰', '叁', '肆', '伍', '陆', '柒', '捌', '玖' };
            // A negative value is made positive and the text starts with 负, so -3 gives 负叁元零角零分.
            if (value < 0.0m)
            {
                value = 0.0m - value;
                CAmount = "负";
            }
            // The #0.00 format rounds to two decimals and keeps a leading zero, and dropping the
            // point leaves the integer digits followed by exactly two fractional ones: 0 becomes
            // 000, which spells 零元零角零分.
            string v = value.ToString("#0.00").Replace(".", string.Empty);
            int len = v.Length - 1;
            // Position i takes danwei[len - i], so the last digit always gets 分. The table has 14
            // units, so amounts of 1,000,000,000,000 or more need 15 digits, index past it and
            // throw IndexOutOfRangeException.
            for (int i = 0; i <= len; i++)
            {
                CAmount += shuzi[int.Parse(v[i].ToString())] + danwei[len - i];
            }
            return CAmount;
        }



        public override string GetReportData(System.Web.UI.Page DataPage)
        {
            // Conditions come from the Attribute session entry, not from the Attribute property,
            // and only the first row of the converted table is used. A missing session entry makes
            // ToString throw NullReferenceException, and an empty table throws on Rows[0].
            DataTable tbAttribute = XmlToDatatTable(DataPage.Session["Attribute"].ToString());
            DataRow drAttribute = tbAttribute.Rows[0];

            DBComTables.Club.TbClubReceiptDetail tbClubReceiptDetail = new DBComTables.Club.TbClubReceiptDetail();
            DataSet ds = new DataSet();
            DataTable dtClubReceiptDetail = new DataTable();
            // ReceiptID passes through AppGlobal.StrToLong before being spliced into the filter
            // fragment, so the fragment carries a number; the header query below builds the same
            // fragment.
            tbClubReceiptDetail.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(drAttribute["ReceiptID"].ToString());
            // The detail lines become the first data set for GenNodeXmlData; this result replaces
            // the DataTable created just above.
            dtClubReceiptDetail = new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_ReceiptDetail_Base_GetDetailFilter(ref tbClubReceiptDetail);
            ds.Tables.Add(dtClubReceiptDetail);


            DBComTables.Club.TbClubReceipt tbClubReceipt = new DBComTables.Club.TbClubReceipt();
            tbClubReceipt.SQLEx = " AND ReceiptID=" + AppGlobal.StrToLong(drAttribute["ReceiptID"].ToString());
            // A second TWMaterial on the same session connection string loads the receipt header,
            // which becomes the second data set.
            DataTable dtClubReceipt = new BusinessRule.TWMaterial(DataPage.Session["LoginSQLConnStr"].ToString()).Club_Receipt_Base_Filter(ref tbClubReceipt);
            //添加列
            DataColumn dc = new DataColumn();
            // Each added column is a string (Type.GetType("System.String") equals typeof(string));
            // Columns.Add throws DuplicateNameException if the header query already returned a
            // column with that name.
            dc.ColumnName = "ReportTitle";
            dc.DataType = System.Type.GetType("System.String");
            dtClubReceipt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CAmount";
            dc.DataType = System.Type.GetType("System.String");
            dtClubReceipt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "PrintHistoryData";
            dc.DataType = System.Type.GetType("System.String");
            dtClubReceipt.Columns.Add(dc);
            dc = new DataColumn();
            dc.ColumnName = "CheckUserName";
            dc.DataType = System.Type.GetType("System.String");
            dtClubReceipt.Columns.Add(dc);


            // Only row 0 is filled, so the header query must return at least one row, and any
            // further rows keep null in the added columns. The title joins the session company
            // name and the Title condition with no separator.
            dtClubReceipt.Rows[0]["ReportTitle"] = DataPage.Session["LoginCorpName"].ToString() + drAttribute["Title"].ToString();
            // The spelled-out amount is taken from the Amount condition, not from the header row
            // loaded from the database.
            dtClubReceipt.Rows[0]["CAmount"] = GetToZHString(AppGlobal.StrToDec(drAttribute["Amount"].ToString()));
            // PrintHistoryData and CheckUserName are copied as text from the conditions; a
            // condition row lacking either column throws ArgumentException.
            dtClubReceipt.Rows[0]["PrintHistoryData"] = drAttribute["PrintHistoryData"].ToString();
            dtClubReceipt.Rows[0]["CheckUserName"] = drAttribute["CheckUserName"].ToString();
             

            DataSet dsClubReceipt = new DataSet();
            dsClubReceipt.Tables.Add(dtClubReceipt);


            // Details and header travel as two separate data sets, together with ToCompress, which
            // the constructor sets to false.
            return ReportData.GenNodeXmlData(DataPage, ds, dsClubReceipt, ToCompress);
        }
	}
}
