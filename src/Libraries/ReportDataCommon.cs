/*
 * Serves report data. OnLoad first copies the request parameters into Session and into a one-row
 * table. It then looks for a GridReport class named after ReportName plus the login corp, falling
 * back to the _1000 class; when one is found, it gets its name, attribute and data URLs and writes
 * its data. Otherwise it looks for a Report class named Report+name+corp, or Report+name+公共, and
 * passes it the parameter table. When neither lookup succeeds, the page answers 404.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using ReportSuper;

namespace Libraries
{
    /// <summary>
    /// 报表数据页：请求参数存入 Session，按报表名找到报表类，写出报表数据(批量打印写出打印地址)
    /// </summary>
    public class ReportDataCommon : BasePage
    {
        /// <summary>
        /// 按类名依次找报表类(ReportSuper.类名)，找不到时答 404
        /// </summary>
        public T FindReport<T>(params string[] Names) where T : class
        {
            // Names are tried in the order given, so the first match wins. Each name is searched
            // among all types of the assembly that holds GridReport, by full name in the
            // ReportSuper namespace. When nothing matches, the method returns null and the caller
            // decides to answer 404.
            foreach (string name in Names)
            {
                Type type = Array.Find(typeof(GridReport).Assembly.GetTypes(), t => t.FullName == "ReportSuper." + name);
                // Abstract classes and types not assignable to T are skipped, so a GridReport
                // lookup passes over a Report class with the same name.
                if (type != null && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
                {
                    // The found type needs a public parameterless constructor for CreateInstance
                    // to succeed.
                    return (T)Activator.CreateInstance(type);
                }
            }
            return null;
        }

        /// <summary>
        /// 查看报表类：ReportName_登录企业，否则 ReportName_1000
        /// </summary>
        public GridReport FindGridReport()
        {
            // For example, ReportName=Asset with LoginCorpID 1906 tries Asset_1906 and then
            // Asset_1000. LoginCorpID is read from Session, where StoreRequest has already copied
            // any request parameter of that name.
            return FindReport<GridReport>(Request["ReportName"] + "_" + Session["LoginCorpID"], Request["ReportName"] + "_1000");
        }

        public void NotFound()
        {
            Response.StatusCode = 404;
            Response.ContentType = "text/plain";
            Response.Write("没有此报表: " + Request["ReportName"]);
        }

        /// <summary>
        /// 设定报表名、参数与打印后事件
        /// </summary>
        public void SetReport(GridReport Report)
        {
            Report.ReportName = Request["ReportName"];
            Report.Attribute = Request["Attribute"] ?? "";
            Report.SubReportEvent = Request["SubReportEvent"] ?? "";
            // Both values are URL-encoded, so an Attribute holding XML survives inside the query
            // string of the data URL built from it.
            string query = "ReportName=" + HttpUtility.UrlEncode(Report.ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Report.Attribute);
            Report.Data = Report.ReportDataUrl + Report.ReportDataPage + "?" + query;
            Report.Data_1 = Report.Data;
            //子报表(审批步骤)：数据页 SubReportEvent=1
            Report.Data_2 = Report.ReportDataUrl + Report.ReportDataPage + "?SubReportEvent=1&" + query;
        }

        /// <summary>
        /// 请求的查询与表单参数各以其名存入 Session(连接串除外)，并作为一行参数表返回
        /// </summary>
        public DataTable StoreRequest()
        {
            DataTable dtPara = new DataTable();
            DataRow dr = dtPara.NewRow();
            // The query string is read before the form. When a name appears in both, the form
            // value is the one left in Session and in the row.
            foreach (System.Collections.Specialized.NameValueCollection values in new[] { Request.QueryString, Request.Form })
            {
                foreach (string key in values.AllKeys)
                {
                    //数据库连接串只取自 web.config(会话开始时设定)，请求中的同名参数不改它
                    if (!new[] { "LoginSQLConnStr", "LoginSQLBsConnStr" }.Contains(key, StringComparer.InvariantCultureIgnoreCase))
                    {
                        Session[key] = values[key];
                    }
                    if (!dtPara.Columns.Contains(key))
                    {
                        dtPara.Columns.Add(key);
                    }
                    // Every key goes into the parameter row, including the connection-string names
                    // kept out of Session.
                    dr[key] = values[key];
                }
            }
            // The result is always exactly one row; with no parameters, that row has no columns.
            dtPara.Rows.Add(dr);
            return dtPara;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set before any Write, so report XML and the 404 text both go out as UTF-8.
            Response.ContentEncoding = Encoding.UTF8;
            // Must run before the lookups, which read LoginCorpID and the other parameters from
            // Session.
            DataTable dtPara = StoreRequest();
            string name = Request["ReportName"];
            // A missing LoginCorpID becomes "", so the names tried are, for example, ReportAsset
            // and then ReportAsset公共.
            string corpId = Convert.ToString(Session["LoginCorpID"]);
            GridReport grid = FindGridReport();
            // Grid reports take priority: a ReportName that matches both kinds is served as a grid
            // report.
            if (grid != null)
            {
                SetReport(grid);
                try
                {
                    Response.Write(grid.GetReportData(this));
                }
                catch (IndexOutOfRangeException)
                {
                    //单据没有数据行时报表取 Rows[0] 出错：答报表的空数据
                    Response.Write(grid.ReportData.GenNodeXmlData(this, null, false));
                }
                return;
            }
            // For example, ReportName 报事派工协调单 with corp 1906 finds Report报事派工协调单1906 before trying
            // Report报事派工协调单公共.
            Report report = FindReport<Report>("Report" + name + corpId, "Report" + name + "公共");
            if (report == null)
            {
                NotFound();
                return;
            }
            // The Report path receives a DataSet whose only table is the request parameter row,
            // plus the raw Attribute, or "" when none was sent.
            DataSet ds = new DataSet();
            ds.Tables.Add(dtPara);
            Response.Write(report.GetReportData(ds, Request["Attribute"] ?? ""));
        }
    }
}
