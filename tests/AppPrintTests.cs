/*
 * Checks the XML print file AppPrint writes through GetPint_Xml. Each case sets cells and a data
 * table, expects the call to throw, and then reads the file left on disk. The checks cover padding
 * to FillRow, date formatting, <br> turning into line breaks, and where the foot cell lands.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Xunit;

namespace ReportSuper.Tests
{
    /// <summary>AppPrint's print file, written directly.</summary>
    public class AppPrintTests
    {
        [Fact]
        public void PrintFilePadsToFillRowPutsFootCellsAfterItAndFormatsDates()
        {
            // Two data rows with FillRow 5: the file gets five ROW nodes, and the foot cell set
            // with true lands on row 1+5=6.
            AppPrint print = new AppPrint { FillRow = 5, IsFormatDate = true };
            print.SetCell(1, 1, "表头");
            print.SetCell(1, 2, "合计", true);
            DataTable dt = new DataTable();
            dt.Columns.Add("PayDate", typeof(DateTime));
            dt.Columns.Add("RoomSigns", typeof(string));
            dt.Rows.Add(new DateTime(2026, 3, 4, 5, 6, 7), "A-1<br>A-2");
            dt.Rows.Add(DBNull.Value, "B-1");
            string file = Path.GetTempFileName();
            // outside the web host there is no Session connection for Tb_Print: the file is written before that
            Assert.Throws<InvalidOperationException>(() => print.GetPint_Xml(ref dt, file));

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            XmlNodeList rows = doc.SelectNodes("/EtCell/ROWDATA/ROW");
            Assert.Equal(5, rows.Count);
            // IsFormatDate trims the DateTime to yyyy-MM-dd, and the column is written as
            // F_PayDate.
            Assert.Equal("2026-03-04", rows[0]["F_PayDate"].InnerText);
            // <br> becomes a line break; \r is stripped so either line ending passes.
            Assert.Equal("A-1\nA-2", rows[0]["RoomSigns"].InnerText.Replace("\r", ""));
            Assert.Equal("2", rows[1]["Report_RowCount"].InnerText);
            // The three padding rows carry no children.
            Assert.False(rows[2].HasChildNodes);
            IncidentTests.Cells(doc, "1,1=表头", "6,2=合计");

            // more data rows than FillRow: the foot cell follows the last data row
            AppPrint over = new AppPrint { FillRow = 1 };
            over.SetCell(1, 2, "合计", true);
            DataTable two = new DataTable();
            two.Columns.Add("A", typeof(string));
            two.Rows.Add("1");
            two.Rows.Add("2");
            Assert.Throws<InvalidOperationException>(() => over.GetPint_Xml(ref two, file));
            doc.Load(file);
            File.Delete(file);
            // Two data rows exceed FillRow 1, so the foot cell moves to 1+2=3.
            IncidentTests.Cells(doc, "3,2=合计", "2,2=(none)");
        }
    }
}
