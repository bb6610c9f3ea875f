/*
 * Renders an incident's coordination or dispatch sheet. GetReportData turns the attribute XML into
 * arguments for GetIncidentReport, which fetches the incident and fills template cells on one
 * AppPrint before a single print call returns the text. When DispType is "2", the incident's
 * non-deleted coordination records for the community are fetched. If there are any, they are
 * printed as repeated rows through "报事协调单B"; if not, the incident row fills "报事协调单A". Any other
 * DispType fills "报事派工单" with dates, customer, administrator, dispatcher and content. In both
 * coordination templates the place cell shows IncidentPlace alone.
 */
using Common;
using DBComTables.HSPR;
using DBUtility;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI.WebControls;
namespace ReportSuper
{
    class Report报事派工协调单1710 : Report
    {
        public Report报事派工协调单1710()
        { }

        /// <summary>
        /// Builds the report text for IncidentID, returning an empty string when the incident is
        /// not found.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            string pResult = "";
            TbHSPRIncidentAccept TbIncident = new TbHSPRIncidentAccept();
            TbIncident.IncidentID = AppGlobal.StrToLong(IncidentID);
            DataTable dt = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref TbIncident);

            // Cells and commands accumulate on this AppPrint and are only rendered by the final
            // Print or PrintRow, so they must all be set first.
            AppPrint appPrint = new AppPrint();
            appPrint.ApplicationPath = ApplicationPath;
            appPrint.IsFormatDate = true;
            appPrint.UserName = LoginUserName;
            appPrint.UserCode = LoginUserCode;
            appPrint.Rnd = AppGlobal.ReportRnd();
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // A text comparison with "2" chooses the coordination branch; null or any other
                // value goes to dispatch.
                if (dr["DispType"].ToString() == "2")
                {
                    #region 协调单
                    // Filters coordination records to the login community, this incident and rows
                    // not marked deleted, oldest CoordinateDate first; the clause opens with
                    // "and", so it follows an existing condition, and both ids are converted to
                    // numbers before being appended.
                    string strSQL = " and CommID = " + AppGlobal.StrToInt(LoginCommID).ToString() + " and IncidentID = " + AppGlobal.StrToLong(IncidentID).ToString() + " and IsDelete = 0  order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate TbCoordinate = new TbHSPRIncidentCoordinate();
                    TbCoordinate.SQLEx = strSQL;
                    DataTable dtCoordinate = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref TbCoordinate);
                    // Records present means template B with one row per record; an empty list
                    // means template A filled from the incident row only.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        appPrint.SetCell(4, 3, dr["CustName"].ToString());
                        appPrint.SetCell(4, 8, dr["CoordinateNum"].ToString());
                        appPrint.SetCell(5, 3, dr["IncidentNum"].ToString());
                        // Only IncidentPlace is shown in this cell; RegionalPlace is not added.
                        appPrint.SetCell(5, 6, dr["IncidentPlace"].ToString());
                        appPrint.SetCell(5, 8, dr["TypeName"].ToString());
                        appPrint.SetCell(6, 3, dr["IncidentDate"].ToString());
                        appPrint.SetCell(6, 6, dr["RoomSign"].ToString());
                        appPrint.SetCell(6, 8, dr["IncidentMan"].ToString());
                        appPrint.SetCell(7, 3, dr["ReserveDate"].ToString());
                        appPrint.SetCell(7, 6, dr["Phone"].ToString());
                        appPrint.SetCell(8, 3, dr["IncidentContent"].ToString());

                        // The table handed to PrintRow has exactly one row; its Rowdata value
                        // holds every record as consecutive Row elements and CommandData stays
                        // empty.
                        DataTable dtData = new DataTable();
                        dtData.Columns.Add("Rowdata", typeof(string));
                        dtData.Columns.Add("CommandData", typeof(string));
                        DataRow newdr = dtData.NewRow();
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < dtCoordinate.Rows.Count; i++)
                        {
                            sb.Append("<Row>");
                            // Escape swaps &, <, >, quotes and apostrophes for entities so free
                            // text cannot break the markup; the date is appended as its ToString
                            // text.
                            sb.Append("<xtr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            sb.Append("<xtsj>" + dtCoordinate.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            sb.Append("<xtnr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            sb.Append("</Row>");
                        }
                        newdr["Rowdata"] = sb.ToString();
                        newdr["CommandData"] = "";
                        dtData.Rows.Add(newdr);
                        dtData.AcceptChanges();
                        int RowSpan = 0;
                        // Merged height is 21 for one record plus 4 for each further record, e.g.
                        // 4 records give 21 + 3*4 = 33; the branch guarantees at least one record.
                        RowSpan = 21 + (dtCoordinate.Rows.Count - 1) * 4;
                        appPrint.SetCommand("MergeCells 18,2," + RowSpan.ToString() + ",2", true);
                        appPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        pResult = appPrint.PrintRow(ref dtData, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        // Template A gets a title of the community name plus 协调单.
                        appPrint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                        appPrint.SetCell(4, 3, dr["CustName"].ToString());
                        appPrint.SetCell(4, 8, dr["CoordinateNum"].ToString());
                        appPrint.SetCell(5, 3, dr["IncidentNum"].ToString());
                        appPrint.SetCell(5, 6, dr["IncidentPlace"].ToString());
                        appPrint.SetCell(5, 8, dr["TypeName"].ToString());
                        appPrint.SetCell(6, 3, dr["IncidentDate"].ToString());
                        appPrint.SetCell(6, 8, dr["IncidentMan"].ToString());
                        appPrint.SetCell(7, 3, dr["ReserveDate"].ToString());
                        appPrint.SetCell(7, 6, dr["Phone"].ToString());
                        appPrint.SetCell(8, 3, dr["IncidentContent"].ToString());
                        appPrint.SetCell(34, 3, dr["DealMan"].ToString());
                        // DispDate is parsed with StrToDate and printed as a short date after the
                        // 时间: label.
                        appPrint.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(dr["DispDate"].ToString()).ToShortDateString());
                        // Cell (6,6) falls back to RegionalName when RoomSign is empty, a database
                        // null included.
                        if (dr["RoomSign"].ToString() == "")
                        {
                            appPrint.SetCell(6, 6, dr["RegionalName"].ToString());
                        }
                        else
                        {
                            appPrint.SetCell(6, 6, dr["RoomSign"].ToString());
                        }
                        appPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        pResult = appPrint.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                    #endregion 协调单
                }
                else
                {
                    #region 派工单
                    // Row 5 shows only the date part of IncidentDate, while cell (6,9) below
                    // prints the full IncidentDate text.
                    appPrint.SetCell(5, 4, AppGlobal.StrToDate(dr["IncidentDate"].ToString()).ToShortDateString());
                    appPrint.SetCell(5, 10, dr["IncidentNum"].ToString());
                    appPrint.SetCell(6, 6, dr["CustName"].ToString());
                    appPrint.SetCell(6, 9, dr["IncidentDate"].ToString());
                    appPrint.SetCell(7, 6, dr["AdmiMan"].ToString());
                    appPrint.SetCell(7, 9, dr["DispDate"].ToString());
                    appPrint.SetCell(7, 6, dr["DispMan"].ToString());
                    appPrint.SetCell(9, 6, dr["IncidentContent"].ToString());
                    // The dispatch sheet prints from dt.
                    pResult = appPrint.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                    #endregion 派工单
                }
            }
            return pResult;
        }

        /// <summary>
        /// Report override: with at least one row in the table parsed from Attribute, its first row
        /// supplies every argument by column name; otherwise an empty string is returned without
        /// any query.
        /// </summary>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            string pResult = "";
            DataTable dtReport = Ds.Tables[0].Copy();
            DataTable dtAttribute = XmlToDatatTable(Attribute);
            if (dtAttribute.Rows.Count > 0)
            {
                DataRow drAttribute = dtAttribute.Rows[0];
                pResult = GetIncidentReport(drAttribute["LoginSQLConnStr"].ToString(), drAttribute["LoginCommID"].ToString(), drAttribute["LoginCorpID"].ToString(), drAttribute["LoginCorpRegionCode"].ToString(), drAttribute["LoginUserCode"].ToString(), drAttribute["LoginUserName"].ToString(), drAttribute["ApplicationPath"].ToString(), drAttribute["IncidentID"].ToString(), drAttribute["LoginImgLogo1"].ToString());
            }
            dtReport.Dispose();
            return pResult;
        }
    }
}
