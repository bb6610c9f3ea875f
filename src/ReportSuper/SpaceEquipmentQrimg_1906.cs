/*
 * Builds the space QR label print job. It has the same template, paper and client-script setup as
 * the equipment labels, but its data is keyed by space ids. GetReportData reads a comma-separated
 * IdList from the first row of the Attribute XML and writes each non-empty id as a quoted SQL
 * string literal. It queries VIEW_Tb_EQ_Space_Filter by SpaceId in two batches and merges the
 * results. It then shortens SpaceAddress so it fits the small label before serializing the rows
 * through ReportData.GenNodeXmlData. PrintReport opens the data page directly with the report name
 * and attribute XML in its query string.
 */
namespace ReportSuper
{
    /// <summary>
    /// 设备二维码打印
    /// </summary>
    public class SpaceEquipmentQrimg_1906 : GridReport
    {
        private string _ReportViewPage = "";
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        /// <summary>
        /// This holds a page name until PrintReport replaces it with the full data URL; repeated
        /// PrintReport calls on one instance would extend the expanded value again.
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
        /// This is the XML that GetReportData parses for IdList, and that PrintReport URL-encodes
        /// into the data URL.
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

        public SpaceEquipmentQrimg_1906()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "SpaceEquipmentQrimg_1906.grf";
            ReportDataPage = "ReportDataCommon.aspx";

            // ReportViewUrl already holds an inherited base address, and the page name is appended
            // to it.
            ReportViewUrl = ReportViewUrl + ReportViewPage;
            // The file name must be assigned before this prefixing; reversing the order would
            // leave ReportGrf as the bare file name.
            ReportGrf = ReportGrfUrl + ReportGrf;
            ToCompress = false;

            PaperSize = "256";//自定义纸张
            PaperName = "自定义纸张";

            // The label dimensions and zero margins below are emitted unquoted into the script, so
            // they must stay valid numeric literals.
            PaperWidth = "7.5";
            PaperLength = "5.2";

            PaperOrientation = "1";

            LeftMargin = "0";
            RightMargin = "0";
            TopMargin = "0";
            BottomMargin = "0";
        }

        public override void PrintScript(System.Web.UI.Page DataPage)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<script language=\"javascript\">\r\n");
            sb.Append("CreatePrintViewer(\"\", \"\");\r\n");
            sb.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The JavaScript ReportDataPage variable takes the inherited Data value rather than
            // this class's ReportDataPage property.
            sb.Append("var ReportDataPage = \"" + Data + "\";\r\n");
            sb.Append("CreateReport(\"Report\");\r\n");

            sb.Append("Report.LoadFromURL(ReportGrf);\r\n");
            sb.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");

            sb.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            // PaperName is quoted as a JavaScript string; all other settings are inserted raw.
            sb.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            sb.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            sb.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            sb.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");

            sb.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            sb.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            sb.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            sb.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");

            sb.Append("var IFReport= Report.MyInterface;\r\n");

            // The viewer is bound to the report interface only after the template, data and paper
            // settings have been applied, and is then restarted.
            sb.Append("ReportViewer.Report = IFReport;\r\n");
            sb.Append("ReportViewer.Stop();\r\n");
            sb.Append("ReportViewer.Start();\r\n");
            sb.Append("</script>");
            DataPage.Response.Write(sb.ToString());
        }

        public override void PrintReport(System.Web.UI.Page DataPage)
        {
            // The URL-encoding turns spaces into plus signs and escapes the angle brackets and
            // quotes of the attribute XML so it fits in the query string.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + System.Web.HttpUtility.UrlEncode(ReportName) + "&Attribute=" + System.Web.HttpUtility.UrlEncode(Attribute);
            // JavaScript-string encoding escapes quotes and backslashes so the URL stays inside
            // the single-quoted window.open argument.
            string scriptStr = "<script language=\"javascript\" >window.open('" + System.Web.HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", scriptStr);
        }

        /// <summary>
        /// 设备二维码打印
        /// </summary>
        /// <param name="DataPage"></param>
        /// <returns></returns>
        public override string GetReportData(System.Web.UI.Page DataPage)
        {

            ELBELIA.BLL.Eq.Bll_Tb_Eq_Equipment Bll_Eq_Equipment = new ELBELIA.BLL.Eq.Bll_Tb_Eq_Equipment();

            System.Data.DataTable AttributeDt = XmlToDatatTable(Attribute);
            // Rows[0] throws when the Attribute XML yields no rows, so at least one row with an
            // IdList column is required.
            System.Data.DataRow pAttrDr = AttributeDt.Rows[0];

            System.Data.DataTable dtEquipmentList = new System.Data.DataTable();
            System.Data.DataTable dtVEQEquipmentList = new System.Data.DataTable();

            if (pAttrDr["IdList"] != null)
            {
                int recordCount;
                int startIndex = 1;
                int endIndex = 65535;
                // The ids are split on commas, and ids at indices 0 through 150 fill the first
                // list while later ones fill the second.
                string[] ids = pAttrDr["IdList"].ToString().Split(',');
                string pWhere = "AND ISNULL(ISDELETE,0)=0 ";
                string pWhere1 = "AND ISNULL(ISDELETE,0)=0 ";

                if (ids != null)
                {
                    string strIdList = "";
                    string strIdList1 = "";

                    for (int i = 0; i < ids.Length; i++)
                    {
                        if (i > 150)
                        {
                            // Ids are not parsed as numbers here. Each non-empty entry is quoted
                            // with embedded single quotes doubled, so "12,a'b,,30" yields the
                            // first list '12','a''b','30'.
                            if (!string.IsNullOrEmpty(ids[i]))
                                strIdList1 = strIdList1 + ",'" + ids[i].Replace("'", "''") + "'";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ids[i]))
                                strIdList = strIdList + ",'" + ids[i].Replace("'", "''") + "'";
                        }
                    }

                    // An empty first list adds 1 = 0, so the first query returns nothing instead
                    // of every non-deleted space.
                    if (strIdList.Length > 0)
                    {
                        // This removes the leading comma the loop leaves in front of the first
                        // quoted id.
                        strIdList = strIdList.Substring(1, strIdList.Length - 1);
                        pWhere = pWhere + " AND SpaceId IN (" + strIdList + ")";
                    }
                    else pWhere = pWhere + " AND 1 = 0";

                    // With no second-batch ids, pWhere1 keeps only the deletion filter; its query
                    // still runs but its rows are not merged.
                    if (strIdList1.Length > 0)
                    {
                        strIdList1 = strIdList1.Substring(1, strIdList1.Length - 1);
                        pWhere1 = pWhere1 + " AND SpaceId IN (" + strIdList1 + ")";
                    }

                    // Both calls read rows 1 through 65535 of VIEW_Tb_EQ_Space_Filter, ordered and
                    // keyed by the same column names; recordCount is overwritten and never read.
                    dtEquipmentList = GetList(out recordCount, out recordCount, DataPage.Session["LoginSQLConnStr"].ToString(), pWhere, startIndex, endIndex,
                       "VIEW_Tb_EQ_Space_Filter", "Sort", "SpaceId", 1).Tables[0];

                    dtVEQEquipmentList = GetList(out recordCount, out recordCount, DataPage.Session["LoginSQLConnStr"].ToString(), pWhere1, startIndex, endIndex,
                       "VIEW_Tb_EQ_Space_Filter", "Sort", "SpaceId", 1).Tables[0];
                    // Merge adds the second batch into the first table before trimming, so the
                    // address shortening below covers rows from both batches.
                    if (strIdList1.Length > 0) dtEquipmentList.Merge(dtVEQEquipmentList);

                    // Each SpaceAddress is trimmed, and any value longer than 18 characters keeps
                    // its first 18 plus "...". For example, a 25-character address becomes 21
                    // characters, while shorter ones are only trimmed. The column must exist in
                    // the view, or the indexer throws.
                    for (int i = 0; i < dtEquipmentList.Rows.Count; i++)
                    {
                        if (dtEquipmentList.Rows[i]["SpaceAddress"].ToString().Trim().Length > 18) dtEquipmentList.Rows[i]["SpaceAddress"] = dtEquipmentList.Rows[i]["SpaceAddress"].ToString().Trim().Substring(0, 18) + "...";
                        else dtEquipmentList.Rows[i]["SpaceAddress"] = dtEquipmentList.Rows[i]["SpaceAddress"].ToString().Trim();
                    }

                }
            }

            //生成报表数据集
            System.Data.DataSet dsPageDataLoad = new System.Data.DataSet();
            // The data set receives a copy of the merged, shortened table.
            dsPageDataLoad.Tables.Add(dtEquipmentList.Copy());

            //生成报表数据集
            System.Data.DataSet dsParam = new System.Data.DataSet();

            //定义数据表对象
            var dtableParam = new System.Data.DataTable();

            dsParam.Tables.Add(dtableParam);

            // The same data set fills both data-set arguments, with ToCompress passed through, and
            // the serialized text is returned.
            return ReportData.GenNodeXmlData(DataPage, dsPageDataLoad, dsPageDataLoad, ToCompress);
        }

    }
}
