/*
 * Seeds finance tables and reads report data from the data page. Rows parses the reply into one
 * column→text dictionary per <row> or <_grparam> element. Attr wraps a fragment as an encoded
 * Attribute parameter, and Dec parses amounts. Each test checks which seeded rows a report keeps
 * and the sums it gives.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Xunit;

namespace ReportSuper.Tests
{
    public class FinanceTests
    {
        /// <summary>The data page's rows (or _grparam) for the report, each as column -> text.</summary>
        private static List<Dictionary<string, string>> Rows(string Query, string Node = "row")
        {
            // The reply must be a single XML document. Duplicate child names within one element
            // would make ToDictionary throw.
            XElement root = XElement.Parse(Host.Get("ReportDataCommon.aspx?" + Query));
            return root.Elements(Node).Select(r => r.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)).ToList();
        }

        private static string Attr(string Xml)
        {
            return "&Attribute=" + HttpUtility.UrlEncode("<Attribute>" + Xml + "</Attribute>");
        }

        private static decimal Dec(Dictionary<string, string> Row, string Column)
        {
            // Invariant culture keeps "." as the decimal point whatever the culture of the test
            // machine.
            return decimal.Parse(Row[Column], CultureInfo.InvariantCulture);
        }

        [Fact]
        public void FinanceManageSumsTheChosenCostsDueInThePeriod()
        {
            Host.Exec("INSERT INTO Tb_HSPR_Fees VALUES(12001,12601,1,1,'物业费','2026-02-10',100,60,10,0);"
                + "INSERT INTO Tb_HSPR_Fees VALUES(12002,12601,1,1,'物业费','2026-02-28 18:00:00',50,50,0,0);"
                + "INSERT INTO Tb_HSPR_Fees VALUES(12003,12601,1,1,'水费','2026-02-01',30,0,0,0);"
                + "INSERT INTO Tb_HSPR_Fees VALUES(12004,12601,1,1,'物业费','2026-03-01',70,0,0,0);"
                + "INSERT INTO Tb_HSPR_Fees VALUES(12005,12601,1,1,'物业费','2026-02-11',90,0,0,1);"
                + "INSERT INTO Tb_HSPR_Fees VALUES(12006,12601,1,1,'电费','2026-02-11',80,0,0,0);");
            // For 物业费, 12001 and 12002 fall in February (12002 at 18:00 on the end day still
            // counts). 12004 falls in March and 12005 is deleted; 电费 was not chosen.
            var rows = Rows("ReportName=FinanceManageReport" + Attr("<CostNames>物业费,水费</CostNames><StartDate>2026-02-01</StartDate><EndDate>2026-02-28</EndDate>"));
            Assert.Equal(2, rows.Count);
            Assert.Contains(rows, r => r["CostName"] == "水费");
            var fees = rows.Single(r => r["CostName"] == "物业费");
            // Due 100+50=150, paid 60+50=110, waived 10, and owed 150−110−10=30.
            Assert.Equal(new[] { 150m, 110m, 10m, 30m }, new[] { "DueAmount", "PaidAmount", "WaivAmount", "DebtsAmount" }.Select(c => Dec(fees, c)));
        }

        [Fact]
        public void RefundReportSetsRefundsAgainstTemporaryCharges()
        {
            Host.Exec("INSERT INTO Tb_HSPR_TempFeesDetail VALUES(12101,12601,'装修押金','2026-04-02',1,2000,0);"
                + "INSERT INTO Tb_HSPR_TempFeesDetail VALUES(12102,12601,'装修押金','2026-04-20',2,1500,0);"
                + "INSERT INTO Tb_HSPR_TempFeesDetail VALUES(12103,12601,'装修押金','2026-05-20',2,500,0);");
            // The charge of 2000 and the April refund of 1500 fall in the period; the May refund
            // does not. The balance is 2000−1500=500.
            var row = Rows("ReportName=RefundReport" + Attr("<CostNames></CostNames><StartDate>2026-04-01</StartDate><EndDate>2026-04-30</EndDate>")).Single();
            Assert.Equal(new[] { 2000m, 1500m, 500m }, new[] { "ChargeAmount", "RefundAmount", "BalanceAmount" }.Select(c => Dec(row, c)));
        }

        [Fact]
        public void CostExpensePutsEachMonthInItsColumnWithRowAndGrandTotals()
        {
            Host.Exec("INSERT INTO Tb_CM_CostExpense VALUES(12201,12602,'一区','维修费','2025-01-05',100,0);"
                + "INSERT INTO Tb_CM_CostExpense VALUES(12202,12602,'一区','维修费','2025-01-25',50,0);"
                + "INSERT INTO Tb_CM_CostExpense VALUES(12203,12602,'一区','维修费','2025-03-01',20,0);"
                + "INSERT INTO Tb_CM_CostExpense VALUES(12204,12602,'一区','绿化费','2025-02-01',10,0);"
                + "INSERT INTO Tb_CM_CostExpense VALUES(12205,12602,'一区','维修费','2025-02-01',99,1);"
                + "INSERT INTO Tb_CM_CostExpense VALUES(12206,12602,'一区','维修费','2024-12-01',99,0);");
            // Expected rows: 维修费, 绿化费 and the 总计 row. The deleted 12205 and the 2024 record 12206
            // are ignored.
            var rows = Rows("ReportName=CostExpenseStatistics" + Attr("<Year>2025</Year><CommId>12602</CommId>"));
            Assert.Equal(3, rows.Count);
            var repair = rows.Single(r => r.ContainsKey("CostType") && r["CostType"] == "维修费");
            // For 维修费: January 100+50=150, February 0, March 20, total 170.
            Assert.Equal(new[] { 150m, 0m, 20m, 170m }, new[] { "January", "February", "March", "Total" }.Select(c => Dec(repair, c)));
            Assert.Equal("总计", rows[2]["CommName"]);
            // Grand totals: January 150, February 10, total 180.
            Assert.Equal(new[] { 150m, 10m, 180m }, new[] { "January", "February", "Total" }.Select(c => Dec(rows[2], c)));
        }

        [Fact]
        public void PaymentPlansFilterOnTheContractNumberAndSubtotalEachProject()
        {
            Host.Exec("INSERT INTO Tb_HSPR_Community VALUES(12611,'甲项目',1000);INSERT INTO Tb_HSPR_Community VALUES(12612,'乙项目',1000);"
                + "INSERT INTO Tb_CM_PlanCharge VALUES(12301,12611,'01','HT-1','保洁合同','2026-01','2026-02',100,40,30,20,10,5,0,0);"
                + "INSERT INTO Tb_CM_PlanCharge VALUES(12302,12611,'01','HT-2','保安合同','2026-01','2026-02',200,0,50,0,0,0,0,0);"
                + "INSERT INTO Tb_CM_PlanCharge VALUES(12303,12612,'01','','零星采购','2026-01','2026-02',0,0,70,70,0,0,0,0);"
                + "INSERT INTO Tb_CM_PlanCharge VALUES(12304,12612,'01','HT-3','维保合同','2026-01','2026-02',300,0,0,0,0,0,0,1);");
            // This report takes its parameters from PaymentPlanStatistics_Attribute with an <A>
            // root, and no Attribute is sent.
            string query = "ReportName=PaymentPlanStatistics&PaymentPlanStatistics_Attribute=";
            // ContractNo1=1 keeps plans that have a contract number. That leaves 12301 and 12302
            // of 甲项目; 12303 has none and 12304 is deleted.
            var with = Rows(query + HttpUtility.UrlEncode("<A><CommId>12611,12612</CommId><ContractNo1>1</ContractNo1></A>"));
            Assert.Equal(new[] { "甲项目", "甲项目", "甲项目_小计", "总计" }, with.Select(r => r["CommName"]));
            // Subtotal: contract money 100+200=300, pay money 30+50=80.
            Assert.Equal(new[] { 300m, 80m }, new[] { "ContractMoney", "PayMoney" }.Select(c => Dec(with[2], c)));
            Assert.Equal("有", with[0]["ContractNoOrYes"]);
            // ContractNo1=0 plus the name filter 零星 leaves only 12303, which has no contract
            // number, so the row shows 无.
            var without = Rows(query + HttpUtility.UrlEncode("<A><CommId>12611,12612</CommId><ContractNo1>0</ContractNo1><ContractName>零星</ContractName></A>"));
            Assert.Equal(new[] { "乙项目", "乙项目_小计", "总计" }, without.Select(r => r["CommName"]));
            Assert.Equal("无", without[0]["ContractNoOrYes"]);
        }

        [Fact]
        public void ContractChargesAreSummedPerContractWithinTheChosenCostAndPeriod()
        {
            Host.Exec("INSERT INTO Tb_CS_ContractCharge VALUES(12401,'HT-12401','商铺租赁','甲公司',1,'租金','其他业务收入','2026-01-01','2026-12-31',1000,600,0);"
                + "INSERT INTO Tb_CS_ContractCharge VALUES(12402,'HT-12401','商铺租赁','甲公司',1,'租金','其他业务收入','2026-01-01','2026-12-31',500,500,0);"
                + "INSERT INTO Tb_CS_ContractCharge VALUES(12403,'HT-12401','商铺租赁','甲公司',1,'能耗费','其他业务收入','2026-01-01','2026-12-31',80,0,0);"
                + "INSERT INTO Tb_CS_ContractCharge VALUES(12404,'HT-12402','广告位','乙公司',1,'租金','其他业务收入','2027-01-01','2027-12-31',900,0,0);"
                + "INSERT INTO Tb_CS_ContractCharge VALUES(12405,'HT-12403','仓库','丙公司',1,'租金','其他业务收入','2026-01-01','2026-12-31',700,0,1);");
            // Only 租金 in 2026 is chosen. 能耗费, HT-12402 (dated 2027) and the deleted HT-12403 drop
            // out.
            var row = Rows("ReportName=ReportContractChargeStatistics" + Attr("<StatisticsType>合同</StatisticsType><CompanyType>1</CompanyType>"
                + "<CastName>租金</CastName><SubjectName></SubjectName><ContractBegin>2026-01-01</ContractBegin><ContractEnd>2026-12-31</ContractEnd>")).Single();
            Assert.Equal("HT-12401", row["ContractNo"]);
            // Charge 1000+500=1500, paid 600+500=1100, owed 400.
            Assert.Equal(new[] { 1500m, 1100m, 400m }, new[] { "ChargeAmount", "PaidAmount", "DebtsAmount" }.Select(c => Dec(row, c)));
        }

        [Fact]
        public void FeesRefundCollectIsTheLoginUsersRowsUnderTheirCommunitysName()
        {
            Host.Exec("INSERT INTO Tb_HSPR_Community VALUES(12604,'丙项目',1000);"
                + "INSERT INTO Tb_HSPR_RefundCollectReport VALUES(12701,12604,'fin12701','2026-06-01','2026-06-30','物业费',300);"
                + "INSERT INTO Tb_HSPR_RefundCollectReport VALUES(12702,12604,'fin12702','2026-06-01','2026-06-30','物业费',200);");
            // The data page stores LoginCommID and UserCode in Session, so only fin12701's row
            // 12701 is returned.
            string query = "ReportName=FeesRefundCollectReport&LoginCommID=12604&UserCode=fin12701" + Attr("<CommID>12604</CommID>");
            Assert.Equal(300m, Dec(Rows(query).Single(), "Amount"));
            var param = Rows(query, "_grparam").Single();
            // CommName comes from Tb_HSPR_Community, and the dates come from the report row.
            Assert.Equal(new[] { "丙项目", "2026-06-01", "2026-06-30" }, new[] { "CommName", "BeginDate", "EndDate" }.Select(c => param[c]));
        }

        [Fact]
        public void OffsetListTakesTheCallersFilter()
        {
            Host.Exec("INSERT INTO Tb_HSPR_OffsetWaivDetail VALUES(12501,12603,1,'张三','1-101','物业费','2026-05-01',120,0,0);"
                + "INSERT INTO Tb_HSPR_OffsetWaivDetail VALUES(12502,12603,2,'李四','1-102','物业费','2026-05-01',80,0,1);");
            // strSQL is sent as its own parameter, and its IsDelete = 0 condition removes 李四's
            // row.
            var rows = Rows("ReportName=预交冲抵查询客户分组列表" + Attr("<CommID>12603</CommID>")
                + "&strSQL=" + HttpUtility.UrlEncode(" and CommID = 12603 and IsDelete = 0"));
            Assert.Equal("张三", rows.Single()["CustName"]);
        }
    }
}
