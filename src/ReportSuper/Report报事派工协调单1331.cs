/*
 * Builds the printed output for one incident from its accept record, using one of three print
 * templates. GetReportData parses the Attribute XML and passes the first row's values to
 * GetIncidentReport. That method loads the incident. When DispType is "2" it queries the
 * non-deleted coordinate records and prints them as XML rows through "报事协调单B", or prints "报事协调单A"
 * when none exist. Other DispType values print "报事派工单" with a wider column layout and no
 * community-name title. Cells and commands are all set on one AppPrint before its single print
 * call, whose output is returned.
 */
using System;
using System.Data;
using System.Text;
using DBComTables.HSPR;
using BusinessRule;
using Libraries;
using DBComTables;
using Model.ViewModel;
using Dapper;
using System.Data.SqlClient;
using Common;

namespace ReportSuper
{
    /// <summary>
    /// Overrides GetReportData from Report and keeps no fields between calls.
    /// </summary>
    class Report报事派工协调单1331 : Report
    {
        public Report报事派工协调单1331()
            : base()
        {

        }
        /// <summary>
        /// Returns an empty string when the accept lookup yields no rows; otherwise returns the
        /// chosen template's AppPrint output.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode,
                                   string LoginUserCode, string LoginUserName, string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            string result = "";
            TbHSPRIncidentAccept TbHSPRIncidentAccept = new TbHSPRIncidentAccept();
            // The filter below reads IncidentID from this object, so it has to be set first.
            TbHSPRIncidentAccept.IncidentID = AppGlobal.StrToLong(IncidentID);
            TWBusinRule TWBusinRule = new TWBusinRule(LoginSQLConnStr);
            DataTable DataTable = TWBusinRule.HSPR_IncidentAccept_Filter(ref TbHSPRIncidentAccept);
            // All three branches share this AppPrint and its date formatting and user settings.
            AppPrint AppPrint = new AppPrint();
            AppPrint.ApplicationPath = ApplicationPath;
            AppPrint.IsFormatDate = true;
            AppPrint.UserName = LoginUserName;
            AppPrint.UserCode = LoginUserCode;
            AppPrint.Rnd = AppGlobal.ReportRnd();
            if (DataTable.Rows.Count > 0)
            {
                // Only the first row is printed; any further rows are ignored.
                DataRow DataRow = DataTable.Rows[0];
                // Textual comparison: only "2" selects the coordination forms, and anything else,
                // including DBNull as an empty string, selects the dispatch form.
                if (DataRow["DispType"].ToString() == "2")
                {
                    // The IDs are converted to numbers before being concatenated into SQL. Records
                    // with IsDelete other than 0 are excluded, and CoordinateDate ascending orders
                    // the printed rows.
                    string cmdWhere = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate TbHSPRIncidentCoordinate = new TbHSPRIncidentCoordinate();
                    TbHSPRIncidentCoordinate.SQLEx = cmdWhere;
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref TbHSPRIncidentCoordinate);
                    // Template B needs at least one coordinate record; otherwise template A is
                    // printed.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        AppPrint.SetCell(4, 3, DataRow["CustName"].ToString());
                        AppPrint.SetCell(4, 8, DataRow["CoordinateNum"].ToString());
                        AppPrint.SetCell(5, 3, DataRow["IncidentNum"].ToString());
                        AppPrint.SetCell(5, 6, DataRow["IncidentPlace"].ToString());
                        AppPrint.SetCell(5, 8, DataRow["TypeName"].ToString());
                        AppPrint.SetCell(6, 3, DataRow["IncidentDate"].ToString());
                        AppPrint.SetCell(6, 6, DataRow["RoomSign"].ToString());
                        AppPrint.SetCell(6, 8, DataRow["IncidentMan"].ToString());
                        AppPrint.SetCell(7, 3, DataRow["ReserveDate"].ToString());
                        AppPrint.SetCell(7, 6, DataRow["Phone"].ToString());
                        AppPrint.SetCell(8, 3, DataRow["IncidentContent"].ToString());

                        // PrintRow receives one row: Rowdata holds every record's XML, and
                        // CommandData is set to an empty string.
                        DataTable NewDataTable = new DataTable();
                        NewDataTable.Columns.Add("Rowdata", Type.GetType("System.String"));
                        NewDataTable.Columns.Add("CommandData", Type.GetType("System.String"));
                        DataRow NewDataRow = NewDataTable.NewRow();
                        StringBuilder SB = new StringBuilder();
                        for (int i = 0; i < dtCoordinate.Rows.Count; i++)
                        {
                            // Each record becomes a Row with xtr, xtsj and xtnr. The man and
                            // content go through SecurityElement.Escape so markup characters stay
                            // literal; the date text does not.
                            SB.Append("<Row>");
                            SB.Append("<xtr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            SB.Append("<xtsj>" + dtCoordinate.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            SB.Append("<xtnr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            SB.Append("</Row>");
                        }
                        NewDataRow["Rowdata"] = SB.ToString();
                        NewDataRow["CommandData"] = "";
                        NewDataTable.Rows.Add(NewDataRow);
                        NewDataTable.AcceptChanges();
                        // 21 for a single record plus four for each additional one: five records
                        // give 21 + 4 * 4 = 37.
                        int RowSpan = 21 + (dtCoordinate.Rows.Count - 1) * 4;
                        AppPrint.SetCommand("MergeCells 18,2," + RowSpan + ",2", true);
                        AppPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        result = AppPrint.PrintRow(ref NewDataTable, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        // Template A titles (2,4) with the community name from LoginCommID plus a
                        // fixed suffix.
                        AppPrint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                        AppPrint.SetCell(4, 8, DataRow["CoordinateNum"].ToString());
                        AppPrint.SetCell(5, 3, DataRow["IncidentNum"].ToString());
                        AppPrint.SetCell(5, 6, DataRow["IncidentPlace"].ToString());
                        AppPrint.SetCell(5, 8, DataRow["TypeName"].ToString());
                        AppPrint.SetCell(6, 3, DataRow["IncidentDate"].ToString());
                        AppPrint.SetCell(6, 8, DataRow["IncidentMan"].ToString());
                        AppPrint.SetCell(7, 3, DataRow["ReserveDate"].ToString());
                        AppPrint.SetCell(7, 6, DataRow["Phone"].ToString());
                        AppPrint.SetCell(8, 3, DataRow["IncidentContent"].ToString());

                        // Row 34 holds the handler and the short date parsed from DispDate by
                        // StrToDate.
                        AppPrint.SetCell(34, 3, DataRow["DealMan"].ToString());
                        AppPrint.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(DataRow["DispDate"].ToString()).ToShortDateString());
                        // With no RoomSign, (4,3) and (6,6) both show RegionalName; otherwise they
                        // show CustName and RoomSign.
                        if (DataRow["RoomSign"].ToString() == "")
                        {
                            AppPrint.SetCell(4, 3, DataRow["RegionalName"].ToString());
                            AppPrint.SetCell(6, 6, DataRow["RegionalName"].ToString());
                        }
                        else
                        {
                            AppPrint.SetCell(4, 3, DataRow["CustName"].ToString());
                            AppPrint.SetCell(6, 6, DataRow["RoomSign"].ToString());
                        }
                        AppPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        result = AppPrint.Print(ref DataTable, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    // The dispatch layout spans up to column 12 and, unlike template A, writes the
                    // DispDate text into (9,7) as it is, without parsing it.
                    AppPrint.SetCell(4, 12, DataRow["CoordinateNum"].ToString());
                    AppPrint.SetCell(5, 3, DataRow["CustName"].ToString());
                    AppPrint.SetCell(5, 9, DataRow["ReserveDate"].ToString());
                    AppPrint.SetCell(5, 12, DataRow["Phone"].ToString());
                    // The incident content is prefixed with a fixed run of spaces.
                    AppPrint.SetCell(6, 2, "            " + DataRow["IncidentContent"].ToString());
                    AppPrint.SetCell(9, 3, DataRow["AdmiMan"].ToString());
                    AppPrint.SetCell(9, 7, DataRow["DispDate"].ToString());
                    AppPrint.SetCell(15, 7, DataRow["DealMan"].ToString());
                    // An empty RoomSign, including DBNull, puts RegionalName in (5,6) instead.
                    if (DataRow["RoomSign"].ToString() == "")
                    {
                        AppPrint.SetCell(5, 6, DataRow["RegionalName"].ToString());
                    }
                    else
                    {
                        AppPrint.SetCell(5, 6, DataRow["RoomSign"].ToString());
                    }
                    AppPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                    result = AppPrint.Print(ref DataTable, Common.AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // Empty when no accept record was found.
            return result;
        }



        /// <summary>
        /// Only the first row of the parsed Attribute table is used, and an empty string is
        /// returned when there is none. Every column value is passed on as text.
        /// </summary>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            string result = "";
            DataTable dtReport = Ds.Tables[0].Copy();
            DataTable dtAttribute = XmlToDatatTable(Attribute);
            if (dtAttribute.Rows.Count > 0)
            {
                DataRow drAttribute = dtAttribute.Rows[0];
                result = GetIncidentReport(drAttribute["LoginSQLConnStr"].ToString(), drAttribute["LoginCommID"].ToString(),
                                     drAttribute["LoginCorpID"].ToString(), drAttribute["LoginCorpRegionCode"].ToString(),
                                     drAttribute["LoginUserCode"].ToString(), drAttribute["LoginUserName"].ToString(),
                                     drAttribute["ApplicationPath"].ToString(), drAttribute["IncidentID"].ToString(), drAttribute["LoginImgLogo1"].ToString());
            }
            dtReport.Dispose();
            return result;
        }
    }
}
