/*
 * Builds the printable form for one incident record. GetReportData parses its attribute text into
 * a table and passes the first row's login and incident columns to GetIncidentReport.
 * GetIncidentReport loads the incident by ID, configures one AppPrint instance and fills its cells
 * from the first incident row. A DispType of "2" triggers a second query for coordination records.
 * Their presence picks PrintRow with template 报事协调单B; their absence picks Print with 报事协调单A. Any
 * other DispType prints the 报事派工单 layout, and an empty incident lookup returns an empty string.
 */
using System;
using System.Data;
namespace ReportSuper
{
    /// <summary>
    /// Report subclass that overrides GetReportData and routes the work to GetIncidentReport. The
    /// constructor sets nothing, so all state lives in locals of each call.
    /// </summary>
    class Report报事派工协调单1472 : Report
    {
        #region 构造函数-Report报事派工协调单1472()
        //构造函数-Report报事派工协调单1472
        public Report报事派工协调单1472()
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
            // Stays empty when no incident row matches, and is returned as is in that case.
            string ReturnString = "";

            DBComTables.HSPR.TbHSPRIncidentAccept IncidentAccept = new DBComTables.HSPR.TbHSPRIncidentAccept();
            // The ID arrives as text and goes through StrToLong before it becomes the filter key.
            // HSPR_IncidentAccept_Filter takes the record by ref and returns the matching rows as
            // a table.
            IncidentAccept.IncidentID = AppGlobal.StrToLong(IncidentID);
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
            // Only the first row supplies cell values. The whole table is still passed to the
            // print call.
            if (IncidentAcceptTable.Rows.Count > 0)
            {
                DataRow row = IncidentAcceptTable.Rows[0];


                // DispType is compared as text, so only a string form of exactly "2" selects the
                // coordination layouts. A DBNull value has an empty ToString, so it falls to the
                // dispatch layout like any other value.
                if (row["DispType"].ToString() == "2")
                {
                    //查询是否有绑定的协调单信息
                    string CoordinateSQLEx = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc ";
                    // The filter text above joins LoginCommID and IncidentID only after StrToInt
                    // and StrToLong have turned them into numbers. It keeps rows with IsDelete =
                    // 0, sorted by CoordinateDate ascending.
                    DBComTables.HSPR.TbHSPRIncidentCoordinate IncidentCoordinate = new DBComTables.HSPR.TbHSPRIncidentCoordinate();
                    IncidentCoordinate.SQLEx = CoordinateSQLEx;
                    System.Data.DataTable IncidentCoordinateTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref IncidentCoordinate);

                    // The count alone chooses the template. With one or more records, PrintRow is
                    // used with template B. With none, Print is used with template A, which also
                    // fills the stay-time cell.
                    if (IncidentCoordinateTable.Rows.Count > 0)
                    {
                        //派工日期
                        string incidentDate = AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        // GetCommName receives the numeric community ID and the connection string,
                        // and its result fills the header cell 4,2.
                        Appprint.SetCell(4, 2, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr));

                        //派工日期
                        Appprint.SetCell(4, 7, incidentDate);
                        //协调编号
                        Appprint.SetCell(4, 11, row["CoordinateNum"].ToString());
                        //房间号
                        Appprint.SetCell(6, 4, row["RoomSign"].ToString());
                        //业主姓名
                        Appprint.SetCell(6, 7, row["CustName"].ToString());
                        //派工日期
                        Appprint.SetCell(6, 9, row["IncidentDate"].ToString());

                        //预约时间
                        Appprint.SetCell(7, 4, row["ReserveDate"].ToString());
                        //电话
                        Appprint.SetCell(7, 7, row["Phone"].ToString());

                        //处理内容
                        Appprint.SetCell(8, 3, row["IncidentContent"].ToString());

                        //派工人
                        Appprint.SetCell(11, 9, row["AdmiMan"].ToString());
                        //派工时间
                        Appprint.SetCell(11, 10, row["IncidentDate"].ToString());
                        // Both coordination layouts write the same cells and differ only in the
                        // stay-time cell, the print call and the template name.
                        ReturnString = Appprint.PrintRow(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        //派工日期
                        string incidentDate = AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        //入住时间
                        string staytime = AppGlobal.StrDateToDate(row["StayTime"].ToString());

                        // StayTime is converted by StrDateToDate. When the result is null or
                        // empty, the literal 未录入数据 goes into cell 6,11, so that cell is never left
                        // blank.
                        if (!string.IsNullOrEmpty(staytime))
                        { Appprint.SetCell(6, 11, staytime); }
                        else
                        { Appprint.SetCell(6, 11, "未录入数据"); }
                        Appprint.SetCell(4, 2, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr));

                        //派工日期
                        Appprint.SetCell(4, 7, incidentDate);
                        //协调编号
                        Appprint.SetCell(4, 11, row["CoordinateNum"].ToString());
                        //房间号
                        Appprint.SetCell(6, 4, row["RoomSign"].ToString());
                        //业主姓名
                        Appprint.SetCell(6, 7, row["CustName"].ToString());
                        //派工日期
                        Appprint.SetCell(6, 9, row["IncidentDate"].ToString());

                        //预约时间
                        Appprint.SetCell(7, 4, row["ReserveDate"].ToString());
                        //电话
                        Appprint.SetCell(7, 7, row["Phone"].ToString());

                        //处理内容
                        Appprint.SetCell(8, 3, row["IncidentContent"].ToString());

                        //派工人
                        Appprint.SetCell(11, 9, row["AdmiMan"].ToString());
                        //派工时间
                        Appprint.SetCell(11, 10, row["IncidentDate"].ToString());
                        ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }

                else
                {
                    //备注
                    Appprint.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr));
                    //派工单号
                    Appprint.SetCell(2, 7, row["CoordinateNum"].ToString());
                    //客户姓名
                    Appprint.SetCell(4, 3, row["IncidentMan"].ToString());
                    //电话
                    Appprint.SetCell(4, 7, row["Phone"].ToString());
                    //经办人
                    Appprint.SetCell(5, 3, row["AdmiMan"].ToString());

                    //派工时间
                    Appprint.SetCell(5, 5, row["IncidentDate"].ToString());
                    //预约时间
                    Appprint.SetCell(5, 7, row["ReserveDate"].ToString());

                    //报事内容
                    Appprint.SetCell(6, 3, row["IncidentContent"].ToString());

                    //接单人
                    Appprint.SetCell(8, 7, row["DealMan"].ToString());

                    // The location cell 4,5 falls back to RegionalName when RoomSign's text is
                    // empty. This also covers a DBNull RoomSign.
                    if (row["RoomSign"].ToString() == "")
                    {
                        Appprint.SetCell(4, 5, row["RegionalName"].ToString());
                    }
                    else
                    {
                        Appprint.SetCell(4, 5, row["RoomSign"].ToString());
                    }

                    // This dispatch layout uses IncidentMan for the customer cell and adds DealMan
                    // at 8,7, cells the coordination layouts do not fill.
                    ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // Returns the result of whichever print call the chosen branch made, or "" when no
            // incident row was found.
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
            // XmlToDatatTable turns Attribute into a table. Its first row must carry every column
            // read by name below.
            System.Data.DataTable XmlTable = XmlToDatatTable(Attribute);
            // With no parsed rows, GetIncidentReport is skipped and the empty string is returned.
            if (XmlTable.Rows.Count > 0)
            {
                DataRow thisrow = XmlTable.Rows[0];
                // Each argument is the ToString of the same-named column, so DBNull reaches
                // GetIncidentReport as "". A column missing from the table makes the DataRow
                // indexer throw.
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
