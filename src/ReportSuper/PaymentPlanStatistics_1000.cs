/*
 * Builds the data for a payment-plan contract report: detail rows from
 * View_Tb_CM_PlanCharge_Statistics_Filter, a subtotal row after each CommId group, and a closing
 * total row. GetReportData reads its parameters from the session entry
 * PaymentPlanStatistics_Attribute rather than from Attribute and turns each filled parameter into
 * a WHERE condition. It orders the rows by CommId and SortDepCode, then walks them once, adding
 * six money columns into group and overall sums and marking whether each row has a contract
 * number. ToSqlInList turns the comma-separated CommId and DepCode values into quoted SQL list
 * items.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI;
using BusinessRule;
using Libraries;
using System.Xml.Schema;
using System.Linq;
using DBUtility;

namespace ReportSuper
{
    /// <summary>
    /// 付款计划合同统计
    /// </summary>
    public class PaymentPlanStatistics_1000 : GridReport
    {
        #region 私有字段
        private string _ReportViewPage = "";//报表查看WEB页
        private string _ReportDataPage = "";//报表数据WEB页
        private string _ReportGrf = "";//报表模板
        private bool _ToCompress = false;//数据是否压缩
        private string _LoginCorpId = "";//用户企业ID
        private string _ReportName = "";//报表名称
        /// <summary>
        /// PrintReport uses this value in the data-page query string, but GetReportData here reads
        /// the session entry instead.
        /// </summary>
        private string _Attribute = "";//报表参数
        private string _SubReportEvent = "";//子报表参数
        private string _PaperSize = "";//纸张种类
        private string _PaperName = "";//纸张名称
        private string _PaperWidth = "";//纸张宽度
        private string _PaperLength = "";//纸张长度
        private string _PaperOrientation = "";//打印方向
        private string _PrintDuplex = "";//是否双面打印
        private string _LeftMargin = "";//左边距
        private string _RightMargin = "";//右边距
        private string _TopMargin = "";//上边距
        private string _BottomMargin = "";//下边距
        #endregion

        #region 增加属性

        /// <summary>
        /// 报表查看WEB页
        /// </summary>
        public override string ReportViewPage
        {
            get { return _ReportViewPage; }
            set { _ReportViewPage = value; }
        }

        /// <summary>
        /// 报表数据WEB页
        /// </summary>
        public override string ReportDataPage
        {
            // Holds the bare page name until PrintReport replaces it with the full URL.
            get { return _ReportDataPage; }
            set { _ReportDataPage = value; }
        }

        /// <summary>
        /// 报表模板
        /// </summary>
        public override string ReportGrf
        {
            get { return _ReportGrf; }
            set { _ReportGrf = value; }
        }


        /// <summary>
        /// 数据是否压缩
        /// </summary>
        public override bool ToCompress
        {
            get { return _ToCompress; }
            set { _ToCompress = value; }
        }

        /// <summary>
        /// 用户企业ID
        /// </summary>
        public override string LoginCorpId
        {
            get { return _LoginCorpId; }
            set { _LoginCorpId = value; }
        }

        /// <summary>
        /// 报表名称
        /// </summary>
        public override string ReportName
        {
            get { return _ReportName; }
            set { _ReportName = value; }
        }


        /// <summary>
        /// 报表参数
        /// </summary>
        public override string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        /// <summary>
        /// 子报表参数
        /// </summary>
        public override string SubReportEvent
        {
            get { return _SubReportEvent; }
            set { _SubReportEvent = value; }
        }

        /// <summary>
        /// 纸张种类
        /// </summary>
        public override string PaperSize
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        /// <summary>
        /// 纸张名称
        /// </summary>
        public override string PaperName
        {
            get { return _PaperName; }
            set { _PaperName = value; }
        }

        /// <summary>
        /// 纸张宽度
        /// </summary>
        public override string PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value; }
        }


        /// <summary>
        /// 纸张长度
        /// </summary>
        public override string PaperLength
        {
            get { return _PaperLength; }
            set { _PaperLength = value; }
        }

        /// <summary>
        /// 打印方向
        /// </summary>
        public override string PaperOrientation
        {
            get { return _PaperOrientation; }
            set { _PaperOrientation = value; }
        }

        /// <summary>
        /// 是否双面打印
        /// </summary>
        public override string PrintDuplex
        {
            get { return _PrintDuplex; }
            set { _PrintDuplex = value; }
        }

        /// <summary>
        /// 左边距
        /// </summary>
        public override string LeftMargin
        {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }

        /// <summary>
        /// 右边距
        /// </summary>
        public override string RightMargin
        {
            get { return _RightMargin; }
            set { _RightMargin = value; }
        }

        /// <summary>
        /// 上边距
        /// </summary>
        public override string TopMargin
        {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }

        /// <summary>
        /// 下边距
        /// </summary>
        public override string BottomMargin
        {
            get { return _BottomMargin; }
            set { _BottomMargin = value; }
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public PaymentPlanStatistics_1000()
        {
            LoginCorpId = DefaultLoginCorpId;
            ReportViewPage = "ReportViewCommon.aspx";
            ReportGrf = "Cm_PaymentPlanStatistics.grf";
            ReportDataPage = "ReportDataCommon.aspx";
            ReportViewUrl += ReportViewPage;
            // Must follow the assignment of the bare file name, because this adds the ReportGrfUrl
            // prefix.
            ReportGrf = ReportGrfUrl + ReportGrf;

            ToCompress = false;
            PaperSize = "256";
            PaperName = "自定义纸张";
            // PrintScript emits every layout value unquoted, so each must stay valid numeric text.
            PaperLength = "42";
            PaperWidth = "29.7";
            PaperOrientation = "2";
            LeftMargin = "2.5";
            RightMargin = "2.5";
            TopMargin = "1";
            BottomMargin = "1";
        }

        /// <summary>
        /// 输出预览报表的脚本
        /// </summary>
        public override void PrintScript(Page DataPage)
        {
            StringBuilder strScript = new StringBuilder();
            strScript.Append("<script language=\"javascript\">\r\n");
            strScript.Append("CreatePrintViewer(\"\", \"\");\r\n");
            strScript.Append("var ReportGrf = \"" + ReportGrf + "\";\r\n");
            // The preview's data URL comes from Data_1.ToString(), not from ReportDataPage.
            strScript.Append("var ReportDataPage = \"" + Data_1.ToString() + "\";\r\n");
            strScript.Append("CreateReport(\"Report\");\r\n");
            strScript.Append("Report.LoadFromURL(ReportGrf);\r\n");
            strScript.Append("Report.LoadDataFromURL(ReportDataPage);\r\n");
            strScript.Append("Report.DesignPaperSize = " + PaperSize + ";\r\n");
            strScript.Append("Report.DesignPaperName = \"" + PaperName + "\";\r\n");
            strScript.Append("Report.DesignPaperWidth = " + PaperWidth + ";\r\n");
            strScript.Append("Report.DesignPaperLength = " + PaperLength + ";\r\n");
            strScript.Append("Report.DesignPaperOrientation = " + PaperOrientation + ";\r\n");
            strScript.Append("Report.DesignLeftMargin = " + LeftMargin + ";\r\n");
            strScript.Append("Report.DesignRightMargin = " + RightMargin + ";\r\n");
            strScript.Append("Report.DesignTopMargin = " + TopMargin + ";\r\n");
            strScript.Append("Report.DesignBottomMargin = " + BottomMargin + ";\r\n");
            strScript.Append("var IFReport= Report.MyInterface;\r\n");
            strScript.Append("ReportViewer.Report = IFReport;\r\n");
            strScript.Append("ReportViewer.Stop();\r\n");
            strScript.Append("ReportViewer.Start();\r\n");
            strScript.Append("</script>");
            DataPage.Response.Write(strScript.ToString());
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        public override void PrintReport(Page DataPage)
        {
            // Encoding both values lets names and XML with special characters pass safely through
            // the query string.
            ReportDataPage = ReportDataUrl + ReportDataPage + "?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute);
            string strpackageScript = "<script language=\"javascript\" >window.open('" + HttpUtility.JavaScriptStringEncode(ReportDataPage) + "');</script>";
            DataPage.ClientScript.RegisterStartupScript(this.GetType(), "PrintGridReport", strpackageScript);
        }

        /// <summary>
        /// 得到报表数据
        /// </summary>
        /// <param name="DataPage"></param>
        /// <returns></returns>
        public override string GetReportData(Page DataPage)
        {
            // The session entry must exist, because calling ToString on a missing (null) entry
            // throws NullReferenceException. Only the first row of the parsed table is used.
            DataTable dtPara = XmlToDatatTable(DataPage.Session["PaymentPlanStatistics_Attribute"].ToString());
            DataRow drPara = dtPara.Rows[0];

            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            // The base filter drops rows with a non-zero IsDelete or PlanIs. Each block below adds
            // its condition only when that parameter column exists and is non-empty.
            strSql.Append(" SELECT * FROM View_Tb_CM_PlanCharge_Statistics_Filter WHERE ISNULL(IsDelete,0)=0 and ISNULL(PlanIs,0)=0");
            if (drPara.Table.Columns.Contains("CommId") && drPara["CommId"].ToString() != "")
            {
                // ToSqlInList wraps each comma-separated value in single quotes and doubles any
                // inner quotes.
                strSql.Append(" AND  CommId IN (" + ToSqlInList(drPara["CommId"].ToString()) + ") ");
            }
            if (drPara.Table.Columns.Contains("DepCode") && drPara["DepCode"].ToString() != "")
            {
                strSql.Append(" AND  SortDepCode IN (" + ToSqlInList(drPara["DepCode"].ToString()) + ") ");
            }
            if (drPara.Table.Columns.Contains("ContractNo1") && drPara["ContractNo1"].ToString() != "")
            {
                // A value of "1" keeps rows with a non-empty ContractNo, and SQL's != also
                // excludes NULL. Any other non-empty value keeps the rows whose ContractNo is NULL
                // or empty.
                if (drPara["ContractNo1"].ToString().Trim() == "1")
                {
                    strSql.Append(" AND  ContractNo !=''");
                }
                else
                {
                    strSql.Append(" AND ISNULL(ContractNo,'')='' ");
                }
            }
            if (drPara.Table.Columns.Contains("DateStart") && drPara["DateStart"].ToString() != "")
            {
                // The value is embedded as a quoted literal with each single quote doubled, so a
                // quote in the input cannot end the literal. The same applies to the three date
                // bounds below.
                strSql.Append(" AND  PlanMonth >='" + drPara["DateStart"].ToString().Replace("'", "''") + "' ");
            }
            if (drPara.Table.Columns.Contains("DateEnd") && drPara["DateEnd"].ToString() != "")
            {
                strSql.Append(" AND  PlanMonth <='" + drPara["DateEnd"].ToString().Replace("'", "''") + "' ");
            }
            if (drPara.Table.Columns.Contains("PayMonthDateStart") && drPara["PayMonthDateStart"].ToString() != "")
            {
                strSql.Append(" AND  PayMonth >='" + drPara["PayMonthDateStart"].ToString().Replace("'", "''") + "' ");
            }
            if (drPara.Table.Columns.Contains("PayMonthDateEnd") && drPara["PayMonthDateEnd"].ToString() != "")
            {
                strSql.Append(" AND  PayMonth <='" + drPara["PayMonthDateEnd"].ToString().Replace("'", "''") + "' ");
            }

            string[,] DataColumns = new string[,] { 
                { "ContractNo", "string" }, 
                { "ContractName", "string" }, 
            };
            // BaseFun.ConvertSearchSql receives the parameter row and the ContractNo/ContractName
            // column list, and the SQL text it returns is appended before the ORDER BY.
            strSql.Append(Libraries.BaseFun.ConvertSearchSql(drPara, DataColumns));

            // Ordering by CommId first makes each CommId's rows contiguous, which the single-pass
            // subtotal loop below depends on.
            strSql.Append(" order by  CommId ,SortDepCode ");

            DataTable dtSource = BusinessRule.DbHelperSQL.Query(strSql.ToString()).Tables[0];
            // Clone copies the view's schema but no rows, so dtReport starts with the same columns
            // as dtSource.
            DataTable dtReport = dtSource.Clone();
            dtReport.Clear();

            //加一列增加一个判断"有"或"无"的合同编号列
            DataColumn dc = new DataColumn();
            dc.ColumnName = "ContractNoOrYes";
            dc.DataType = System.Type.GetType("System.String");
            // The new column is added to both tables, in each case as the last column, so column
            // positions match and the ItemArray copy in the loop lines up value for value.
            dtReport.Columns.Add(dc);

            dc = new DataColumn();
            dc.ColumnName = "ContractNoOrYes";
            dc.DataType = System.Type.GetType("System.String");
            dtSource.Columns.Add(dc);

            // OldId and OldName track the CommId group being summed. The Comm-prefixed sums hold
            // that group's totals, and the unprefixed sums hold the grand total.
            string OldId = "";
            string OldName = "";
            int Count = dtSource.Rows.Count;
            DataRow d_new = dtReport.NewRow();

            decimal CommAllContractMoney = 0;
            decimal CommALLContractPayedMoney = 0;
            decimal CommAllPayMoney = 0;
            decimal CommALLPayedMoney = 0;
            decimal CommALLDeclareMoney = 0;
            decimal CommALLAgreeMoney = 0;

            decimal ContractMoney = 0;
            decimal ContractPayedMoney = 0;
            decimal PayMoney = 0;
            decimal PayedMoney = 0;
            decimal DeclareMoney = 0;
            decimal AgreeMoney = 0;

            for (int i = 0; i < Count; i++)
            {
                if (i == 0)
                {
                    OldId = dtSource.Rows[i]["CommId"].ToString();
                    OldName = dtSource.Rows[i]["CommName"].ToString();
                }

                // A change of CommId closes the previous group: its subtotal row is added before
                // the current row is copied, then tracking and the group sums restart from this
                // row.
                if (OldId != dtSource.Rows[i]["CommId"].ToString())
                {
                    d_new = dtReport.NewRow();
                    // Subtotal rows fill only CommName and the six money columns; all other
                    // columns stay DBNull.
                    d_new["CommName"] = OldName + "_小计";
                    d_new["ContractMoney"] = CommAllContractMoney;
                    d_new["ContractPayedMoney"] = CommALLContractPayedMoney;
                    d_new["PayMoney"] = CommAllPayMoney;
                    d_new["PayedMoney"] = CommALLPayedMoney;
                    d_new["DeclareMoney"] = CommALLDeclareMoney;
                    d_new["AgreeMoney"] = CommALLAgreeMoney;
                    dtReport.Rows.Add(d_new);

                    OldId = dtSource.Rows[i]["CommId"].ToString();
                    OldName = dtSource.Rows[i]["CommName"].ToString();

                    CommAllContractMoney = 0;
                    CommALLContractPayedMoney = 0;
                    CommAllPayMoney = 0;
                    CommALLPayedMoney = 0;
                    CommALLDeclareMoney = 0;
                    CommALLAgreeMoney = 0;
                }

                //分类小计
                CommAllContractMoney = CommAllContractMoney + Convert.ToDecimal(dtSource.Rows[i]["ContractMoney"].ToString());
                // Each money value passes through ToString before Convert.ToDecimal, so a DBNull
                // becomes "" and throws FormatException. All six columns must therefore hold
                // numbers in every row.
                CommALLContractPayedMoney = CommALLContractPayedMoney + Convert.ToDecimal(dtSource.Rows[i]["ContractPayedMoney"].ToString());
                CommAllPayMoney = CommAllPayMoney + Convert.ToDecimal(dtSource.Rows[i]["PayMoney"].ToString());
                CommALLPayedMoney = CommALLPayedMoney + Convert.ToDecimal(dtSource.Rows[i]["PayedMoney"].ToString());
                CommALLDeclareMoney = CommALLDeclareMoney + Convert.ToDecimal(dtSource.Rows[i]["DeclareMoney"].ToString());
                CommALLAgreeMoney = CommALLAgreeMoney + Convert.ToDecimal(dtSource.Rows[i]["AgreeMoney"].ToString());

                //最终总计
                ContractMoney = ContractMoney + Convert.ToDecimal(dtSource.Rows[i]["ContractMoney"].ToString());
                ContractPayedMoney = ContractPayedMoney + Convert.ToDecimal(dtSource.Rows[i]["ContractPayedMoney"].ToString());
                PayMoney = PayMoney + Convert.ToDecimal(dtSource.Rows[i]["PayMoney"].ToString());
                PayedMoney = PayedMoney + Convert.ToDecimal(dtSource.Rows[i]["PayedMoney"].ToString());
                DeclareMoney = DeclareMoney + Convert.ToDecimal(dtSource.Rows[i]["DeclareMoney"].ToString());
                AgreeMoney = AgreeMoney + Convert.ToDecimal(dtSource.Rows[i]["AgreeMoney"].ToString());

                // A row is marked 有 when ContractNo has any text and 无 when it is empty or DBNull,
                // because DBNull's ToString is empty.
                if (dtSource.Rows[i]["ContractNo"].ToString() != "")
                {
                    dtSource.Rows[i]["ContractNoOrYes"] = "有";
                }
                else
                {
                    dtSource.Rows[i]["ContractNoOrYes"] = "无";
                }

                // ItemArray copies the values by position, including the ContractNoOrYes value set
                // just above.
                dtReport.Rows.Add(dtSource.Rows[i].ItemArray);

                // The last row has no following change of CommId to trigger its subtotal, so the
                // final group's subtotal is added here. Example: ContractMoney rows A 100, A 50, B
                // 30 produce A, A, A_小计 150, B, B_小计 30, and then 总计 180.
                if (i == Count - 1)
                {
                    d_new = dtReport.NewRow();
                    d_new["CommName"] = OldName + "_小计";
                    d_new["ContractMoney"] = CommAllContractMoney;
                    d_new["ContractPayedMoney"] = CommALLContractPayedMoney;
                    d_new["PayMoney"] = CommAllPayMoney;
                    d_new["PayedMoney"] = CommALLPayedMoney;
                    d_new["DeclareMoney"] = CommALLDeclareMoney;
                    d_new["AgreeMoney"] = CommALLAgreeMoney;
                    dtReport.Rows.Add(d_new);
                }
            }

            // Added even when the query returns no rows. In that case the loop adds nothing and
            // the table holds only this row, with all sums at 0.
            d_new = dtReport.NewRow();
            d_new["CommName"] = "总计";
            d_new["ContractMoney"] = ContractMoney;
            d_new["ContractPayedMoney"] = ContractPayedMoney;
            d_new["PayMoney"] = PayMoney;
            d_new["PayedMoney"] = PayedMoney;
            d_new["DeclareMoney"] = DeclareMoney;
            d_new["AgreeMoney"] = AgreeMoney;
            dtReport.Rows.Add(d_new);

            DataSet dsReport = new DataSet();
            // Copy is needed because a DataTable can belong to only one DataSet. dsParam also
            // receives a copy of the report table.
            dsReport.Tables.Add(dtReport.Copy());

            DataSet dsParam = new DataSet();
            dsParam.Tables.Add(dtReport.Copy());

            return ReportData.GenNodeXmlData(DataPage, dsReport, dsParam, this.ToCompress);
        }

        /// <summary>
        /// 将逗号分隔的值转换为SQL IN列表
        /// </summary>
        private static string ToSqlInList(string value)
        {
            // Each item is trimmed, one pair of enclosing single quotes is removed if present,
            // inner quotes are doubled, and the result is wrapped in quotes. For example, "'A',
            // B,C'D" becomes 'A','B','C''D', and an empty item, as in "a,,b", becomes ''.
            StringBuilder list = new StringBuilder();
            foreach (string item in value.Split(','))
            {
                string v = item.Trim();
                if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'"))
                {
                    v = v.Substring(1, v.Length - 2);
                }
                // A comma goes before every item except the first.
                if (list.Length > 0)
                {
                    list.Append(",");
                }
                list.Append("'").Append(v.Replace("'", "''")).Append("'");
            }
            return list.ToString();
        }

    }
}
