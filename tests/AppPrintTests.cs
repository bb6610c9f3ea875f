using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using Xunit;

namespace ReportSuper.Tests
{
    /// <summary>AppPrint's print file, written directly (the login values it reads from Session are set here).</summary>
    public class AppPrintTests
    {
        [Fact]
        public void PrintFilePadsToFillRowPutsFootCellsAfterItAndFormatsDates()
        {
            HttpContext ctx = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateItemCollection items = new SessionStateItemCollection();
            items["LoginSQLBsConnStr"] = Host.ConnStr;
            items["LoginUserCode"] = "u5002";
            SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s5002", items, new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = ctx;

            AppPrint print = new AppPrint { FillRow = 5, IsFormatDate = true };
            print.SetCell(1, 1, "表头");
            print.SetCell(1, 2, "合计", true);
            DataTable dt = new DataTable();
            dt.Columns.Add("PayDate", typeof(DateTime));
            dt.Columns.Add("RoomSigns", typeof(string));
            dt.Rows.Add(new DateTime(2026, 3, 4, 5, 6, 7), "A-1<br>A-2");
            dt.Rows.Add(DBNull.Value, "B-1");
            string file = Path.GetTempFileName();
            string id = print.GetPint_Xml(ref dt, file);
            HttpContext.Current = null;

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            XmlNodeList rows = doc.SelectNodes("/EtCell/ROWDATA/ROW");
            Assert.Equal(5, rows.Count);
            Assert.Equal("2026-03-04", rows[0]["F_PayDate"].InnerText);
            Assert.Equal("A-1\nA-2", rows[0]["RoomSigns"].InnerText.Replace("\r", ""));
            Assert.Equal("2", rows[1]["Report_RowCount"].InnerText);
            Assert.False(rows[2].HasChildNodes);
            IncidentTests.Cells(doc, "1,1=表头", "6,2=合计");
            Assert.Equal("u5002", Host.Query("SELECT UserCode FROM Tb_Print WHERE Id = '" + id + "'").Rows[0][0]);
        }
    }
}
