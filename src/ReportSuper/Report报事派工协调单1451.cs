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
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID, string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath, string IncidentID, string LoginImgLogo1)
        {
            string str = "";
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
                if (row["DispType"].ToString() == "2")
                {
                    string SQLex = " and CommID = " + AppGlobal.StrToInt(LoginCommID).ToString() + " and IncidentID = " + AppGlobal.StrToLong(IncidentID).ToString() + " and IsDelete = 0  order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate coordinate = new TbHSPRIncidentCoordinate {
                        SQLEx = SQLex
                    };
                    DataTable table2 = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref coordinate);
                    if (table2.Rows.Count > 0)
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
                        DataTable table4 = new DataTable();
                        table4.Columns.Add("Rowdata", typeof(string));
                        table4.Columns.Add("CommandData", typeof(string));
                        DataRow row2 = table4.NewRow();
                        StringBuilder builder = new StringBuilder();
                        for (int i = 0; i < table2.Rows.Count; i++)
                        {
                            builder.Append("<Row>");
                            builder.Append("<xtr>" + System.Security.SecurityElement.Escape(table2.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            builder.Append("<xtsj>" + table2.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            builder.Append("<xtnr>" + System.Security.SecurityElement.Escape(table2.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            builder.Append("</Row>");
                        }
                        row2["Rowdata"] = builder.ToString();
                        row2["CommandData"] = "";
                        table4.Rows.Add(row2);
                        table4.AcceptChanges();
                        int num2 = 0x15 + ((table2.Rows.Count - 1) * 4);
                        print.SetCommand("MergeCells 18,2," + num2.ToString() + ",2", true);
                        print.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        str = print.PrintRow(ref table4, AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                        return str;
                    }
                    print.SetCell(2, 4, AppGlobal.GetCommName(AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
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
                    str = print.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    return str;
                }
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
                print.SetCell(17, 3, row["DealMan"].ToString());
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
                print.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                str = print.Print(ref dt, AppGlobal.StrToInt(LoginCommID), "报事派工单");
            }
            return str;
        }

        public override string GetReportData(DataSet Ds, string Attribute)
        {
            string incidentReport = "";
            DataTable table = Ds.Tables[0].Copy();
            DataTable table2 = base.XmlToDatatTable(Attribute);
            if (table2.Rows.Count > 0)
            {
                DataRow row = table2.Rows[0];
                incidentReport = this.GetIncidentReport(row["LoginSQLConnStr"].ToString(), row["LoginCommID"].ToString(), row["LoginCorpID"].ToString(), row["LoginCorpRegionCode"].ToString(), row["LoginUserCode"].ToString(), row["LoginUserName"].ToString(), row["ApplicationPath"].ToString(), row["IncidentID"].ToString(), row["LoginImgLogo1"].ToString());
            }
            table.Dispose();
            return incidentReport;
        }
    }
}
