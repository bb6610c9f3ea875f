/*
 * Prints one incident through AppPrint as a coordination or dispatch form, using session values
 * that GetReportData extracts from Attribute. GetIncidentReport loads the incident and branches on
 * DispType "2". When coordination records exist, they are serialised into one Rowdata string in a
 * generated single-row table, which PrintRow renders with a merge command sized by the record
 * count and a logo command. Without records, the A form prints the incident table with the logo.
 * Any other DispType prints the dispatch form with neither.
 */
using System;
using System.Linq;
using System.Text;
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
    /// 功能描述：打印报事派工协调单1509
    /// </summary>
    class Report报事派工协调单1509 : Report
    {
        public Report报事派工协调单1509()
        {
        }

        /// <summary>
        /// Returns the rendered form for one incident, or "" when no row matches. Only the first
        /// incident row is read, and LoginImgLogo1 is used only by the two coordination forms.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID,
            string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath
            , string IncidentID, string LoginImgLogo1)
        {
            string result = "";
            TbHSPRIncidentAccept tb_model = new TbHSPRIncidentAccept();
            // The converted ID is carried on tb_model into the coordination fragment below.
            tb_model.IncidentID = Common.AppGlobal.StrToLong(IncidentID);
            // Passed by ref, so the later fragment reads tb_model.IncidentID as the filter left
            // it.
            DataTable dt = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref tb_model);

            // Shared settings come before any cell or command: formatted dates, user name and
            // code, and a new ReportRnd value.
            AppPrint app = new AppPrint();
            app.ApplicationPath = ApplicationPath; // 当前控制器的；执行的磁盘路径
            app.IsFormatDate = true;
            app.UserName = LoginUserName;
            app.UserCode = LoginUserCode;
            app.Rnd = Common.AppGlobal.ReportRnd();
            // An empty incident result leaves result as "".
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                // Only DispType text "2" selects the coordination forms. Other values, and "" from
                // DBNull, select the dispatch form.
                if (row["DispType"].ToString() == "2")
                {
                    // Restricts coordination records to this community and incident with IsDelete
                    // = 0, oldest CoordinateDate first. That order becomes the order of the
                    // serialised rows.
                    string sqlEx = " and CommID = " + Common.AppGlobal.StrToInt(LoginCommID)
                                    + " and IncidentID = " + tb_model.IncidentID
                                    + " and IsDelete = 0 "
                                    + " order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate tb_model1 = new TbHSPRIncidentCoordinate();
                    tb_model1.SQLEx = sqlEx;
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref tb_model1);
                    // Records present leads to the B form from a generated table via PrintRow.
                    // None leads to the A form from the incident row via Print.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        //发出地点
                        app.SetCell(4, 3, row["CustName"].ToString());
                        //协调编码
                        app.SetCell(4, 8, row["CoordinateNum"].ToString());
                        //报事编码
                        app.SetCell(5, 3, row["IncidentNum"].ToString());
                        //受理地点
                        app.SetCell(5, 6, row["IncidentPlace"].ToString());
                        //投诉分类
                        app.SetCell(5, 8, row["TypeName"].ToString());
                        //事发时间
                        app.SetCell(6, 3, row["IncidentDate"].ToString());
                        //房屋编码
                        app.SetCell(6, 6, row["RoomSign"].ToString());
                        //受理人
                        app.SetCell(6, 8, row["IncidentMan"].ToString());
                        //预约时间
                        app.SetCell(7, 3, row["ReserveDate"].ToString());
                        //联系方式
                        app.SetCell(7, 6, row["Phone"].ToString());
                        //投诉内容
                        app.SetCell(8, 3, row["IncidentContent"].ToString());
                        // The one-row table passed to PrintRow has two string columns: Rowdata
                        // with the serialised records, and an empty CommandData.
                        DataTable data = new DataTable();
                        data.Columns.Add("Rowdata", Type.GetType("System.String"));
                        data.Columns.Add("CommandData", Type.GetType("System.String"));
                        DataRow row1 = data.NewRow();
                        StringBuilder builder = new StringBuilder();
                        // One <Row> per record with xtr, xtsj and xtnr children. Coordinator and
                        // content text are escaped with SecurityElement.Escape so characters like
                        // & or < become entities.
                        for (int i = 0; i < dtCoordinate.Rows.Count; i++)
                        {
                            builder.Append("<Row>");
                            //协调人
                            builder.Append("<xtr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateMan"].ToString()) + "</xtr>");
                            //协调时间
                            builder.Append("<xtsj>" + dtCoordinate.Rows[i]["CoordinateDate"].ToString() + "</xtsj>");
                            //协调内容
                            builder.Append("<xtnr>" + System.Security.SecurityElement.Escape(dtCoordinate.Rows[i]["CoordinateContent"].ToString()) + "</xtnr>");
                            builder.Append("</Row>");
                        }
                        row1["Rowdata"] = builder.ToString();
                        row1["CommandData"] = "";
                        data.Rows.Add(row1);
                        // Commits the added row before the table is printed.
                        data.AcceptChanges();
                        // Adds 4 for every record after the first. Two records give 21 + 4 = 25,
                        // producing "MergeCells 18,2,25,2", and one record gives 21.
                        int RowSpan = 21 + ((dtCoordinate.Rows.Count - 1) * 4);
                        app.SetCommand("MergeCells 18,2," + RowSpan.ToString() + ",2", true);
                        // The logo path is placed in double quotes inside the command string,
                        // queued after the merge command.
                        app.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        // Renders the generated table rather than dt.
                        result = app.PrintRow(ref data, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        // Only the A form sets a title, the community name plus the coordination
                        // suffix in cell (2,4).
                        app.SetCell(2, 4, Common.AppGlobal.GetCommName(Common.AppGlobal.StrToInt(LoginCommID), LoginSQLConnStr) + "协调单");
                        //发出地点
                        app.SetCell(4, 3, row["CustName"].ToString());
                        //协调编码
                        app.SetCell(4, 8, row["CoordinateNum"].ToString());
                        //报事编码
                        app.SetCell(5, 3, row["IncidentNum"].ToString());
                        //受理地点
                        app.SetCell(5, 6, row["IncidentPlace"].ToString());
                        //投诉分类
                        app.SetCell(5, 8, row["TypeName"].ToString());
                        //事发时间
                        app.SetCell(6, 3, row["IncidentDate"].ToString());
                        //受理人
                        app.SetCell(6, 8, row["IncidentMan"].ToString());
                        //预约时间
                        app.SetCell(7, 3, row["ReserveDate"].ToString());
                        //联系方式
                        app.SetCell(7, 6, row["Phone"].ToString());
                        //投诉内容
                        app.SetCell(8, 3, row["IncidentContent"].ToString());
                        //投诉人
                        app.SetCell(34, 3, row["DealMan"].ToString());
                        //时间
                        app.SetCell(34, 5, "时间:" + Common.AppGlobal.StrToDate(row["DispDate"].ToString()).ToShortDateString());
                        // Cell (6,6) shows RegionalName when RoomSign is blank, otherwise
                        // RoomSign.
                        if (row["RoomSign"].ToString() == "")
                        {
                            //房屋编号
                            app.SetCell(6, 6, row["RegionalName"].ToString());
                        }
                        else
                        {
                            //房屋编号
                            app.SetCell(6, 6, row["RoomSign"].ToString());
                        }
                        app.SetCommand("InsertCellImage 2,2,\"" + LoginImgLogo1 + "\",402", true);
                        // The A form prints from the incident table after the logo command is
                        // queued.
                        result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    //客户名称
                    app.SetCell(5, 3, row["CustName"].ToString());
                    //工单编码
                    app.SetCell(4, 8, row["CoordinateNum"].ToString());
                    //报事编码
                    app.SetCell(4, 3, row["IncidentNum"].ToString());
                    //报事地点
                    app.SetCell(5, 6, row["IncidentPlace"].ToString());
                    //投诉分类
                    app.SetCell(5, 8, row["TypeName"].ToString());
                    //报事时间
                    app.SetCell(6, 3, row["IncidentDate"].ToString());
                    //报事地点
                    app.SetCell(5, 6, row["RoomSign"].ToString());
                    //投诉人
                    app.SetCell(5, 10, row["AdmiMan"].ToString());
                    //预约时间
                    app.SetCell(6, 6, row["ReserveDate"].ToString());
                    //联系方式
                    app.SetCell(5, 8, row["Phone"].ToString());
                    //投诉内容
                    app.SetCell(8, 3, row["IncidentContent"].ToString());
                    // The dispatch form gets no logo command and no date conversion. Cells (5,6)
                    // and (5,8) each receive two values above, IncidentPlace then RoomSign and
                    // TypeName then Phone, so what appears depends on how AppPrint treats a
                    // repeated SetCell.
                    result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // Remains "" only when no incident row was found.
            return result;
        }

        /// <summary>
        /// Only the first parsed Attribute row is used. Each key read below must be a column, or
        /// the indexer throws ArgumentException. With no rows, the method returns "" without
        /// querying.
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
