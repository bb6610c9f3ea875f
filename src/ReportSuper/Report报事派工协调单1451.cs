/*
 * Produces the printed form for one incident as the string returned by AppPrint, or an empty
 * string when no accept record matches. GetReportData reads login and incident values from the
 * first row of the attribute XML and passes them to GetIncidentReport. That method loads the
 * accept record and chooses "报事协调单B" when DispType is "2" and coordinate records exist, "报事协调单A"
 * when DispType is "2" without them, and otherwise a form titled "工程维修单" printed through the
 * "报事派工单" template. Cells and commands are all set on one AppPrint before the branch's single
 * print call.
 */
namespace ReportSuper
{
    using BusinessRule;
    using BusinessRule.XmlReport;
    using DBComTables.HSPR;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal class Report报事派工协调单1451 : Report
    {
        /// <summary>
        /// Only the first row from the accept filter is used; when it returns none the method
        /// returns the empty string.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            string pResult = "";
            TbHSPRIncidentAccept accept = new TbHSPRIncidentAccept {
                IncidentID = AppGlobal.StrToLong(IncidentID)
            };
            DataTable dt = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref accept);
            AppPrint print = new AppPrint {
                ApplicationPath = ApplicationPath,
                IsFormatDate = true,
                UserName = LoginUserName,
                UserCode = LoginUserCode,
                Rnd = AppGlobal.ReportRnd()
            };
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                // DispType is compared as text, so DBNull (empty after ToString) or any value but
                // "2" falls through to the 工程维修单 layout.
                if (row["DispType"].ToString() == "2")
                {
                    // Selects this community's undeleted coordinate records for the incident,
                    // ordered by CoordinateDate ascending, which sets the order of the rows built
                    // below.
                    string SQLex = " and CommID = " + AppGlobal.StrToInt(LoginCommID).ToString() + " and IncidentID = " + AppGlobal.StrToLong(IncidentID).ToString() + " and IsDelete = 0  order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate coordinate = new TbHSPRIncidentCoordinate {
                        SQLEx = SQLex
                    };
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref coordinate);
                    // With at least one record, template B is printed and the method returns
                    // inside this block; with none, template A follows.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        print.SetCell(4, 3, row["CustName"].ToString());
                        print.SetCell(4, 8, row["CoordinateNum"].ToString());
                        print.SetCell(5, 3, row["IncidentNum"].ToString());
                        print.SetCell(5, 6, row["IncidentPlace"].ToString());
                        print.SetCell(5, 8, row["TypeName"].ToString());
                        print.SetCell(6, 3, row["IncidentDate"].ToString());
                        print.SetCell(6, 6, row["RoomSign"].ToString());
                        print.SetCell(6, 8, row["IncidentMan"].ToString());
                        print.SetCell(7, 3, row["ReserveDate"].ToString());
                        print.SetCell(7, 6, row["Phone"].ToString());
                        print.SetCell(8, 3, row["IncidentContent"].ToString());
                        // PrintRow receives a one-row table: Rowdata holds every coordinate record
                        // as consecutive <Row> elements and CommandData is empty.
                        DataTable dtData = new DataTable();
                        dtData.Columns.Add("Rowdata", typeof(string));
                        dtData.Columns.Add("CommandData", typeof(string));
                        DataRow newdr = dtData.NewRow();
                        StringBuilder builder = new StringBuilder();
                        // Each record becomes one <Row> with xtr, xtsj and xtnr children;
                        // CoordinateMan and CoordinateContent are escaped so < and & become
                        // entities, CoordinateDate is inserted as plain text.
                        for (int i = 0; i < dtCoordinate.Rows.Count; i++)
                        {
                            builder.Append("<Row>");
                            builder.Append("<xtr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            builder.Append("<xtsj>" + dtCoordinate.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            builder.Append("<xtnr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            builder.Append("</Row>");
                        }
                        newdr["Rowdata"] = builder.ToString();
                        newdr["CommandData"] = "";
                        dtData.Rows.Add(newdr);
                        dtData.AcceptChanges();
                        // One record gives 21 and each additional record adds 4: four records give
                        // 21 + 3 * 4 = 33, producing "MergeCells 18,2,33,2".
                        int RowSpan = 21 + ((dtCoordinate.Rows.Count - 1) * 4);
                        print.SetCommand("MergeCells 18,2," + RowSpan.ToString() + ",2", true);
                        print.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        pResult = print.PrintRow(ref dtData, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                        return pResult;
                    }
                    print.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                    // Template A writes CustName to (4,3) regardless of RoomSign; only (6,6)
                    // depends on RoomSign below.
                    print.SetCell(4, 3, row["CustName"].ToString());
                    print.SetCell(4, 8, row["CoordinateNum"].ToString());
                    print.SetCell(5, 3, row["IncidentNum"].ToString());
                    print.SetCell(5, 6, row["IncidentPlace"].ToString());
                    print.SetCell(5, 8, row["TypeName"].ToString());
                    print.SetCell(6, 3, row["IncidentDate"].ToString());
                    print.SetCell(6, 8, row["IncidentMan"].ToString());
                    print.SetCell(7, 3, row["ReserveDate"].ToString());
                    print.SetCell(7, 6, row["Phone"].ToString());
                    print.SetCell(8, 3, row["IncidentContent"].ToString());
                    print.SetCell(34, 3, row["DealMan"].ToString());
                    // DispDate is parsed by StrToDate and shown with ToShortDateString, so it
                    // follows the current culture's short date pattern.
                    print.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(row["DispDate"].ToString()).ToShortDateString());
                    if (row["RoomSign"].ToString() == "")
                    {
                        print.SetCell(6, 6, row["RegionalName"].ToString());
                    }
                    else
                    {
                        print.SetCell(6, 6, row["RoomSign"].ToString());
                    }
                    print.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                    pResult = print.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    return pResult;
                }
                // Any other DispType is titled with a run of spaces, the community name and
                // "工程维修单", and is printed with the "报事派工单" template.
                print.SetCell(2, 4, "             " + AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "工程维修单");
                print.SetCell(4, 8, row["CoordinateNum"].ToString());
                print.SetCell(5, 3, row["IncidentNum"].ToString());
                print.SetCell(5, 6, row["IncidentPlace"].ToString());
                print.SetCell(5, 8, row["TypeName"].ToString());
                print.SetCell(6, 3, row["IncidentDate"].ToString());
                print.SetCell(6, 8, row["IncidentMan"].ToString());
                print.SetCell(7, 3, row["ReserveDate"].ToString());
                print.SetCell(7, 6, row["Phone"].ToString());
                print.SetCell(8, 3, row["IncidentContent"].ToString());
                // DealMan is placed at (17,3) in this layout.
                print.SetCell(17, 3, row["DealMan"].ToString());
                // An empty RoomSign puts RegionalName into both (4,3) and (6,6); otherwise
                // CustName and RoomSign fill them.
                if (row["RoomSign"].ToString() == "")
                {
                    print.SetCell(4, 3, row["RegionalName"].ToString());
                    print.SetCell(6, 6, row["RegionalName"].ToString());
                }
                else
                {
                    print.SetCell(4, 3, row["CustName"].ToString());
                    print.SetCell(6, 6, row["RoomSign"].ToString());
                }
                // The logo path is quoted inside the command text; all three layouts here set this
                // InsertCellImage command.
                print.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                pResult = print.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事派工单");
            }
            return pResult;
        }

        /// <summary>
        /// Every input is taken from the first row of the table XmlToDatatTable builds from
        /// Attribute; no rows means the empty string is returned, and a missing column makes the
        /// DataRow indexer throw ArgumentException.
        /// </summary>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            string incidentReport = "";
            // Ds must hold at least one table, since Tables[0] is copied before Attribute is read.
            DataTable dtReport = Ds.Tables[0].Copy();
            DataTable dtAttribute = base.XmlToDatatTable(Attribute);
            if (dtAttribute.Rows.Count > 0)
            {
                DataRow row = dtAttribute.Rows[0];
                incidentReport = this.GetIncidentReport(row["LoginSQLConnStr"].ToString(), row["LoginCommID"].ToString(), row["LoginCorpID"].ToString(), row["LoginCorpRegionCode"].ToString(), row["LoginUserCode"].ToString(), row["LoginUserName"].ToString(), row["ApplicationPath"].ToString(), row["IncidentID"].ToString(), row["LoginImgLogo1"].ToString());
            }
            dtReport.Dispose();
            return incidentReport;
        }
    }
}
