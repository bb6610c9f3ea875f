/*
 * Abstract base for report classes that hand data to a report viewer. Derived classes supply the
 * page names, paper and margin settings and the three report methods. This class reads the viewer
 * URLs from appSettings and offers helpers that turn XML text into a DataSet or DataTable. It also
 * fetches one page of rows from a view, together with the total row count and page count.
 */
using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using Common;

namespace ReportSuper
{
    public abstract class GridReport
    {
        /// <summary>
        /// These initializers run each time an instance is created and read appSettings through
        /// AppWebSettings, so a missing key makes construction throw.
        /// </summary>
        public string ReportViewUrl = AppWebSettings("ReportViewUrl");
        public string ReportDataUrl = AppWebSettings("ReportDataUrl");
        public string ReportGrfUrl = AppWebSettings("ReportGrfUrl");

        public string Data = "";
        public string Data_1 = "";
        public string Data_2 = "";

        public abstract string ReportViewPage { get; set; }
        public abstract string ReportDataPage { get; set; }
        public abstract string ReportGrf { get; set; }

        public abstract bool ToCompress { get; set; }

        public abstract string LoginCorpId { get; set; }

        public abstract string ReportName { get; set; }
        public abstract string Attribute { get; set; }
        public abstract string SubReportEvent { get; set; }
        public abstract string PaperSize { get; set; }
        public abstract string PaperName { get; set; }
        public abstract string PaperWidth { get; set; }
        public abstract string PaperLength { get; set; }
        public abstract string PaperOrientation { get; set; }
        public abstract string PrintDuplex { get; set; }

        public abstract string LeftMargin { get; set; }
        public abstract string RightMargin { get; set; }
        public abstract string TopMargin { get; set; }
        public abstract string BottomMargin { get; set; }

        public abstract string GetReportData(Page DataPage);
        public abstract void PrintReport(Page DataPage);
        public abstract void PrintScript(Page DataPage);

        protected string DefaultLoginCorpId = "1000";

        public Libraries.ReportData ReportData = new Libraries.ReportData();

        public GridReport()
        {
        }

        /// <summary>
        /// Reads an appSettings value as a string through AppSettingsReader.GetValue with the
        /// string type. A missing key throws InvalidOperationException instead of returning null.
        /// </summary>
        public static string AppWebSettings(string Key)
        {
            AppSettingsReader objAppSettingReader = new AppSettingsReader();
            string objAppSettingsValueType = "";
            return Convert.ToString(objAppSettingReader.GetValue(Key, objAppSettingsValueType.GetType()));
        }

        /// <summary>
        /// 读取Xml字符串并转换为DataSet
        /// </summary>
        /// <param name="xmlStr">Xml字符串</param>
        /// <returns>DataSet</returns>
        protected DataSet XmlToDataSet(string xmlStr)
        {
            // An empty string returns null instead of a DataSet.
            if (xmlStr != "")
            {
                StringReader stream = null;
                XmlTextReader reader = null;
                try
                {
                    // With no schema given, ReadXml infers the tables and columns from the element
                    // structure.
                    DataSet xmlDS = new DataSet();
                    stream = new StringReader(xmlStr);
                    //从stream装载到XmlTextReader
                    reader = new XmlTextReader(stream);
                    // With a null XmlResolver, external resources referenced in the XML are not
                    // fetched.
                    reader.XmlResolver = null;

                    //用ReadXml方法直接读取
                    xmlDS.ReadXml(reader);
                    return xmlDS;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The finally block closes the reader and the stream whether or not ReadXml
                    // threw. Nothing is closed if the reader was never created.
                    if (reader != null)
                    {
                        //清除缓存，并关闭打开的Xml文件
                        reader.Close();
                        stream.Close();
                        stream.Close();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 读取Xml字符串并转换为DataTable
        /// </summary>
        /// <param name="xmlStr">Xml字符串</param>
        /// <returns>DataTable</returns>
        public DataTable XmlToDatatTable(string xmlStr)
        {
            // Returns only the first inferred table. The input must be non-empty, because an empty
            // string makes XmlToDataSet return null.
            return XmlToDataSet(xmlStr).Tables[0];
        }

        /// <summary>
        /// 分页取视图数据：条件 strWhere 以 " AND ..." 开头，按 SortField 排序(OrderType 1 升序，否则降序)，取第 StartIndex 到 EndIndex 行
        /// </summary>
        public DataSet GetList(out int RecordCount, out int PageCount, string SQLConnStr, string strWhere, int StartIndex, int EndIndex,
            string ViewName, string SortField, string KeyField, int OrderType)
        {
            // KeyField follows the sort field as a tie-breaker in SQL's default ascending order,
            // so rows with equal sort values keep one order across pages. For example, SortField
            // "Date", OrderType 2 and KeyField "Id" give "Date DESC, Id".
            string order = SortField + (OrderType == 1 ? " ASC, " : " DESC, ") + KeyField;
            string from = " FROM " + ViewName + " WHERE 1 = 1 " + strWhere;
            // ROW_NUMBER starts at 1 and BETWEEN includes both ends, so StartIndex 11 and EndIndex
            // 20 return the second page of ten rows.
            DataSet ds = BusinessRule.DbHelperSQL.Query(SQLConnStr, "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " + order + ") AS RowNum, *" + from
                + ") t WHERE RowNum BETWEEN " + StartIndex + " AND " + EndIndex + " ORDER BY RowNum");
            // The count reuses the same FROM and WHERE, so it counts every matching row, not just
            // the rows on the page.
            RecordCount = System.Convert.ToInt32(BusinessRule.DbHelperSQL.Query(SQLConnStr, "SELECT COUNT(*)" + from).Tables[0].Rows[0][0]);
            // Ceiling division by the page size EndIndex − StartIndex + 1. For example, 25 records
            // with StartIndex 1 and EndIndex 10 give (25 + 9) / 10 = 3 pages. When EndIndex <
            // StartIndex the result is 0.
            PageCount = EndIndex >= StartIndex ? (RecordCount + EndIndex - StartIndex) / (EndIndex - StartIndex + 1) : 0;
            return ds;
        }

    }
}
