/*
 * Seeds receipts in the 9000s spread over organisations, projects, departments and warehouses.
 * Some fall before the period, some on its first day or late on its last day, one after it, and
 * one is marked deleted. The tests then check opening, inbound, outbound and closing per grouping,
 * both through the report page and by calling TWMaterial directly. Both paths reduce to Stat,
 * which finds the row matching a set of column values and renders it as four quantity/amount
 * pairs. The static constructor rewrites the seed before the first test, and every test reads the
 * same rows.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using BusinessRule;
using Xunit;

namespace ReportSuper.Tests
{
    /// <summary>
    /// Material in/out statistics over 2025-03-01 .. 2025-03-31. Organisation 9001 (project 9001, warehouse 9001) and
    /// 9002 with its sub-organisation 900201 (warehouse 9002); M9001 and M9002 are of type T91, M9003 of T92.
    /// </summary>
    public class MaterialStatTests
    {
        /// <summary>
        /// Period and Fees carry the same range under the two sets of element names that different
        /// reports read; Fees also sends an empty MerchName.
        /// </summary>
        private const string Period = "<StartDate>2025-03-01</StartDate><EndDate>2025-03-31</EndDate>";
        private const string Fees = "<FeesStateDate>2025-03-01</FeesStateDate><FeesEndDate>2025-03-31</FeesEndDate><MerchName></MerchName>";

        /// <summary>
        /// Deletes the whole id range before inserting, so a rerun starts from identical rows.
        /// ReceiptType 1 counts as inbound and 2 as outbound in every expected value below. Receipt
        /// 9008 (IsDelete 1, quantity 100) appears in no total.
        /// </summary>
        static MaterialStatTests()
        {
            Host.Exec("DELETE FROM Tb_Club_ReceiptDetail WHERE ReceiptDetailID BETWEEN 9000 AND 9999;"
                + "DELETE FROM Tb_Club_Receipt WHERE ReceiptID BETWEEN 9000 AND 9999;"
                + "DELETE FROM Tb_HSPR_Community WHERE CommID BETWEEN 9000 AND 9999;"
                + "DELETE FROM Tb_System_Organ WHERE OrganCode LIKE '900%';DELETE FROM Tb_System_Depart WHERE DepCode LIKE '900%';"
                + "DELETE FROM Tb_Club_WareHouse WHERE WareHouseID BETWEEN 9000 AND 9999;"
                + "INSERT INTO Tb_HSPR_Community (CommID, CommName, CorpID) VALUES (9001, '项目A', 1000), (9002, '项目B', 1000), (9003, '项目C', 1000);"
                + "INSERT INTO Tb_System_Organ (OrganCode, OrganName) VALUES ('9001', '机构A'), ('9002', '机构B'), ('900201', '机构B1');"
                + "INSERT INTO Tb_System_Depart (DepCode, DepName) VALUES ('9001', '工程部'), ('9002', '保洁部'), ('9003', '客服部');"
                + "INSERT INTO Tb_Club_WareHouse (WareHouseID, WareHouseName) VALUES (9001, '仓库A'), (9002, '仓库B');"
                + "INSERT INTO Tb_Club_Receipt (ReceiptID, ReceiptDate, CommID, StoreID, OrganCode, DepCode, ReceiptType, PurposeCode, IsDelete) VALUES "
                + "(9001, '2025-02-10 00:00:00', 9001, 9001, '9001', '9001', 1, '', 0), (9002, '2025-03-01', 9001, 9001, '9001', '9001', 1, '', 0),"
                + "(9003, '2025-03-31 16:00:00', 9001, 9001, '9001', '9002', 2, 'P9', 0), (9004, '2025-04-01 00:00:00', 9001, 9001, '9001', '9001', 2, '', 0),"
                + "(9005, '2025-03-15 00:00:00', 9002, 9002, '9002', '9003', 1, '', 0), (9006, '2025-03-20 00:00:00', 9002, 9002, '9002', '9003', 2, 'P9', 0),"
                + "(9007, '2025-02-20 00:00:00', 9003, 9002, '900201', '9003', 1, '', 0), (9008, '2025-03-10 00:00:00', 9001, 9001, '9001', '9001', 1, '', 1);"
                + "INSERT INTO Tb_Club_ReceiptDetail (ReceiptDetailID, ReceiptID, MerchCode, MerchName, MerchTypeCode, MerchTypeName, Quantity, Price, Amount) VALUES "
                + "(9001, 9001, 'M9001', '灯泡', 'T91', '五金', 10, 2, 20), (9002, 9002, 'M9001', '灯泡', 'T91', '五金', 5, 2, 10),"
                + "(9003, 9002, 'M9002', '螺丝', 'T91', '五金', 8, 3, 24), (9004, 9003, 'M9001', '灯泡', 'T91', '五金', 4, 2, 8),"
                + "(9005, 9004, 'M9001', '灯泡', 'T91', '五金', 3, 2, 6), (9006, 9005, 'M9002', '螺丝', 'T91', '五金', 6, 6.4, 38.40),"
                + "(9007, 9006, 'M9002', '螺丝', 'T91', '五金', 2, 6.4, 12.80), (9008, 9007, 'M9003', '拖把', 'T92', '清洁', 7, 1, 7),"
                + "(9009, 9008, 'M9001', '灯泡', 'T91', '五金', 100, 2, 200)");
        }

        /// <summary>
        /// Query is appended to the address unescaped after the Attribute; the result is the row
        /// children of the root.
        /// </summary>
        private static XElement[] Get(string ReportName, string Attribute, string Query = "")
        {
            string xml = Host.Get("ReportDataCommon.aspx?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute="
                + HttpUtility.UrlEncode("<Attribute>" + Attribute + "</Attribute>") + Query);
            return XDocument.Parse(xml).Root.Elements("row").ToArray();
        }

        /// <summary>"opening in out closing" as quantity/amount of the row whose columns hold the values (Col=Value;...)</summary>
        private static string Stat(XElement[] Rows, string Keys)
        {
            // Adapts each XML row to a column-name lookup; a missing element reads as null.
            return Stat(Rows.Select(r => (Func<string, string>)(c => (string)r.Element(c))), Keys);
        }

        private static string Stat(DataTable Rows, string Keys)
        {
            // Adapts each DataTable row the same way, so direct TWMaterial results are checked
            // with the same key syntax.
            return Stat(Rows.Rows.Cast<DataRow>().Select(r => (Func<string, string>)(c => r[c].ToString())), Keys);
        }

        private static string Stat(System.Collections.Generic.IEnumerable<Func<string, string>> Rows, string Keys)
        {
            // Picks the first row where every "Col=Value" pair in Keys matches exactly, or null
            // when none does.
            Func<string, string> row = Rows.FirstOrDefault(r => Keys.Split(';').All(k => r(k.Split('=')[0]) == k.Split('=')[1]));
            // every digit that the amount has: 38.40 - 12.80 must show 25.6, not a float's 25.599999999999998
            Func<string, string> num = c => decimal.Parse(string.IsNullOrEmpty(row(c)) ? "0" : row(c), CultureInfo.InvariantCulture).ToString("0.###############");
            // Renders Begin, In, Out and End in that order, for example "10/20 5/10 4/8 11/22",
            // and returns null for a missing row so the assertion shows it.
            return row == null ? null : string.Join(" ", new[] { "Begin", "In", "Out", "End" }.Select(n => num(n + "Quantity") + "/" + num(n + "Amount")));
        }

        [Fact]
        public void MaterialStatOrganGivesPerOrganisationAndMaterial()
        {
            XElement[] rows = Get("MaterialStatOrgan", "<OrganCodes>9001,9002</OrganCodes><CommIDs></CommIDs>" + Fees + "<nIsInOut>0</nIsInOut>");
            Assert.Equal(4, rows.Length);
            // Warehouse 9001, M9001: opening 10/20 from the receipt before the period, in 5/10 on
            // its first day, out 4/8 late on its last day, and the later receipt ignored. Closing
            // is 10 + 5 − 4 = 11 and 20 + 10 − 8 = 22.
            Assert.Equal("10/20 5/10 4/8 11/22", Stat(rows, "OrganCode=9001;MerchCode=M9001;OrganName=机构A"));
            Assert.Equal("0/0 8/24 0/0 8/24", Stat(rows, "OrganCode=9001;MerchCode=M9002"));
            // Receipt 9005 brings in 6/38.40 and 9006 takes out 2/12.80, closing at 4/25.6.
            Assert.Equal("0/0 6/38.4 2/12.8 4/25.6", Stat(rows, "OrganCode=9002;MerchCode=M9002"));
            // Sub-organisation 900201 gets its own row, with its earlier 7/7 as opening.
            Assert.Equal("7/7 0/0 0/0 7/7", Stat(rows, "OrganCode=900201;MerchCode=M9003"));
        }

        [Fact]
        public void MaterialStatOrgan1GivesPerProjectWithTheConditions()
        {
            XElement[] rows = Get("MaterialStatOrgan1", "<OrganCodes>9001</OrganCodes><CommIDs>9001</CommIDs>" + Fees + "<nIsInOut>1</nIsInOut>",
                "&CommNames=" + HttpUtility.UrlEncode("项目A") + "&StartDate=2025-03-01&EndDate=2025-03-31");
            // Project 9001 yields M9001 and M9002, giving two rows.
            Assert.Equal(2, rows.Length);
            Assert.Equal("10/20 5/10 4/8 11/22", Stat(rows, "CommName=项目A;MerchCode=M9001"));
        }

        [Fact]
        public void MaterialStatOrgan2SumsMaterialTypes()
        {
            XElement[] rows = Get("MaterialStatOrgan2", "<OrganCodes>9001</OrganCodes><CommIDs></CommIDs>" + Fees + "<nIsInOut>0</nIsInOut>",
                "&CommNames=A&StartDate=2025-03-01&EndDate=2025-03-31");
            Assert.Single(rows);
            // Type T91 for organisation 9001 adds both materials: in 5/10 + 8/24 = 13/34, closing
            // 10 + 13 − 4 = 19 and 20 + 34 − 8 = 46.
            Assert.Equal("10/20 13/34 4/8 19/46", Stat(rows, "OrganCode=9001;MerchTypeName=五金"));
        }

        [Fact]
        public void MaterialStateOrganDepartGivesPerDepartment()
        {
            XElement[] rows = Get("MaterialStateOrganDepart", "<OrganCodes>9001</OrganCodes><CommIDs></CommIDs>" + Fees + "<nIsInOut>0</nIsInOut>");
            Assert.Equal(3, rows.Length);
            // Department 9001 received and department 9002 issued, so each department's row shows
            // only its own movement.
            Assert.Equal("10/20 5/10 0/0 15/30", Stat(rows, "DepName=工程部;MerchCode=M9001"));
            // Department 9002 has only the outbound 4/8, so its closing goes negative.
            Assert.Equal("0/0 0/0 4/8 -4/-8", Stat(rows, "DepName=保洁部;MerchCode=M9001"));
        }

        [Fact]
        public void StoreStatisticsCommIDsGivesPerOrganisationAndWarehouse()
        {
            // Both corporations must give the same rows for organisation 9002.
            foreach (string corp in new[] { "1000", "1491" })
            {
                XElement[] rows = Get("StoreStatisticsCommIDs", "<OrganCodes>9002</OrganCodes><CommIDs></CommIDs>" + Fees + "<nIsInOut>0</nIsInOut>", "&LoginCorpID=" + corp);
                Assert.Equal(2, rows.Length);
                Assert.Equal("0/0 6/38.4 2/12.8 4/25.6", Stat(rows, "OrganCode=9002;WareHouseName=仓库B;MerchCode=M9002"));
            }
        }

        [Fact]
        public void StoreStat2GivesPerWarehouseOfTheOrganisation()
        {
            XElement[] rows = Get("StoreStat2", "<LoginOrganCorp>9002</LoginOrganCorp><LoginCommID></LoginCommID>" + Period + "<WarehouseID>9002</WarehouseID>");
            Assert.Equal(2, rows.Length);
            // Warehouse 9002 under organisation 9002 also counts receipt 9007 of sub-organisation
            // 900201, as opening 7/7 for M9003.
            Assert.Equal("7/7 0/0 0/0 7/7", Stat(rows, "WareHouseID=9002;MerchCode=M9003"));
        }

        [Fact]
        public void StoreStat3ByTypeAndStoreStat31ByMaterial()
        {
            string attr = "<OrganCodes>9001,9002</OrganCodes><CommIDs></CommIDs>" + Period + "<WarehouseID>9001</WarehouseID><MerchTypeCode>T9</MerchTypeCode>";
            string query = "&MerchTypeName=A&CommName=B";
            // MerchTypeCode "T9" matches T91 here, and warehouse 9001 holds only T91, so one type
            // row results.
            XElement[] rows = Get("StoreStat3", attr + "<SelType>1</SelType>", query);
            Assert.Single(rows);
            Assert.Equal("10/20 13/34 4/8 19/46", Stat(rows, "WareHouseName=仓库A;MerchTypeCode=T91"));
            rows = Get("StoreStat31", attr + "<SelType>2</SelType>", query);
            Assert.Equal(2, rows.Length);
            Assert.Equal("0/0 8/24 0/0 8/24", Stat(rows, "WareHouseName=仓库A;MerchCode=M9002"));
        }

        [Fact]
        public void MaterialDetailGatherByProjectOrOrganisationPerDepartment()
        {
            string attr = Period + "<WarehouseID></WarehouseID><MerchName></MerchName><TypeCode></TypeCode><OprType></OprType><DepCodeLevel></DepCodeLevel><PurposeCode></PurposeCode>";
            XElement[] rows = Get("物资入出库明细统计表", attr + "<Type>Comm</Type><LoginCommID>9001</LoginCommID><LoginOrganCorp></LoginOrganCorp>");
            Assert.Equal(3, rows.Length);
            // Project 9001 gives three department and material rows; receipt 9003 belongs to
            // department 9002.
            Assert.Equal("0/0 0/0 4/8 -4/-8", Stat(rows, "DepCode=9002;MerchCode=M9001"));
            rows = Get("物资入出库明细统计表", attr + "<Type>Organ</Type><LoginCommID></LoginCommID><LoginOrganCorp>9002</LoginOrganCorp>");
            Assert.Equal(2, rows.Length);
            // Organisation 9002 includes 900201, giving rows for M9002 and M9003, both in
            // department 9003.
            Assert.Equal("0/0 6/38.4 2/12.8 4/25.6", Stat(rows, "DepName=客服部;MerchCode=M9002"));
        }

        [Fact]
        public void OrganStoreStatGivesTheStockOfAllDates()
        {
            XElement[] rows = Get("OrganStoreStat", "<TypeCode>T91</TypeCode><MerchName></MerchName><WarehouseID>9001</WarehouseID><MaxCount>8</MaxCount><MinCount></MinCount>");
            // Counts all dates, so stock is in minus out: M9001 has 15 − 7 = 8 and 30 − 14 = 16. A
            // MaxCount of 8 keeps both materials at 8.
            Assert.Equal(new[] { "M9001 8.00 16.00", "M9002 8.00 24.00" }, rows.Select(r => r.Element("MerchCode").Value + " "
                + decimal.Parse(r.Element("StoreQuantity").Value).ToString("0.00") + " " + decimal.Parse(r.Element("StoreAmount").Value).ToString("0.00")));
            //仓库B: M9002 存 4, M9003 存 7; 最大数量是上限, 最小数量是下限
            Func<string, string> codes = (count) => string.Join(" ", Get("OrganStoreStat", "<TypeCode></TypeCode><MerchName></MerchName><WarehouseID>9002</WarehouseID>"
                + count).Select(r => r.Element("MerchCode").Value));
            // MaxCount 5 keeps M9002 at 4; MinCount 5 keeps M9003 at 7.
            Assert.Equal("M9002", codes("<MaxCount>5</MaxCount><MinCount></MinCount>"));
            Assert.Equal("M9003", codes("<MaxCount></MaxCount><MinCount>5</MinCount>"));
        }

        [Fact]
        public void MaterialStatComprehensiveGivesTheWarehouse()
        {
            XElement[] rows = Get("MaterialStatComprehensive", "<WareHouseID>9001</WareHouseID><WareHouseName>仓库A</WareHouseName>" + Period);
            Assert.Equal(2, rows.Length);
            // Warehouse 9001 holds M9001 and M9002, giving two rows.
            Assert.Equal("10/20 5/10 4/8 11/22", Stat(rows, "MerchCode=M9001"));
        }

        [Fact]
        public void PeriodRunsFromStartDateToTheEndOfEndDate()
        {
            TWMaterial rule = new TWMaterial(Host.ConnStr);
            // Starting a day late moves the first-day receipt into the opening (15/30), and ending
            // a day early drops the late outbound.
            Assert.Equal("15/30 0/0 0/0 15/30", Stat(rule.Club_StoreStat2("", "", "2025-03-02", "2025-03-30", "9001"), "MerchCode=M9001"));
            // An end time of 23:59:59 includes the outbound made late on the last day.
            Assert.Equal("10/20 5/10 4/8 11/22", Stat(rule.Club_StoreStat2("", "", "2025-03-01", "2025-03-31 23:59:59", "9001"), "MerchCode=M9001"));
            // An empty end date includes the later outbound as well: 4 + 3 = 7 out, closing 8/16.
            Assert.Equal("10/20 5/10 7/14 8/16", Stat(rule.Club_StoreStat2("", "", "2025-03-01", "", "9001"), "MerchCode=M9001"));
        }

        [Fact]
        public void OrganisationsTakeTheirSubOrganisationsAndProjectsNarrowThem()
        {
            TWMaterial rule = new TWMaterial(Host.ConnStr);
            // A quoted organ code yields 9002 followed by its sub-organisation 900201.
            DataTable all = rule.Club_Receipt_StoreStaticsOrganCommIDs("'9002'", "", "2025-03-01", "2025-03-31", "", 0);
            Assert.Equal(new[] { "9002", "900201" }, all.Rows.Cast<DataRow>().Select(r => r["OrganCode"].ToString()));
            // With the last argument 1 instead of 0, the same organisation yields one row.
            Assert.Single(rule.Club_Receipt_StoreStaticsOrganCommIDs("9002", "", "2025-03-01", "2025-03-31", "", 1).Rows);
            // The project list "9003, 9004" (with a space) and the name filter "拖" narrow the
            // result to M9003 of 900201.
            DataTable comm = rule.Club_Receipt_StoreStaticsOrganCommIDs("9002", "9003, 9004", "2025-03-01", "2025-03-31", "拖", 0);
            Assert.Equal("7/7 0/0 0/0 7/7", Stat(comm, "OrganCode=900201;MerchCode=M9003"));
            Assert.Single(comm.Rows);
        }

        [Fact]
        public void DepartmentStatisticsFilterOnOperationDepartmentAndPurpose()
        {
            TWMaterial rule = new TWMaterial(Host.ConnStr);
            // Only receipt 9003 matches: outbound, department 9002, purpose P9, type under T9 and
            // warehouse 9001. It gives the single row −4/−8.
            DataTable dt = rule.Club_Receipt_StoreStatics3("9001", "2025-03-01", "2025-03-31", "9001", "", "T9", "2", "900", "P9");
            Assert.Single(dt.Rows);
            Assert.Equal("0/0 0/0 4/8 -4/-8", Stat(dt, "DepCode=9002;MerchCode=M9001"));
            // Inbound for department 9001 in the period is receipt 9002, with its two lines.
            Assert.Equal(2, rule.Club_Receipt_StoreStatics3("9001", "2025-03-01", "2025-03-31", "", "", "", "1", "9001", "").Rows.Count);
        }

        [Fact]
        public void StoreOrganPagesTheStock()
        {
            int counts, pageCount;
            // Warehouse 9001 stocks two materials; with 2 and 1 as the last arguments, the result
            // is count 2, two pages and one row, M9002.
            DataTable dt = new TWMaterial(Host.ConnStr).Club_StoreOrgan_CutPage(out counts, out pageCount, " And WareHouseID= '9001'", 2, 1);
            Assert.Equal(new[] { 2, 2, 1 }, new[] { counts, pageCount, dt.Rows.Count });
            Assert.Equal("M9002", dt.Rows[0]["MerchCode"]);
        }
    }
}
