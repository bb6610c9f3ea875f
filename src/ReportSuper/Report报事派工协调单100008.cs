/*
 * Prints one incident as a coordination form or a dispatch form through AppPrint, driven by the
 * session values that GetReportData pulls from the Attribute string. GetIncidentReport loads the
 * incident, uses DispType "2" plus the presence of coordination records to choose between the B
 * and A coordination templates, and uses the dispatch template otherwise. All cells are set on one
 * AppPrint instance before the single Print or PrintRow call whose output is returned.
 */
using System;
using BLL;
using Model;
using System.Data;
using BusinessRule;
using System.Web.Security;
using DBUtility;
using Common;
using DBComTables.Pub;
using DBComTables.HSPR;
namespace ReportSuper
{
    /// <summary>
    /// 功能描述：打印报事派工协调单(100008客服单)
    /// </summary>
    class Report报事派工协调单100008 : Report
    {
        public Report报事派工协调单100008()
        {
        }

        /// <summary>
        /// Returns the rendered form for the incident ID, or an empty string when no incident row
        /// comes back. Only the first row is used, and the community ID doubles as the coordination
        /// filter and the print argument.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID,
            string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath
            , string IncidentID, string LoginImgLogo1)
        {
            string result = "";
            TbHSPRIncidentAccept tb_model = new TbHSPRIncidentAccept();
            // The converted ID feeds both the accept filter and, through tb_model, the
            // coordination fragment below.
            tb_model.IncidentID = Common.AppGlobal.StrToLong(IncidentID);
            // Passed by ref, so the later read of tb_model.IncidentID uses the model as the filter
            // left it.
            DataTable dt = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref tb_model);

            // Print settings shared by all branches are set before any cell is filled: formatted
            // dates, user name and code, and a new ReportRnd value.
            AppPrint app = new AppPrint();
            app.ApplicationPath = ApplicationPath; // 当前控制器的；执行的磁盘路径
            app.IsFormatDate = true;
            app.UserName = LoginUserName;
            app.UserCode = LoginUserCode;
            app.Rnd = Common.AppGlobal.ReportRnd();
            // An empty result table skips every branch and the method returns "".
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                // Only the exact text "2" leads to the coordination forms. Other values, and a
                // DBNull that ToString turns into "", print the dispatch form.
                if (row["DispType"].ToString() == "2")
                {
                    // The coordination query is restricted to this community and incident with
                    // IsDelete = 0, sorted by CoordinateDate ascending. For example, community "3"
                    // and incident 15 give " and CommID = 3 and IncidentID = 15 and IsDelete = 0
                    // order by CoordinateDate asc ".
                    string sqlEx = " and CommID = " + Common.AppGlobal.StrToInt(LoginCommID)
                                    + " and IncidentID = " + tb_model.IncidentID
                                    + " and IsDelete = 0 "
                                    + " order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate tb_model1 = new TbHSPRIncidentCoordinate();
                    tb_model1.SQLEx = sqlEx;
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref tb_model1);
                    // The count alone decides between the templates. Coordination rows lead to B
                    // via PrintRow, none lead to A via Print, and both branches fill the same
                    // cells from the incident row.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        // Header cell (4,7) gets the converted date, while (6,9) and (11,10) get
                        // the raw IncidentDate text.
                        string incidentDate = Common.AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        app.SetCell(4, 2, Common.AppGlobal.GetCommName(Common.AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr));
                        app.SetCell(4, 7, incidentDate);
                        app.SetCell(4, 11, row["CoordinateNum"].ToString());
                        app.SetCell(6, 4, row["RoomSign"].ToString());
                        //客户名称
                        app.SetCell(6, 7, row["CustName"].ToString());
                        app.SetCell(6, 9, row["IncidentDate"].ToString());
                        app.SetCell(7, 4, row["ReserveDate"].ToString());
                        app.SetCell(7, 7, row["Phone"].ToString());
                        app.SetCell(8, 3, row["IncidentContent"].ToString());
                        app.SetCell(11, 9, row["AdmiMan"].ToString());
                        app.SetCell(11, 10, row["IncidentDate"].ToString());
                        // PrintRow receives the incident table dt, not the coordination rows.
                        result = app.PrintRow(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        string incidentDate = Common.AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        app.SetCell(4, 2, Common.AppGlobal.GetCommName(Common.AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr));
                        app.SetCell(4, 7, incidentDate);
                        app.SetCell(4, 11, row["CoordinateNum"].ToString());
                        app.SetCell(6, 4, row["RoomSign"].ToString());
                        //客户名称
                        app.SetCell(6, 7, row["CustName"].ToString());
                        app.SetCell(6, 9, row["IncidentDate"].ToString());
                        app.SetCell(7, 4, row["ReserveDate"].ToString());
                        app.SetCell(7, 7, row["Phone"].ToString());
                        app.SetCell(8, 3, row["IncidentContent"].ToString());
                        app.SetCell(11, 9, row["AdmiMan"].ToString());
                        app.SetCell(11, 10, row["IncidentDate"].ToString());
                        // Identical cells to the B branch; only the template name and the Print
                        // call differ.
                        result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    string incidentDate = Common.AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                    //协调编码
                    app.SetCell(4, 8, row["CoordinateNum"].ToString());
                    app.SetCell(5, 4, row["CustName"].ToString());
                    app.SetCell(5, 7, row["ReserveDate"].ToString());
                    app.SetCell(8, 2, row["IncidentContent"].ToString());
                    app.SetCell(6, 3, row["AdmiMan"].ToString());
                    app.SetCell(6, 5, row["IncidentDate"].ToString());
                    // The dispatch form fills only six cells from the incident row, with no
                    // community name and no date conversion.
                    result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // Empty only when the incident lookup returned no row; otherwise this is the print
            // call's output.
            return result;
        }

        /// <summary>
        /// Reads only the first row of the parsed Attribute table. Each key used below must exist
        /// as a column, or the DataRow indexer throws ArgumentException. No rows means an empty
        /// result and no database access.
        /// </summary>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            /*
             * 将Attribute 格式 $LoginSQLConnStr$=;$LoginCommID$=3;$LoginCorpID$=10;$LoginUserCode$=admin;$LoginUserName$=系统管理员;
             * $LoginCorpRegionCode$=01010000$RecoderID$=
             * 转换成DataTable 其列名等于$ 符号中间的单词； 对应的值是等于 =符号后面的值； 表名可以随便取；
             */
            string result = "";
            DataTable dtReport = Ds.Tables[0].Copy();
            DataTable dtAttribute = XmlToDatatTable(Attribute);
            if (dtAttribute.Rows.Count > 0)
            {
                DataRow row = dtAttribute.Rows[0];
                result = GetIncidentReport(row["LoginSQLConnStr"].ToString(), row["LoginCommID"].ToString(), row["LoginCorpID"].ToString()
                    , row["LoginCorpRegionCode"].ToString(), row["LoginUserCode"].ToString(), row["LoginUserName"].ToString(), row["ApplicationPath"].ToString()
                    , row["IncidentID"].ToString(), row["LoginImgLogo1"].ToString());
            }
            dtReport.Dispose();
            return result;
        }



    }
}
