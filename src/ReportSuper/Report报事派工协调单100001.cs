/*
 * Prints one incident as a coordination form or a dispatch form through AppPrint. GetReportData
 * reads the session values from the Attribute string and passes them to GetIncidentReport. That
 * method loads the incident by ID and chooses one of three template names from its DispType and,
 * for DispType "2", from whether coordination records exist. It then sets cells on a single
 * AppPrint instance before one Print or PrintRow call produces the returned string.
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
    /// 功能描述：打印报事派工协调单(100001客服单模板)
    /// </summary>
    class Report报事派工协调单100001 : Report
    {
        public Report报事派工协调单100001()
        {
        }

        /// <summary>
        /// Returns the rendered form for one incident, or an empty string when the accept query
        /// yields no row. Only the first returned row is read. The connection string serves every
        /// query and the community-name lookup. LoginCommID is both the coordination filter and the
        /// community ID handed to the print call.
        /// </summary>
        public string GetIncidentReport(string LoginSQLConnStr, string LoginCommID, string LoginCorpID,
            string LoginCorpRegionCode, string LoginUserCode, string LoginUserName, string ApplicationPath
            , string IncidentID, string LoginImgLogo1)
        {
            string result = "";
            TbHSPRIncidentAccept tb_model = new TbHSPRIncidentAccept();
            // The text ID becomes a long on the filter model, and tb_model.IncidentID is read
            // again when the coordination filter is built below.
            tb_model.IncidentID = Common.AppGlobal.StrToLong(IncidentID);
            // The model goes by ref, so the later read of tb_model.IncidentID sees whatever the
            // filter call leaves in it.
            DataTable dt = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentAccept_Filter(ref tb_model);

            // Settings shared by every branch are set before any cell: formatted dates, the
            // current user's name and code, and a fresh ReportRnd value.
            AppPrint app = new AppPrint();
            app.ApplicationPath = ApplicationPath; // 当前控制器的；执行的磁盘路径
            app.IsFormatDate = true;
            app.UserName = LoginUserName;
            app.UserCode = LoginUserCode;
            app.Rnd = Common.AppGlobal.ReportRnd();
            // With no matching incident, no template is chosen and result stays empty.
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                // DispType "2" selects the coordination forms. Any other value, including an empty
                // or DBNull cell (ToString gives ""), falls through to the dispatch form.
                if (row["DispType"].ToString() == "2")
                {
                    // The fragment limits the coordination query to this community and incident,
                    // drops rows with IsDelete other than 0, and sorts oldest CoordinateDate
                    // first. For example, LoginCommID "3" with IncidentID 15 yields " and CommID =
                    // 3 and IncidentID = 15 and IsDelete = 0  order by CoordinateDate asc ".
                    string sqlEx = " and CommID = " + Common.AppGlobal.StrToInt(LoginCommID)
                                    + " and IncidentID = " + tb_model.IncidentID
                                    + " and IsDelete = 0 "
                                    + " order by CoordinateDate asc ";
                    TbHSPRIncidentCoordinate tb_model1 = new TbHSPRIncidentCoordinate();
                    tb_model1.SQLEx = sqlEx;
                    DataTable dtCoordinate = new TWBusinRule(LoginSQLConnStr).HSPR_IncidentCoordinate_Filter(ref tb_model1);
                    // Here the coordination rows only pick the template. One or more rows lead to
                    // the B form via PrintRow; none lead to the A form via Print. No coordination
                    // field reaches a cell, and PrintRow still receives the incident table dt.
                    if (dtCoordinate.Rows.Count > 0)
                    {
                        // Only header cell (4,7) gets the converted date; cells (6,9) and (11,10)
                        // take the raw IncidentDate text.
                        string incidentDate = Common.AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        // The community name is looked up from the numeric community ID over the
                        // same connection.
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
                        result = app.PrintRow(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单B");
                    }
                    else
                    {
                        
                        string incidentDate = Common.AppGlobal.StrDateToDate(row["IncidentDate"].ToString());
                        // StayTime goes through the same conversion as IncidentDate. An empty
                        // result puts placeholder text in cell (6,11) instead of leaving it blank.
                        string StayTime = Common.AppGlobal.StrDateToDate(row["StayTime"].ToString());
                        if (!string.IsNullOrEmpty(StayTime))
                        {
                            app.SetCell(6, 11,StayTime);
                        }
                        else
                        {
                            app.SetCell(6, 11, "未录入数据");
                        }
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
                        // The A form differs from the B branch only in the stay-time cell (6,11)
                        // and in using Print rather than PrintRow.
                        result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事协调单A");
                    }
                }
                else
                {
                    //投诉单类型
                    app.SetCell(4, 3, row["TypeName"].ToString());
                    //派工单编码
                    app.SetCell(4, 8, row["CoordinateNum"].ToString());
                    //客户名称
                    app.SetCell(5, 3, row["CustName"].ToString());
                    //投诉地点
                    app.SetCell(5, 6, row["IncidentPlace"].ToString()+row["RegionalPlace"].ToString());
                    //客户电话
                    app.SetCell(5, 8, row["Phone"].ToString());
                    //客服人
                    app.SetCell(6, 3, row["AdmiMan"].ToString());
                    //投诉时间
                    app.SetCell(6, 6, row["IncidentDate"].ToString());
                    //截至日期
                    app.SetCell(6, 8, row["ReserveDate"].ToString());
                    //通知人
                    app.SetCell(7, 3, row["AdmiMan"].ToString());
                    //投诉内容
                    app.SetCell(8, 3, row["IncidentContent"].ToString());
                    // The dispatch form takes values straight from the incident row, with no date
                    // conversion and no community-name lookup. AdmiMan fills both (6,3) and (7,3),
                    // and the location cell joins IncidentPlace and RegionalPlace with no
                    // separator.
                    result = app.Print(ref dt, Common.AppGlobal.StrToInt(LoginCommID), "报事派工单");
                }
            }
            // The value is empty when the incident lookup found no row; otherwise it is whatever
            // the chosen print call returned.
            return result;
        }

        /// <summary>
        /// Only the first row of the parsed Attribute table is used. A missing key column makes the
        /// DataRow indexer throw ArgumentException. An Attribute that parses to no rows returns an
        /// empty string without opening a query.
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
