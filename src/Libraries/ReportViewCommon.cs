/*
 * Replaces the page load: after StoreRequest it asks FindGridReport for a report. A null result
 * leads only to NotFound; otherwise SetReport runs and the report's PrintScript writes to this
 * page in UTF-8.
 */
using System;
using System.Text;
using ReportSuper;

namespace Libraries
{
    /// <summary>
    /// 报表查看页：写出 Grid++Report 的查看脚本，数据地址指向 ReportDataCommon.aspx
    /// </summary>
    public class ReportViewCommon : ReportDataCommon
    {
        protected override void OnLoad(EventArgs e)
        {
            Response.ContentEncoding = Encoding.UTF8;
            StoreRequest();
            GridReport grid = FindGridReport();
            if (grid == null)
            {
                NotFound();
                return;
            }
            SetReport(grid);
            grid.PrintScript(this);
        }
    }
}
