using System.Data;
using Xunit;

namespace ReportSuper.Tests
{
    public class ReportRuleTests
    {
        private class AnyReport : Report
        {
            public override string GetReportData(DataSet Ds, string Attribute) { return ""; }
        }

        [Fact]
        public void MeterLineTakesDegreesDosageAndPriceFromStanMemo()
        {
            Report report = new AnyReport();
            DataTable rows = report.CreDataTableTemp();
            string stanMemo = "$StartDegree$=120.00;$EndDegree$=150.00;$TotalDosage$=30.00;$Price$=1.50;";
            report.AddNewRow(ref rows, "A-101", "水费", "M1", stanMemo, "", "2026-01-01", "2026-01-31", 45m, 0m,
                "100101", 0, "$StartDegree$-$EndDegree$", "", 1000, "");

            DataRow row = rows.Rows[0];
            Assert.Equal("120", row["BeginNum"]);
            Assert.Equal("150", row["EndNum"]);
            Assert.Equal("30", row["Amount"]);
            Assert.Equal("1.50", row["Stand"]);
            Assert.Equal("2026年1月", row["YearMonth"]);
            Assert.Equal("120-150", row["Summary"]);
        }
    }
}
