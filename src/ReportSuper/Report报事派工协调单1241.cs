/*
 * Turns one incident into printable sheet data and returns AppPrint's output string. GetReportData
 * reads the login values from the first row of the Attribute XML and calls GetIncidentReport,
 * which loads the incident row, fills cells on a single AppPrint and ends with Print or PrintRow.
 * DispType "2" gives 报事协调单B when undeleted coordination records exist and 报事协调单A when they do not;
 * both sheets carry AdmiMan only in A and 报事派工单. Other DispType values give 报事派工单, where
 * LoginCommID "124104" moves CoordinateNum and prints a fixed label chosen by RegionalID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBComTables;
using DBComTables.HSPR;

using Common.Excel;

using BusinessRule;

namespace ReportSuper
{
    /// <summary>
    /// GetReportData is the override callers reach; GetIncidentReport holds everything in locals
    /// and a new AppPrint.
    /// </summary>
    class Report报事派工协调单1241 : Report
    {
        public Report报事派工协调单1241()
        {
        }
        /// <summary>
        /// 调本类，查数据－－》传DataSet
        /// </summary>
        /// <posr Des>报事派工协调单</posr>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            // Returned empty when no incident row matches.
            string pResult = "";

            TbHSPRIncidentAccept TbIncident = new TbHSPRIncidentAccept();
            // IncidentID is the only filter value set, so the lookup ignores LoginCommID.
            TbIncident.IncidentID = AppGlobal.StrToLong(IncidentID);

            DataTable vTable = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref TbIncident);

            // Settings are applied first; every branch then adds cells and commands to this one
            // instance.
            AppPrint vPrint = new AppPrint();
            vPrint.ApplicationPath = ApplicationPath;
            vPrint.IsFormatDate = true;
            vPrint.UserName = LoginUserName;
            vPrint.UserCode = LoginUserCode;
            vPrint.Rnd = AppGlobal.ReportRnd();
            if (vTable.Rows.Count > 0)
            {
                // Every cell below reads this first row; DBNull columns print as empty strings
                // through ToString.
                DataRow dr = vTable.Rows[0];

                // Text comparison: any DispType other than "2", including empty or DBNull, leads
                // to 报事派工单.
                if (dr["DispType"].ToString() == "2")
                {
                    //派工

                    #region 报事协调单B
                    string Sql = " and CommID = " + AppGlobal.StrToInt(LoginCommID).ToString() + " and IncidentID = " + AppGlobal.StrToLong(IncidentID).ToString() + " and IsDelete = 0  order by CoordinateDate asc ";
                    // The SQLEx fragment keeps rows of this community and incident with IsDelete =
                    // 0 and sorts by CoordinateDate ascending, so records print oldest first.
                    TbHSPRIncidentCoordinate TbCoordinate = new TbHSPRIncidentCoordinate();
                    TbCoordinate.SQLEx = Sql;
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref TbCoordinate); //按照时间顺序显示全部

                    // An empty result selects sheet A, so sheet B always lists at least one record
                    // and MergerRow is at least 21.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        //协调件证明
                        vPrint.SetCell(4, 3, dr["CustName"].ToString());
                        vPrint.SetCell(4, 8, dr["CoordinateNum"].ToString());

                        vPrint.SetCell(5, 3, dr["IncidentNum"].ToString());
                        vPrint.SetCell(5, 6, dr["IncidentPlace"].ToString());
                        vPrint.SetCell(5, 8, dr["TypeName"].ToString());

                        vPrint.SetCell(6, 3, dr["IncidentDate"].ToString());
                        // RoomSign goes in unchanged here, with no RegionalName fallback, and
                        // sheet B sets no title cell.
                        vPrint.SetCell(6, 6, dr["RoomSign"].ToString());
                        vPrint.SetCell(6, 8, dr["IncidentMan"].ToString());

                        vPrint.SetCell(7, 3, dr["ReserveDate"].ToString());
                        vPrint.SetCell(7, 6, dr["Phone"].ToString());

                        vPrint.SetCell(8, 3, dr["IncidentContent"].ToString());

                        // All records share one row: Rowdata is the concatenated Row elements and
                        // CommandData is empty, and PrintRow gets this table rather than vTable.
                        DataTable RowData = new System.Data.DataTable();
                        RowData.Columns.Add("Rowdata", typeof(string));
                        RowData.Columns.Add("CommandData", typeof(string));
                        DataRow NewRows = RowData.NewRow();
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        for (int i = 0; i < dtCoordinate.Rows.Count; i++)
                        {
                            sb.Append("<Row>"); /* ROW 标志 */
                            //添加数据
                            sb.Append("<xtr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            sb.Append("<xtsj>" + dtCoordinate.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            // SecurityElement.Escape turns <, >, &, quote and apostrophe in the
                            // person and content values into entities, keeping the element
                            // structure intact.
                            sb.Append("<xtnr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            sb.Append("</Row>");

                        }
                        NewRows["Rowdata"] = sb.ToString();
                        NewRows["CommandData"] = "";
                        RowData.Rows.Add(NewRows);
                        // The new row is committed as Unchanged before PrintRow reads it.
                        RowData.AcceptChanges();

                        //设置某段报事内容的行数
                        int MergerRow = 20 + 1 + (dtCoordinate.Rows.Count - 1) * 4;

                        // Each record after the first extends the merge by 4 rows: one record
                        // gives 21 and five give 20+1+16 = 37, merging 18,2 through 37,2.
                        vPrint.SetCommand("MergeCells 18,2," + MergerRow.ToString() + ",2", true);//合并单元格

                        // The quoted logo path is also inserted in sheet A, but 报事派工单 in this
                        // class gets no logo.
                        vPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);

                        pResult = vPrint.PrintRow(ref RowData, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        #region 报事协调单A
                        // The title is the community name from GetCommName plus 协调单; (4,3) shows
                        // CustName whatever RoomSign holds.
                        vPrint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                        vPrint.SetCell(4, 3, dr["CustName"].ToString());
                        vPrint.SetCell(4, 8, dr["CoordinateNum"].ToString());

                        vPrint.SetCell(5, 3, dr["IncidentNum"].ToString());
                        vPrint.SetCell(5, 6, dr["IncidentPlace"].ToString());
                        vPrint.SetCell(5, 8, dr["TypeName"].ToString());

                        vPrint.SetCell(6, 3, dr["IncidentDate"].ToString());
                        vPrint.SetCell(6, 8, dr["IncidentMan"].ToString());

                        vPrint.SetCell(7, 3, dr["ReserveDate"].ToString());
                        vPrint.SetCell(7, 6, dr["Phone"].ToString());

                        vPrint.SetCell(8, 3, dr["IncidentContent"].ToString());

                        vPrint.SetCell(34, 3, dr["DealMan"].ToString());
                        // DispDate is parsed with StrToDate and shown as a short date after 时间: at
                        // (34,5), next to DealMan at (34,3).
                        vPrint.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(dr["DispDate"].ToString()).ToShortDateString());

                        // vTable.Rows[0] is the same row as dr, so this is the incident's AdmiMan.
                        vPrint.SetCell(7, 8, vTable.Rows[0]["AdmiMan"].ToString());

                        // An empty RoomSign makes (6,6) show RegionalName.
                        if (dr["RoomSign"].ToString() == "")
                        {
                            vPrint.SetCell(6, 6, dr["RegionalName"].ToString());
                        }
                        else
                        {
                            vPrint.SetCell(6, 6, dr["RoomSign"].ToString());
                        }

                        vPrint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);

                        // Sheet A prints from vTable, since it has no repeated rows.
                        pResult = vPrint.Print(ref vTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                        #endregion
                    }
                    #endregion
                }
                else
                {
                    //派工单
                    vPrint.SetCell(2, 2, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "派工单");

                    // (4,3) is filled in the RoomSign check, and (4,7) or (4,8) in the region
                    // below.
                    vPrint.SetCell(5, 3, dr["IncidentNum"].ToString());
                    vPrint.SetCell(5, 6, dr["IncidentPlace"].ToString());
                    vPrint.SetCell(5, 8, dr["TypeName"].ToString());

                    vPrint.SetCell(6, 3, dr["IncidentDate"].ToString());
                    vPrint.SetCell(6, 8, dr["IncidentMan"].ToString());

                    vPrint.SetCell(7, 3, dr["ReserveDate"].ToString());
                    vPrint.SetCell(7, 6, dr["Phone"].ToString());
                    vPrint.SetCell(7, 8, dr["AdmiMan"].ToString());

                    vPrint.SetCell(8, 3, dr["IncidentContent"].ToString());

                    // DealMan sits at (18,3) in this sheet.
                    vPrint.SetCell(18, 3, dr["DealMan"].ToString());

                    // An empty RoomSign switches both (4,3) and (6,6) to RegionalName; otherwise
                    // they show CustName and RoomSign.
                    if (dr["RoomSign"].ToString() == "")
                    {
                        vPrint.SetCell(4, 3, dr["RegionalName"].ToString());
                        vPrint.SetCell(6, 6, dr["RegionalName"].ToString());
                    }
                    else
                    {
                        vPrint.SetCell(4, 3, dr["CustName"].ToString());
                        vPrint.SetCell(6, 6, dr["RoomSign"].ToString());
                    }

                    #region 特殊处理
                    // LoginCommID is matched as raw text, before any StrToInt conversion. For
                    // "124104", CoordinateNum shifts to (4,7) and (4,8) gets one of two fixed
                    // labels; every other community keeps CoordinateNum at (4,8).
                    if (LoginCommID == "124104")
                    {
                        vPrint.SetCell(4, 7, dr["CoordinateNum"].ToString());

                        // RegionalID is compared as text, so "0" picks the first label and
                        // anything else, including an empty value, picks the second.
                        if (dr["RegionalID"].ToString() == "0")
                        {
                            vPrint.SetCell(4, 8, "编号：SCDSKF-J-22");
                        }
                        else
                        {
                            vPrint.SetCell(4, 8, "编号：SCDSKF-J-23");
                        }
                    }
                    else
                    {
                        vPrint.SetCell(4, 8, dr["CoordinateNum"].ToString());
                    }
                    #endregion

                    // No logo command is issued for this sheet in this class.
                    pResult = vPrint.Print(ref vTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            return pResult;
        }
        /// <Des>
        /// 重载实现
        /// </Des>
        /// <returns>打印类数据－－》XML编码</returns>
        public override string GetReportData(DataSet Ds, string Attribute)
        {
            // Returned empty when the attribute table has no rows.
            string ReportData = ""; //要给打印机传的值 XML编码

            DataTable vData = Ds.Tables[0].Copy();//必须是拷贝, fill 的值

            // Only the first row of the table parsed from Attribute is used.
            DataTable vAtt = XmlToDatatTable(Attribute);

            if (vAtt.Rows.Count > 0)
            {
                DataRow RowAtt = vAtt.Rows[0];

                // Every value is looked up by column name, so an Attribute XML missing one of
                // these columns makes the DataRow indexer throw.
                ReportData = GetIncidentReport(RowAtt["LoginSQLConnStr"].ToString(), RowAtt["LoginCommID"].ToString(), RowAtt["LoginCorpID"].ToString(), RowAtt["LoginCorpRegionCode"].ToString(), RowAtt["LoginUserCode"].ToString(), RowAtt["LoginUserName"].ToString(), RowAtt["ApplicationPath"].ToString(), RowAtt["IncidentID"].ToString(), RowAtt["LoginImgLogo1"].ToString()); //获取所有列；源 TABLE

            }

            vData.Dispose();
            return ReportData;  //打印报表，调用此函数
        }//GetReportData
    }
}
