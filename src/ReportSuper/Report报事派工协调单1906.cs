/*
 * Supplies the GetReportData override for this report. It converts the attribute text into a table
 * and, if that table has a row, passes the row's login and incident columns to GetIncidentReport.
 * Otherwise it returns an empty string.
 */
using System;
using System.Data;

namespace ReportSuper
{
    partial class Report报事派工协调单1906 : Report
    {
        #region 构造函数-Report报事派工协调单1906()
        //构造函数-Report报事派工协调单1906
        public Report报事派工协调单1906()
        {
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
            System.Data.DataTable XmlTable = XmlToDatatTable(Attribute);
            if (XmlTable.Rows.Count > 0)
            {
                DataRow thisrow = XmlTable.Rows[0];
                // Columns are read by name with ToString, so DBNull arrives as "". A missing
                // column makes the indexer throw.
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
