/*
 * Exercises Report's line helpers directly, with no database or web request. AddNewRow turns one
 * fee line and its StanMemo into a row of the temp table. CombRows walks a detail table and joins
 * continuous lines, and GetPageRow lays rows into pages of slots filled from templates. AnyReport
 * gives Report a concrete subclass to construct, and its GetReportData is not called here. Lines
 * builds detail tables in the column order that CombRows reads.
 */
using System.Data;
using System.Text;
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
            string stanMemo = "StartDegree:120.00|EndDegree:150.00|TotalDosage:30.00|Price:1.50";
            report.AddNewRow(ref rows, "A-101", "水费", "M1", stanMemo, "", "2026-01-01", "2026-01-31", 45m, 0m,
                "100101", 0, "$StartDegree$-$EndDegree$", "", 1000, "");

            DataRow row = rows.Rows[0];
            // Degrees drop their trailing .00 and Amount comes from TotalDosage, while Stand keeps
            // 1.50. YearMonth is the start month in Chinese form, and Summary fills the template
            // from StanMemo values.
            Assert.Equal("120", row["BeginNum"]);
            Assert.Equal("150", row["EndNum"]);
            Assert.Equal("30", row["Amount"]);
            Assert.Equal("1.50", row["Stand"]);
            Assert.Equal("2026年1月", row["YearMonth"]);
            Assert.Equal("120-150", row["Summary"]);

            // offline parking communities (1200xx) print the fee period instead of the degrees
            report.AddNewRow(ref rows, "P-1", "停车费", "M2", stanMemo, "", "2026-01-01", "2026-01-31", 45m, 0m,
                "120001", 0, "", "", 1200, "");
            // BeginNum and EndNum then hold the fee start and end dates.
            Assert.Equal("2026-01-01|2026-01-31", rows.Rows[1]["BeginNum"] + "|" + rows.Rows[1]["EndNum"]);
        }

        [Fact]
        public void AreaAndShareLinesTakeTheirStanMemoValuesAndSplitTheAmountIntoDigits()
        {
            Report report = new AnyReport();
            DataTable rows = report.CreDataTableTemp();
            report.AddNewRow(ref rows, "A-101", "物业费", "", "Num:88.5|StanAmount:2.456", "", "2026-01-01", "2026-03-31", 217.36m, 0m,
                "100101", 0, "", "$Num$x$StanAmount$", 1000, "");
            report.AddNewRow(ref rows, "A-101", "公摊电", "", "ShareStartDegree:10|ShareEndDegree:40|ShareDosage:3|Price:0.8", "", "", "", 2.40m, 0m,
                "100101", 0, "$Dosage$|$Price$", "", 1000, "");

            DataRow area = rows.Rows[0], share = rows.Rows[1];
            // Num gets the ㎡ sign, and StanAmount 2.456 rounds to 2.46 in both Stand and Summary.
            Assert.Equal("88.5㎡", area["Amount"]);
            Assert.Equal("2.46", area["Stand"]);
            Assert.Equal("88.5x2.46", area["Summary"]);
            // A period spanning three months prints as a short start-end range.
            Assert.Equal("26.1.1-26.3.31", area["YearMonth"]);
            // 217.36 is split one digit per column from the smallest: 6, 3, 7, 1 and 2 into f, j,
            // y, s and b. q stays empty since there is no thousands digit.
            Assert.Equal("6,3,7,1,2,", area["f"] + "," + area["j"] + "," + area["y"] + "," + area["s"] + "," + area["b"] + "," + area["q"]);
            // Share keys fill the meter columns: ShareStartDegree and ShareEndDegree give the
            // degrees and ShareDosage the amount. Price 0.8 is kept as written.
            Assert.Equal("10|40|3|0.8", share["BeginNum"] + "|" + share["EndNum"] + "|" + share["Amount"] + "|" + share["Stand"]);
        }

        /// <summary>
        /// All columns are untyped. Each string is split on ; and fills the leading columns in
        /// order (CostID, MeterSign, the two dates, StanMemo, DueAmount), leaving the rest empty.
        /// </summary>
        private static DataTable Lines(params string[] Rows)
        {
            DataTable dt = new DataTable();
            foreach (string col in "CostID,MeterSign,FeesStateDate,FeesEndDate,StanMemo,DueAmount,CustID,RoomID,HandID,IncidentID,LeaseContID,ContID,PerStanAmount,FeesMemo,CostName,FeesDueDate,RoomSign,ChargeAmount,LateFeeAmount,WaivAmount".Split(','))
            {
                dt.Columns.Add(col);
            }
            foreach (string row in Rows)
            {
                dt.Rows.Add(row.Split(';'));
            }
            return dt;
        }

        [Fact]
        public void CombRowsJoinsOnlyContinuousLinesOfOneMeterOrFee()
        {
            // W1's first two lines join because the second starts at 120, where the first ended.
            // The third starts at 160, a gap, so it stays apart. Fee 2 has two back-to-back
            // months.
            DataTable detail = Lines(
                "1;W1;2026-01-01;2026-01-31;StartDegree:100|EndDegree:120|Dosage:20|TotalDosage:20|Price:1.5|Modulus:1;30",
                "1;W1;2026-02-01;2026-02-28;StartDegree:120|EndDegree:150|Dosage:30|TotalDosage:30|Price:1.5|Modulus:1;45",
                "1;W1;2026-03-01;2026-03-31;StartDegree:160|EndDegree:170|Dosage:10|TotalDosage:10|Price:1.5|Modulus:1;15",
                "2;;2026-01-01;2026-01-31;;100",
                "2;;2026-02-01;2026-02-28;;100");
            Report report = new AnyReport();
            DataTable rows = report.CreDataTableTemp();
            decimal due = 0, charge = 0, late = 0, waiv = 0;
            report.CombRows(detail, "1", "100101", "", "", ref rows, ref due, ref charge, ref late, ref waiv, "");

            Assert.Equal(3, rows.Rows.Count);
            // The joined W1 line runs 100 to 150, with usage 20 + 30 = 50 and amount 30 + 45 = 75.
            Assert.Equal("100|150|50|75|26.1.1-26.2.28", rows.Rows[0]["BeginNum"] + "|" + rows.Rows[0]["EndNum"] + "|" + rows.Rows[0]["Amount"]
                + "|" + rows.Rows[0]["TotalAmount"] + "|" + rows.Rows[0]["YearMonth"]);
            Assert.Equal("160|170|10|15", rows.Rows[1]["BeginNum"] + "|" + rows.Rows[1]["EndNum"] + "|" + rows.Rows[1]["Amount"] + "|" + rows.Rows[1]["TotalAmount"]);
            // Lines without a meter join on period: first start, last end, and 100 + 100 = 200.
            Assert.Equal("2026-01-01|2026-02-28|200", rows.Rows[2]["BeginNum"] + "|" + rows.Rows[2]["EndNum"] + "|" + rows.Rows[2]["TotalAmount"]);
            // due sums every DueAmount: 30 + 45 + 15 + 100 + 100 = 290.
            Assert.Equal(290, due);

            // continuous shared-usage lines: one line from the first start degree to the last end degree
            DataTable shares = report.CreDataTableTemp();
            report.CombRows(Lines("3;;;;StartDegree:10|EndDegree:20|ShareDosage:10|Price:0.8;8", "3;;;;StartDegree:20|EndDegree:35|ShareDosage:15|Price:0.8;12"),
                "1", "100101", "", "", ref shares, ref due, ref charge, ref late, ref waiv, "");
            Assert.Equal(1, shares.Rows.Count);
            // Amount is ShareDosage 10 + 15 = 25, and the total is 8 + 12 = 20; due keeps
            // accumulating because it is passed by ref.
            Assert.Equal("10|35|25|20", shares.Rows[0]["BeginNum"] + "|" + shares.Rows[0]["EndNum"] + "|" + shares.Rows[0]["Amount"] + "|" + shares.Rows[0]["TotalAmount"]);

            DataTable single = report.CreDataTableTemp();
            // With "0" nothing joins, so each of the five lines is a row and row 1 is W1's second
            // month alone.
            report.CombRows(detail, "0", "100101", "", "", ref single, ref due, ref charge, ref late, ref waiv, "");
            Assert.Equal(5, single.Rows.Count);
            Assert.Equal("120|150|30", single.Rows[1]["BeginNum"] + "|" + single.Rows[1]["EndNum"] + "|" + single.Rows[1]["Amount"]);
        }

        private static string Page(Report Report, DataTable Rows, int Page)
        {
            StringBuilder row = new StringBuilder(), command = new StringBuilder();
            // 10 is the number of slots per page and Page is zero-based. The dybh slots take
            // RoomSign, the temp table's first column, as the R values show.
            Report.GetPageRow(Rows, 2, Page, 10, ref row, ref command, "", "", "", "", "2026-03-05", "S1", 830m, 0, 0, 0, 0, 0, 0, 0, 0,
                "", "", "", "", "", "", "", "", "", 1, 0, 100101, "<pjh>No.$BillsSign$($Page$/$Multiples$)</pjh>", "<xxys>$SumDueAmount$</xxys>", "",
                new[] { "dybh" }, new[] { "RoomSign" }, true);
            return row.ToString();
        }

        [Fact]
        public void GetPageRowPutsTenLinesOnAPageAndTheTotalsOnTheLast()
        {
            Report report = new AnyReport();
            DataTable rows = report.CreDataTableTemp();
            for (int n = 1; n <= 12; n++)
            {
                rows.Rows.Add("R" + n);
            }

            string first = Page(report, rows, 0), last = Page(report, rows, 1);
            Assert.StartsWith("<ROW><pjh>No.S1(1/2)</pjh><dybh1>R1</dybh1>", first);
            Assert.Contains("<dybh10>R10</dybh10><xxys></xxys>", first);
            // $Page$ counts from 1 and $Multiples$ is the page count; on page two, slots 3 to 10
            // are written empty.
            Assert.StartsWith("<ROW><pjh>No.S1(2/2)</pjh><dybh1>R11</dybh1><dybh2>R12</dybh2><dybh3></dybh3>", last);
            // The 830 total appears only on the last page, printed as passed with no decimals.
            Assert.EndsWith("<dybh10></dybh10><xxys>830</xxys></ROW>", last);
        }
    }
}
