/*
 * Prints a personnel file report, using the template Zzsw.grf. The constructor fixes the page
 * names, builds the full template path, and sets a 21 by 29.7 custom paper with 2.5 margins on
 * every side. PrintScript and PrintReport both expand ReportDataPage into a data-page URL carrying
 * the report name and condition, then respectively write the viewer script or register a
 * window.open script. GetReportData parses this.Attribute, runs a personnel query with an ID, a
 * procedure name and a zero-padded print number, copies the condition's CorpName into every row,
 * and passes the rows to ReportData.GenNodeXmlData after an empty DataSet.
 */
using Common;
using DBComTables.Club;


using System;
using System.Data;
using System.Text;


namespace ReportSuper
{
	/// <summary>
	/// 人事档案报表
	/// </summary>
	public class zzsw_1000 : GridReport
	{

        #region  自定义属性 ---------------------------------------

        #endregion




        #region 基类属性重载 -------------------------------------
        /// <summary>
        /// 查看报表页面,
        /// 一般只包块的相对路径，完整路径在GridReport.ReportViewUrl中
        /// </summary>
        public override string ReportViewPage { get { return this._ReportViewPage; } set { this._ReportViewPage = value; } }

        /// <summary>
        /// 查看报表数据页面,
        /// 一般只包块的相对路径，完整路径在GridReport.ReportDataUrl中
        /// </summary>
        public override string ReportDataPage { get { return this._ReportDataPage; } set { this._ReportDataPage = value; } }

        /// <summary>
        /// grf报表模板,
        /// 一般只包块的相对路径，完整路径在GridReport.ReportGrfUrl中
        /// </summary>
        public override string ReportGrf { get { return this._ReportGrf; } set { this._ReportGrf = value; } }

        /// <summary>
        /// 是否压缩数据
        /// </summary>
        public override bool ToCompress { get { return this._ToCompress; } set { this._ToCompress = value; } }

        /// <summary>
        /// 公司ID
        /// </summary>
        public override string LoginCorpId { get { return this._LoginCorpId; } set { this._LoginCorpId = value; } }

        /// <summary>
        /// 报表名称
        /// </summary>
        public override string ReportName { get { return this._ReportName; } set { this._ReportName = value; } }

        /// <summary>
        /// 报表查询条件
        /// </summary>
        public override string Attribute { get { return this._Attribute; } set { this._Attribute = value; } }

        /// <summary>
        /// 自动调用的报表事件
        /// </summary>
        public override string SubReportEvent { get { return this._SubReportEvent; } set { this._SubReportEvent = value; } }

        // 打印机参数

        /// <summary>
        /// 设置打印设备上纸张的尺寸
        /// 打印机属性。纸张。 kind  , 172 新版发票纸, 256自定义纸张    
        /// </summary>
        public override string PaperSize { get { return this._PaperSize; } set { this._PaperSize = value; } }
        /// <summary>
        /// 指定 ReportMan 应使用的纸张名称。
        /// </summary>
        public override string PaperName { get { return this._PaperName; } set { this._PaperName = value; } }
        /// <summary>
        /// 标尺 
        /// </summary> 
        public override string PaperWidth { get { return this._PaperWidth; } set { this._PaperWidth = value; } }
        /// <summary>
        /// 标尺
        /// </summary>
        public override string PaperLength { get { return this._PaperLength; } set { this._PaperLength = value; } }
        /// <summary>
        /// 打印机属性, 纸张方向， 1.Portrait 纵向， 2. Landscape 横向
        /// </summary>
        public override string PaperOrientation { get { return this._PaperOrientation; } set { this._PaperOrientation = value; } }
        /// <summary>
        /// 打印机支持的双面打印，,1.Simplex 单面打印, 2.Horizontal 横向双面打印, 3.Vertical 纵向双面打印
        /// </summary>
        public override string PrintDuplex { get { return this._PrintDuplex; } set { this._PrintDuplex = value; } }
        /// <summary>
        /// 打印机属性, 纸张左边距
        /// </summary>
        public override string LeftMargin { get { return this._LeftMargin; } set { this._LeftMargin = value; } }
        /// <summary>
        /// 打印机属性, 纸张右边距
        /// </summary>
        public override string RightMargin { get { return this._RightMargin; } set { this._RightMargin = value; } }
        /// <summary>
        /// 打印机属性, 纸张上边距
        /// </summary>
        public override string TopMargin { get { return this._TopMargin; } set { this._TopMargin = value; } }
        /// <summary>
        /// 打印机属性, 纸张底边距
        /// </summary>
        public override string BottomMargin { get { return this._BottomMargin; } set { this._BottomMargin = value; } }
        #endregion

        //自定义属性需要的字段 

        private string _ReportViewPage = "";
        /// <summary>
        /// This field and those below back the overridden properties. Each starts empty or false,
        /// and only those the constructor assigns get values. Attribute must be set by a caller
        /// before GetReportData runs, because GetReportData reads it.
        /// </summary>
        private string _ReportDataPage = "";
        private string _ReportGrf = "";
        /// <summary>
        /// Given to ReportData.GenNodeXmlData as its last argument. It stays false unless a caller
        /// changes it.
        /// </summary>
        private bool _ToCompress = false;
        private string _LoginCorpId = "";
        private string _ReportName = "";
        /// <summary>
        /// This is the condition XML that GetReportData parses. PrintScript and PrintReport also
        /// URL-encode it into the data URL.
        /// </summary>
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

		/// <summary>
		/// Assigns the bare names first, then appends the view page to ReportViewUrl and rebuilds
		/// ReportGrf as ReportGrfUrl plus Zzsw.grf. ReportGrf is a full path once construction
		/// ends. ReportDataPage stays a bare name until PrintScript or PrintReport expands it.
		/// </summary>
		public zzsw_1000()
		{
            // 默认公司ID
            this.LoginCorpId = this.DefaultLoginCorpId;
            //查看报表页面
            this.ReportViewPage = "ReportViewCommon.aspx";
            //报表模板名称
            this.ReportGrf = "Zzsw.grf";
            //报表数据页面名称
            this.ReportDataPage = "ReportDataCommon.aspx";

            //查看报表页面路径
            this.ReportViewUrl += this.ReportViewPage;
            //报表模板路径
            this.ReportGrf = this.ReportGrfUrl + this.ReportGrf;
           
            //是否压缩数据，默认不压缩数据
            this.ToCompress = false;

            #region  默认打印机参数
            //默认打印机参数
            PaperSize = "256";
            // PaperSize 256 selects custom paper, so the 29.7 length and 21 width apply. The order
            // of these assignments has no effect. Every value is a string because PrintScript
            // inserts the text into its script.
            PaperName = "自定义纸张";
            PaperLength = "29.7";
            PaperWidth = "21";
            // 1 is portrait, and all four margins are 2.5.
            PaperOrientation = "1";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "2.5";
            BottomMargin = "2.5";
            #endregion
        }

        #region 报表输出逻辑 --------------------------

        /// <summary>
        /// 输出报表数据页面地址到DataPage的Html中, 
        /// 输入报表视图页面使用
        /// 调用例子：
        ///      PrintScript(ReportDataPage);
        /// 输出HTML例子：
        /// <script language=\"javascript\">
        /// CreatePrintViewer(\"\", 0, 0, 793, 590,\"\");
        /// var ReportGrf = \"http://localhost:7779/Report/Grf/Performance/PerformanceCalcList.grf\";
        /// var ReportDataPage = \"http://localhost:7779/Report/Aspx/Common/ReportData.aspx?ReportName=PerformanceCalcList&Attribute=\";
        /// CreateReport(\"Report\");
        /// Report.LoadFromURL(ReportGrf);
        /// Report.LoadDataFromURL(ReportDataPage);
        /// Report.DesignPaperSize = 172;
        /// Report.DesignPaperName = \"新版发票纸\";
        /// Report.DesignPaperWidth = 24.1;
        /// Report.DesignPaperLength = 14;
        /// Report.DesignPaperOrientation = 1;
        /// var IFReport= Report.MyInterface;
        /// ReportViewer.Report = IFReport;
        /// ReportViewer.Stop();
        /// ReportViewer.Start();
        /// </script>   
        /// </summary>
        /// <param name="DataPage">ASPX页面对象</param>
        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            // Expands ReportDataPage the same way PrintReport does, with URL-encoded ReportName
            // and Attribute. PrintScript and PrintReport each rewrite ReportDataPage from its
            // current value, so the expansion accumulates if both run on the same instance.
            this.ReportDataPage = ReportDataUrl + this.ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            StringBuilder sb = new StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            // The script calls CreatePrintViewer and CreateReport and uses Report and
            // ReportViewer, so the page receiving it must define them.
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");

            // Emits the full template path built in the constructor.
            sb.Append("var ReportGrf = \"" + this.ReportGrf + "\";\r\n");
            // The data URL written to the script comes from the Data member's string form, escaped
            // for a JavaScript string. The ReportDataPage value built above is not what this line
            // emits.
            sb.Append("var ReportDataPage = \"" + System.Web.HttpUtility.JavaScriptStringEncode(this.Data.ToString()) + "\";\r\n"); 

            // The template is loaded before the data, and the paper settings follow both loads.
            sb.Append("CreateReport(\"Report\");\r\n");
            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            
            // Numeric settings are inserted bare, so each must be a valid number literal. An empty
            // value leaves nothing after the equals sign.
            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            // PaperName is placed between quotes without encoding.
            sb.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            sb.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            sb.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            sb.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            sb.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            sb.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            sb.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            sb.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");

            // The report's MyInterface is attached to the viewer, which is then stopped and
            // started in that order.
            sb.Append("var IFReport= Report.MyInterface;\r\n");
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            sb.Append("ReportViewer.Stop();\r\n"); 
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");

            // The script is written to the response at the moment of the call.
            DataPage.Response.Write(sb.ToString()); 
        }


        /// <summary>
        /// 根据报表名称和查询条件输出批量打印的页面, 
        /// 批量打印使用
        /// 调用例子：
        ///      PrintReport(ReportDataPage);
        /// 输出HTML例子：
        /// <script language="javascript" >window.open('http://localhost:7779/Report/Aspx/Common/ReportData.aspx?ReportName=XxxList&Attribute=');</script>";
        /// </summary>
        /// <param name="DataPage">ASPX页面对象</param>
        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // Builds ReportDataUrl plus the page name plus ?ReportName=...&Attribute=... with both
            // values URL-encoded, and stores it back into ReportDataPage. If PrintScript already
            // ran on this instance, this starts from its expanded value.
            this.ReportDataPage = this.ReportDataUrl + this.ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(this.ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(this.Attribute);

            //批量打印
            string ReportScript = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(this.ReportDataPage) + "');</script>";

            // The URL is JavaScript-string encoded inside window.open('...'). The type and key
            // pair (this type, PrintGridReport) means a repeat registration is ignored and the
            // script appears once, at the end of the form.
            DataPage.ClientScript.RegisterStartupScript(GetType(), "PrintGridReport", ReportScript);

        }

		#endregion
		
		#region 获取报表数据，生成XML数据 --------------------------

		/// <summary>
		/// 根据报表名称和查询条件获取数据,供报表数据页面调用,生成XML数据
		/// </summary>
		/// <param name="DataPage">引用ASPX页面对象</param>
		/// <returns>返回报表可识别的 XML 数据字符串</returns>
		public override string GetReportData(System.Web.UI.Page DataPage)
		{
			#region 根据查询条件获取报表数据

            // Parses the Attribute property, not a session value, and uses only the first row.
            // That row must give IID, UserFilesPrintNum and CorpName.
            DataTable dtAttribute = this.XmlToDatatTable(this.Attribute);
            DataRow dr = dtAttribute.Rows[0];

            // The business rule object is built on the connection string in
            // Session["LoginSQLConnStr"], which must be present.
            BusinessRule.TWBusinRule rule = new BusinessRule.TWBusinRule(DataPage.Session["LoginSQLConnStr"].ToString());
            // Passes the IID, the procedure name Proc_Personnel_Report and the print number
            // left-padded with zeros to three characters; for example, "7" → "007" and "12" →
            // "012". A number of four or more characters passes through unchanged.
            DataTable MainTable = rule.Personnel_UserFilesReport(dr["IID"].ToString(), "Proc_Personnel_Report", dr["UserFilesPrintNum"].ToString().PadLeft(3,'0'));

            // CorpName is not part of the query result, so it is added as a string column before
            // any row is written.
            MainTable.Columns.Add(new DataColumn("CorpName", typeof(string)));
            // Every returned row gets the same CorpName from the condition. An empty result leaves
            // the loop with nothing to do.
            for (int i = 0; i < MainTable.Rows.Count; i++)
            {
                MainTable.Rows[i]["CorpName"] = dr["CorpName"].ToString();
            }

            // The personnel rows travel in their own DataSet.
            DataSet ds = new DataSet();
            // This set is passed to GenNodeXmlData as the second argument, after an empty DataSet.
            // That is the opposite of the receipt reports, where the detail rows come first and
            // the master set second.
            ds.Tables.Add(MainTable);

            //字段合计的DS
            DataSet dsSum = new DataSet();

			#endregion



            //根据报表数据生成XML数据
            return ReportData.GenNodeXmlData(DataPage, dsSum, ds, this.ToCompress); 
		}
		

		#endregion
	}
}
