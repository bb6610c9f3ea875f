/*
 * Checks the purchase reports against rows that the static constructor seeds once. These are the
 * application sheet, plan detail and statistics, and order detail, statistics, supplier goods and
 * distribution. Data wraps the given fields in an Attribute element and requests ReportDataCommon.
 * Orders builds the order filter for the seeded warehouse. Nums pulls every value of one node as
 * sorted decimals, so checks do not depend on row order. Expected figures are worked out from the
 * seeded quantities and prices.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ReportSuper.Tests
{
    public class PurchaseTests
    {
        //采购申请单、采购计划(三行，两行同物资同价)、两家供方的采购订单(8303 在日期段外)、申购单
        static PurchaseTests()
        {
            // A static constructor runs once before the class is first used, so every test here
            // reads the same rows and none of them changes them.
            Host.Exec("INSERT INTO Tb_Mt_Purchase VALUES('8001','CG-8001','2026-03-02','一号仓','工程部','张三',8001,'','顺达建材');"
                + "INSERT INTO Tb_Mt_PurchaseDetail VALUES('8001','8001','水泥','P.O42.5','袋',2,12.5,'');"
                + "INSERT INTO Tb_Mt_PurchaseDetail VALUES('8002','8001','沙子','中砂','方',3,4,'');"
                + "INSERT INTO Tb_OAWorkFlow_WorkFlowNodeRecord VALUES(8001,8001,'0015','部门审核','u8001','李四','2026-03-03','同意采购');"
                + "INSERT INTO Tb_Mt_PurchasePlan VALUES('8101','JH-8101','四月计划','2026-04-01','行政部','王五',8101,'');"
                + "INSERT INTO Tb_Mt_PurchasePlanDetail VALUES('8101','8101','行政部','A4纸','70g','箱',2,20,'');"
                + "INSERT INTO Tb_Mt_PurchasePlanDetail VALUES('8102','8101','工程部','A4纸','70g','箱',3,20,'');"
                + "INSERT INTO Tb_Mt_PurchasePlanDetail VALUES('8103','8101','工程部','墨盒','黑','个',1,150,'');"
                + "INSERT INTO Tb_OAWorkFlow_WorkFlowNodeRecord VALUES(8101,8101,'0015','总经理审批','u8101','赵六','2026-04-02','批准');"
                + "INSERT INTO Tb_Mt_PurchaseOrder VALUES('8301','PO-8301','2026-04-01','8300仓','甲供方','日常','询价');"
                + "INSERT INTO Tb_Mt_PurchaseOrder VALUES('8302','PO-8302','2026-04-30','8300仓','乙供方','日常','询价');"
                + "INSERT INTO Tb_Mt_PurchaseOrder VALUES('8303','PO-8303','2026-05-01','8300仓','甲供方','日常','询价');"
                + "INSERT INTO Tb_Mt_PurchaseOrderDetail VALUES('8301','8301','水泥','P.O42.5','袋',10,30);"
                + "INSERT INTO Tb_Mt_PurchaseOrderDetail VALUES('8302','8301','沙子','中砂','方',5,20);"
                + "INSERT INTO Tb_Mt_PurchaseOrderDetail VALUES('8303','8302','水泥','P.O42.5','袋',4,31);"
                + "INSERT INTO Tb_Mt_PurchaseOrderDetail VALUES('8304','8303','水泥','P.O42.5','袋',1,30);");
        }

        private static string Data(string Name, string Attribute, string More = "")
        {
            return Host.Get("ReportDataCommon.aspx?ReportName=" + HttpUtility.UrlEncode(Name)
                + "&Attribute=" + HttpUtility.UrlEncode("<Attribute>" + Attribute + "</Attribute>") + More);
        }

        /// <summary>
        /// The warehouse is fixed to the seeded one. Empty Start and End leave the dates unbounded,
        /// as the supplier-only test shows, and type, method and number are sent empty.
        /// </summary>
        private static string Orders(string Supplier, string Start, string End)
        {
            return "<WareHouseName>8300仓</WareHouseName><SupplierName>" + Supplier + "</SupplierName><PurchaseStartDate>" + Start
                + "</PurchaseStartDate><PurchaseEndDate>" + End + "</PurchaseEndDate><PurchaseType></PurchaseType><BuyMethod></BuyMethod><PurchaseNum></PurchaseNum>";
        }

        /// <summary>
        /// Values are parsed with the invariant culture and sorted ascending; an empty node would
        /// make decimal.Parse throw.
        /// </summary>
        private static decimal[] Nums(string Xml, string Node)
        {
            return Regex.Matches(Xml, "<" + Node + ">([^<]*)</" + Node + ">").Cast<Match>()
                .Select(m => decimal.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void PurchaseSheetHasHeadLinesAndApprovalHistory()
        {
            string xml = Data("Purchase", "<Id>8001</Id><InstanceId>8001</InstanceId>");
            Assert.Equal(new[] { 2m, 3m }, Nums(xml, "Quantity"));
            Assert.Equal(new[] { 4m, 12.5m }, Nums(xml, "Price"));
            // Amount is quantity times price per line: 2×12.5 = 25 and 3×4 = 12.
            Assert.Equal(new[] { 12m, 25m }, Nums(xml, "Amount"));
            Assert.Contains("<PurchaseNum>CG-8001</PurchaseNum>", xml);
            Assert.Matches("<CheckHistoryData>李四 [^<]+ 同意采购\\s*</CheckHistoryData>", xml);
            // With this LoginCorpID the reply carries the title 增购物品申请单 and the supplier name.
            xml = Data("Purchase", "<Id>8001</Id><InstanceId>8001</InstanceId>", "&LoginCorpID=1862");
            Assert.Contains("增购物品申请单", xml);
            Assert.Contains("<SupplierName>顺达建材</SupplierName>", xml);
            // An unknown Id still gets a reply, just without rows.
            Assert.DoesNotContain("<row>", Data("Purchase", "<Id>8999</Id><InstanceId>0</InstanceId>"));
        }

        [Fact]
        public void PlanDetailListsEveryLineWithApproval()
        {
            string xml = Data("PurchasePlanDetail", "<Id>8101</Id><InstanceId>8101</InstanceId>");
            // 40 = 2×20, 60 = 3×20 and 150 = 1×150; the two A4 lines from different departments
            // stay apart here.
            Assert.Equal(new[] { 40m, 60m, 150m }, Nums(xml, "Amount"));
            Assert.Contains("<PlanNum>JH-8101</PlanNum>", xml);
            Assert.Contains("赵六", xml);
        }

        [Fact]
        public void PlanStatSumsLinesOfOneMaterialAndTotalsThePlan()
        {
            string xml = Data("PurchasePlanStat", "<Id>8101</Id><InstanceId>8101</InstanceId>");
            // The two A4 lines merge across departments into 5 at 20, amount 100. The cartridge
            // stays 1 at 150, and the plan total is 250.
            Assert.Equal(new[] { 1m, 5m }, Nums(xml, "Quantity"));
            Assert.Equal(new[] { 100m, 150m }, Nums(xml, "Amount"));
            Assert.Equal(new[] { 250m }, Nums(xml, "TotalAmount"));
            Assert.Contains("批准", xml);
        }

        [Fact]
        public void OrderDetailTakesThePeriodWithItsLastDay()
        {
            string xml = Data("PurchaseOrderDetail", Orders("", "2026-04-01", "2026-04-30"));
            // The order dated on the end day is kept and the one a day later is dropped: 10×30 =
            // 300, 5×20 = 100 and 4×31 = 124.
            Assert.Equal(new[] { 100m, 124m, 300m }, Nums(xml, "Amount"));
        }

        [Fact]
        public void OrderStatTotalsEachSupplier()
        {
            string xml = Data("PurchaseOrderStat", Orders("", "2026-04-01", "2026-04-30"));
            // The first supplier's order totals 300 + 100 = 400 and the other's 124, each from a
            // single order.
            Assert.Equal(new[] { 124m, 400m }, Nums(xml, "Amount"));
            Assert.Equal(new[] { 1m, 1m }, Nums(xml, "OrderCount"));
            Assert.Contains("采购汇总表", xml);
        }

        [Fact]
        public void SupplierGoodsAndDistributionSumEachSuppliersMaterial()
        {
            foreach (string name in new[] { "PurchaseOrderSupplierGoods", "PurchaseOrderDistribution" })
            {
                // The end is one day later so the third order counts. The first supplier's cement
                // sums to 10 + 1 = 11 at 30 = 330, while the other supplier's cement stays
                // separate at 4 and 124.
                string xml = Data(name, Orders("", "2026-04-01", "2026-05-01"));
                Assert.Equal(new[] { 100m, 124m, 330m }, Nums(xml, "Amount"));
                Assert.Equal(new[] { 4m, 5m, 11m }, Nums(xml, "Quantity"));
            }
        }

        [Fact]
        public void OrderFiltersNarrowBySupplierAndAnEmptyMatchKeepsOnlyTheHead()
        {
            // With no dates every order of the first supplier counts: 300 + 100 + 30 = 430.
            Assert.Equal(new[] { 430m }, Nums(Data("PurchaseOrderStat", Orders("甲供方", "", "")), "Amount"));
            // A supplier with no orders yields no rows, but the head still echoes the filter.
            string xml = Data("PurchaseOrderDetail", Orders("丙供方", "", ""));
            Assert.DoesNotContain("<row>", xml);
            Assert.Contains("<SupplierName>丙供方</SupplierName>", xml);
        }
    }
}
