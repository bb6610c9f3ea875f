/*
 * Builds the print output for one incident. It loads the incident by IncidentID and fills an
 * AppPrint with cells from the first row. For DispType 2 it prints a coordination form: template B
 * when coordination records exist, with those records passed as row XML, and template A otherwise.
 * Any other DispType prints the dispatch sheet. An unknown incident leaves the result empty.
 */
using System;
using System.Data;
using System.Text;

namespace ReportSuper
{
    partial class Report报事派工协调单1906
    {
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
            // Stays "" when the incident lookup returns no rows, and that is what the caller gets
            // back.
            string ReturnString = "";

            DBComTables.HSPR.TbHSPRIncidentAccept IncidentAccept = new DBComTables.HSPR.TbHSPRIncidentAccept();
            IncidentAccept.IncidentID = AppGlobal.StrToLong(IncidentID);
            System.Data.DataTable IncidentAcceptTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref IncidentAccept);

            //实例化打印类
            AppPrint Appprint = new AppPrint();
            Appprint.ApplicationPath = ApplicationPath;
            Appprint.IsFormatDate = true;
            Appprint.UserName = LoginUserName;
            Appprint.UserCode = LoginUserCode;
            Appprint.Rnd = AppGlobal.ReportRnd();
            if (IncidentAcceptTable.Rows.Count > 0)
            {
                // Only the first matching row is printed.
                DataRow row = IncidentAcceptTable.Rows[0];
                // The name comes from the login community, not from the incident row. It fills the
                // 管理处 cell on the coordination form and the title of the dispatch sheet.
                string CommName = AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr);

                // Only DispType "2" selects the coordination form; every other value, including
                // empty, prints the dispatch sheet.
                if (row["DispType"].ToString() == "2")
                {
                    //查询是否有绑定的协调单信息
                    string CoordinateSQLEx = " and CommID = " + AppGlobal.StrToInt(LoginCommID) + " and IncidentID = " + AppGlobal.StrToLong(IncidentID) + " and IsDelete = 0  order by CoordinateDate asc ";
                    DBComTables.HSPR.TbHSPRIncidentCoordinate IncidentCoordinate = new DBComTables.HSPR.TbHSPRIncidentCoordinate();
                    IncidentCoordinate.SQLEx = CoordinateSQLEx;
                    System.Data.DataTable IncidentCoordinateTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref IncidentCoordinate);

                    //管理处
                    Appprint.SetCell(4, 2, CommName);
                    //派工日期
                    Appprint.SetCell(4, 7, AppGlobal.StrDateToDate(row["IncidentDate"].ToString()));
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

                    // With coordination records, template B is printed from a table built below;
                    // without them, template A is printed from the incident table itself.
                    if (IncidentCoordinateTable.Rows.Count > 0)
                    {
                        // PrintRow receives a single row. Rowdata holds every coordination record
                        // as concatenated <Row> fragments, and CommandData is empty.
                        DataTable table = new DataTable();
                        table.Columns.Add("Rowdata", typeof(string));
                        table.Columns.Add("CommandData", typeof(string));
                        DataRow NewDataRow = table.NewRow();
                        StringBuilder stb = new StringBuilder();
                        for (int i = 0; i < IncidentCoordinateTable.Rows.Count; i++)
                        {
                            stb.Append("<Row>");
                            // Person and content are escaped so that text containing < or & keeps
                            // the fragment well-formed. Two records give, for example,
                            // <Row>…</Row><Row>…</Row> in one string.
                            stb.Append("<xtr>" + System.Security.SecurityElement.Escape(IncidentCoordinateTable.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            stb.Append("<xtsj>" + IncidentCoordinateTable.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            stb.Append("<xtnr>" + System.Security.SecurityElement.Escape(IncidentCoordinateTable.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            stb.Append("</Row>");
                        }
                        NewDataRow["Rowdata"] = stb.ToString();
                        NewDataRow["CommandData"] = "";
                        table.Rows.Add(NewDataRow);
                        table.AcceptChanges();
                        ReturnString = Appprint.PrintRow(ref table, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        //入住时间
                        string staytime = AppGlobal.StrDateToDate(row["StayTime"].ToString());
                        // An empty formatted stay time prints as 未录入数据 rather than as a blank
                        // cell.
                        Appprint.SetCell(6, 11, string.IsNullOrEmpty(staytime) ? "未录入数据" : staytime);
                        ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    // The title cell joins the community name with 派工单.
                    Appprint.SetCell(2, 2, CommName + "派工单");
                    //报事编号
                    Appprint.SetCell(4, 5, row["IncidentNum"].ToString());
                    //派工单号
                    Appprint.SetCell(4, 10, row["CoordinateNum"].ToString());
                    //业主姓名
                    Appprint.SetCell(5, 5, row["CustName"].ToString());
                    //物业公司
                    Appprint.SetCell(5, 8, CommName);
                    //楼栋号房间
                    Appprint.SetCell(6, 5, row["RoomSign"].ToString());
                    //房间电话
                    Appprint.SetCell(6, 8, row["Phone"].ToString());
                    // The phone is also written to a second cell at (6,10).
                    Appprint.SetCell(6, 10, row["Phone"].ToString());
                    //报事内容
                    Appprint.SetCell(8, 4, row["IncidentContent"].ToString());
                    //报事项目
                    Appprint.SetCell(10, 5, row["TypeName"].ToString());
                    // TypeName is also written to a second cell at (10,8).
                    Appprint.SetCell(10, 8, row["TypeName"].ToString());
                    //报事人
                    Appprint.SetCell(11, 5, row["AdmiMan"].ToString() + '-' + row["IncidentDate"].ToString());
                    //派工人
                    Appprint.SetCell(11, 8, row["DealMan"].ToString());
                    //预约时间
                    Appprint.SetCell(11, 10, row["ReserveDate"].ToString());
                    // The dispatch sheet receives the whole incident table along with the cells
                    // set above.
                    ReturnString = Appprint.Print(ref IncidentAcceptTable, AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            return ReturnString;
        }
        #endregion
    }
}
