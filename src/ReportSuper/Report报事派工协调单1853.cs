/*
 * Prints one incident as a dispatch or coordination form and inserts the company logo in two of
 * its layouts. GetReportData passes the first parsed attribute row's fields to GetIncidentReport,
 * which loads the incident and fills one AppPrint instance. For DispType "2" with coordination
 * records, it escapes and serialises each record into a Row element of a one-row table. It then
 * merges a cell range that grows with the record count and prints template B from that table.
 * Template A and the 报事派工单 layout print straight from the incident table.
 */
using System;
using System.Text;
using System.Data;
namespace ReportSuper
{
    /// <summary>
    /// Report subclass whose GetReportData override hands the parsed login values to
    /// GetIncidentReport.
    /// </summary>
    class Report报事派工协调单1853 : Report
    {
        #region 构造函数-Report报事派工协调单1853()
        //构造函数-Report报事派工协调单1853
        public Report报事派工协调单1853()
        {
        }
        #endregion

        #region 获取报事派工协调单信息-GetIncidentReport
        /// <summary>
        /// 获取报事派工协调信息
        /// </summary>
        /// <param name="LoginSQLConnStr">数据库地址</param>
        /// <param name="LoginCommID">小区ID</param>
        /// <param name="LoginCorpID">公司ID</param>
        /// <param name="LoginCorpRegionCode">区域代码</param>
        /// <param name="LoginUserCode">用戶代碼</param>
        /// <param name="LoginUserName">用户姓名</param>
        /// <param name="ApplicationPath">当前路径</param>
        /// <param name="IncidentID">报事ID</param>
        /// <param name="LoginImgLogo1">公司logo</param>
        /// <returns>打印信息</returns>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode, string LoginUserCode, string LoginUserName,
                                 string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            // Left as "" when no incident row matches.
            string ReturnString = "";

            DBComTables.HSPR.TbHSPRIncidentAccept IncidentAccept = new DBComTables.HSPR.TbHSPRIncidentAccept();
            IncidentAccept.IncidentID = AppGlobal.StrToLong(IncidentID);
            // IncidentID goes through StrToLong, and the accept record is passed by ref to the
            // filter call that returns the incident rows.
            System.Data.DataTable IncidentAcceptTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref IncidentAccept);


            //实例化打印类
            AppPrint Appprint = new AppPrint();
            //设置打印路径
            Appprint.ApplicationPath = ApplicationPath;
            //设置是否打印时是否格式化时间
            Appprint.IsFormatDate = true;
            //打印员
            Appprint.UserName = LoginUserName;
            //打印员代号
            Appprint.UserCode = LoginUserCode;
            //设置唯一表单
            Appprint.Rnd = AppGlobal.ReportRnd();
            // Only the first matching row supplies cell values.
            if (IncidentAcceptTable.Rows.Count > 0)
            {
                DataRow row = IncidentAcceptTable.Rows[0];


                // The branch is chosen by exact text "2". Any other DispType string, including
                // empty, takes the dispatch layout.
                if (row["DispType"].ToString() == "2")
                {
                    //查询是否有绑定的协调单信息
                    string CoordinateSQLEx = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc ";
                    // The filter text above is joined from StrToInt and StrToLong results and
                    // returns non-deleted coordination rows ordered by CoordinateDate ascending.
                    // Because of that ordering, the XML rows built below are in date order.
                    DBComTables.HSPR.TbHSPRIncidentCoordinate IncidentCoordinate = new DBComTables.HSPR.TbHSPRIncidentCoordinate();
                    IncidentCoordinate.SQLEx = CoordinateSQLEx;
                    System.Data.DataTable IncidentCoordinateTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref IncidentCoordinate);

                    // When records exist, template B gets a custom single-row table instead of the
                    // incident table. Without records, template A uses the incident table.
                    if (IncidentCoordinateTable.Rows.Count > 0)
                    {
                        //业主姓名
                        Appprint.SetCell(4, 3, row["CustName"].ToString());
                        //协调编号
                        Appprint.SetCell(4, 8, row["CoordinateNum"].ToString());
                        //报事编码
                        Appprint.SetCell(5, 3, row["IncidentNum"].ToString());
                        //报事位置
                        Appprint.SetCell(5, 6, row["IncidentPlace"].ToString() + row["RegionalPlace"].ToString());
                        //工单类型
                        Appprint.SetCell(5, 8, row["TypeName"].ToString());
                        //须知时间
                        Appprint.SetCell(6, 3, row["IncidentDate"].ToString());
                        //房间号
                        Appprint.SetCell(6, 6, row["RoomSign"].ToString());
                        //业主姓名
                        Appprint.SetCell(6, 8, row["IncidentMan"].ToString());
                        //预约时间
                        Appprint.SetCell(7, 3, row["ReserveDate"].ToString());
                        //房间电话
                        Appprint.SetCell(7, 6, row["Phone"].ToString());
                        //报事内容
                        Appprint.SetCell(8, 3, row["IncidentContent"].ToString());

                        // This table has two string columns and exactly one row, and it is the
                        // table PrintRow receives for template B.
                        System.Data.DataTable table = new System.Data.DataTable();
                        table.Columns.Add("Rowdata", typeof(string));
                        table.Columns.Add("CommandData", typeof(string));
                        System.Data.DataRow NewDataRow = table.NewRow();
                        System.Text.StringBuilder stb = new System.Text.StringBuilder();

                        // Each coordination record becomes one Row element holding three child
                        // elements built from CoordinateMan, CoordinateDate and CoordinateContent.
                        // For example, two records produce two consecutive Row elements in one
                        // string.
                        for (int i = 0; i < IncidentCoordinateTable.Rows.Count; i++)
                        {
                            //处理时间
                            stb.Append("<Row>");
                            // SecurityElement.Escape replaces characters such as <, >, & and
                            // quotes in the person and content text, so they cannot break the
                            // element structure. The date is inserted without escaping.
                            stb.Append("<xtr>" + System.Security.SecurityElement.Escape(IncidentCoordinateTable.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            stb.Append("<xtsj>" + IncidentCoordinateTable.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            stb.Append("<xtnr>" + System.Security.SecurityElement.Escape(IncidentCoordinateTable.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            stb.Append("</Row>");

                        }
                        // All Row elements are stored together in the single Rowdata cell, and
                        // CommandData is set to an empty string.
                        NewDataRow["Rowdata"] = stb.ToString();
                        NewDataRow["CommandData"] = "";



                        table.Rows.Add(NewDataRow);
                        // AcceptChanges marks the new row as unchanged before the table is handed
                        // to PrintRow.
                        table.AcceptChanges();
                        //合并单元格(合并经理签署所填区域)
                        int LastCellRow = 21 + (IncidentCoordinateTable.Rows.Count - 1) * 4;
                        // LastCellRow is 21 for one record and grows by 4 per extra record. With 3
                        // records it is 21 + 2 × 4 = 29, so the merge runs from 18,2 to 29,2. This
                        // assumes at least one record, which the enclosing check guarantees.
                        Appprint.SetCommand("MergeCells 18,2," + LastCellRow.ToString() + ",2", true);

                        // LoginImgLogo1 is embedded between double quotes in the command text and
                        // set on the same AppPrint instance before PrintRow runs.
                        Appprint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        ReturnString = Appprint.PrintRow(ref table, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {


                        // Template A appends the literal 协调单 to the community name in header cell
                        // 2,4.
                        Appprint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");

                        //业主姓名
                        Appprint.SetCell(4, 3, row["CustName"].ToString());
                        //协调编号
                        Appprint.SetCell(4, 8, row["CoordinateNum"].ToString());
                        //报事编码
                        Appprint.SetCell(5, 3, row["IncidentNum"].ToString());
                        //报事位置
                        Appprint.SetCell(5, 6, row["IncidentPlace"].ToString() + row["RegionalPlace"].ToString());
                        //工单类型
                        Appprint.SetCell(5, 8, row["TypeName"].ToString());
                        //须知时间
                        Appprint.SetCell(6, 3, row["IncidentDate"].ToString());
                        //报事人
                        Appprint.SetCell(6, 8, row["IncidentMan"].ToString());
                        //预约时间
                        Appprint.SetCell(7, 3, row["ReserveDate"].ToString());
                        //房间电话
                        Appprint.SetCell(7, 6, row["Phone"].ToString());
                        //报事内容
                        Appprint.SetCell(8, 3, row["IncidentContent"].ToString());

                        // Template A also writes DealMan at 34,3 and the dispatch date at 34,5.
                        Appprint.SetCell(34, 3, row["DealMan"].ToString());
                        // DispDate is parsed by StrToDate and formatted with ToShortDateString, so
                        // the date pattern follows the current thread culture. The result is
                        // prefixed with 时间:.
                        Appprint.SetCell(34, 5, "时间:" + AppGlobal.StrToDate(row["DispDate"].ToString()).ToShortDateString());

                        // The room cell 6,6 falls back to RegionalName when RoomSign's text is
                        // empty, which also covers DBNull.
                        if (row["RoomSign"].ToString() == "")
                        {
                            //房间号
                            Appprint.SetCell(6, 6, row["RegionalName"].ToString());
                        }
                        else
                        {
                            //房间号
                            Appprint.SetCell(6, 6, row["RoomSign"].ToString());
                        }

                        // The logo command is set before Print, so template A carries the logo
                        // like template B.
                        Appprint.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    //备注
                    Appprint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "派工单");

                    //派工单号
                    Appprint.SetCell(4, 8, row["CoordinateNum"].ToString());
                    //报事编码
                    Appprint.SetCell(5, 3, row["IncidentNum"].ToString());
                    //报事位置
                    Appprint.SetCell(5, 6, row["IncidentPlace"].ToString() + row["RegionalPlace"].ToString());
                    //工单类型
                    Appprint.SetCell(5, 8, row["TypeName"].ToString());
                    //须知时间
                    Appprint.SetCell(6, 3, row["IncidentDate"].ToString());
                    //报事人
                    Appprint.SetCell(6, 8, row["IncidentMan"].ToString());
                    //预约时间
                    Appprint.SetCell(7, 3, row["ReserveDate"].ToString());
                    //房间电话
                    Appprint.SetCell(7, 6, row["Phone"].ToString());
                    //派工内容
                    Appprint.SetCell(8, 3, row["IncidentContent"].ToString());

                    // DealMan goes to 17,3 in the dispatch layout, whereas template A places it at
                    // 34,3.
                    Appprint.SetCell(17, 3, row["DealMan"].ToString());


                    // An empty RoomSign puts RegionalName in cell 4,3, otherwise CustName goes
                    // there. Cell 6,6 receives RoomName in both cases.
                    if (row["RoomSign"].ToString() == "")
                    {
                        //报事人
                        Appprint.SetCell(4, 3, row["RegionalName"].ToString());
                        //房间号
                        Appprint.SetCell(6, 6, row["RoomName"].ToString());
                    }
                    else
                    {
                        //报事人
                        Appprint.SetCell(4, 3, row["CustName"].ToString());
                        //房间号
                        Appprint.SetCell(6, 6, row["RoomName"].ToString());
                    }

                    ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // Returns the branch's print output, or "" when the incident query was empty.
            return ReturnString;
        }
        #endregion

        #region 获取报事派工协调单信息(继承类)-GetReportData
        /// <summary>
        /// 获取报事派工协调单信息
        /// </summary>
        /// <param name="Ds">一个对象的数据</param>
        /// <param name="Attribute">过滤条件</param>
        /// <returns>打印单</returns>
        public override string GetReportData(System.Data.DataSet Ds, string Attribute)
        {
            string ReturnString = "";
            System.Data.DataTable DataTable = Ds.Tables[0].Copy();
            // XmlToDatatTable parses Attribute, and only the first resulting row is used.
            System.Data.DataTable XmlTable = XmlToDatatTable(Attribute);
            // No parsed rows means no database work and an empty result.
            if (XmlTable.Rows.Count > 0)
            {
                DataRow thisrow = XmlTable.Rows[0];
                // Values are read by column name with ToString, so DBNull becomes "" and an
                // unknown column name throws.
                ReturnString = GetIncidentReport(thisrow["LoginSQLConnStr"].ToString(), thisrow["LoginCommID"].ToString(), thisrow["LoginCorpID"].ToString(), thisrow["LoginCorpRegionCode"].ToString(),
                                                 thisrow["LoginUserCode"].ToString(), thisrow["LoginUserName"].ToString(), thisrow["ApplicationPath"].ToString(), thisrow["IncidentID"].ToString(),
                                                 thisrow["LoginImgLogo1"].ToString());
            }
            DataTable.Dispose();
            return ReturnString;
        }
        #endregion
    }
}
