/*
 * Seeds material documents and club receipts and checks the XML text the report page returns for
 * them: line rows, two-decimal quantities and amounts, titles, the amount in words, approval
 * history and the columns each corporation adds or drops. Seed runs through the static field
 * Seeded, which Mt asserts, so the seed has run before any Mt call. Each receipt test inserts its
 * own receipt with InsertReceipt under a different id. Checks work on the raw XML through
 * substring, regex and counts of opening tags.
 */
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ReportSuper.Tests
{
    public class MaterialSheetTests
    {
        /// <summary>
        /// Writes two detail rows for document Doc, with ids Doc+1 and Doc+2. Book1 and Book2, each
        /// with its trailing comma, put an extra value before the quantity. For example, Lines(T,
        /// 7050, "8,", "5,") gives M1 with 8 then 10 and M2 with 5 then 4. The inserts are
        /// positional, so they follow the table's column order.
        /// </summary>
        private static string Lines(string Table, int Doc, string Book1 = "", string Book2 = "")
        {
            return "INSERT INTO " + Table + " VALUES('" + (Doc + 1) + "','" + Doc + "','M1','螺丝','五金'," + Book1 + "10,1.5,15);"
                + "INSERT INTO " + Table + " VALUES('" + (Doc + 2) + "','" + Doc + "','M2','灯管','电料'," + Book2 + "4,12.5,50);";
        }

        /// <summary>
        /// Reading Seeded in Mt forces this initializer to run once before the first Mt call.
        /// </summary>
        private static readonly bool Seeded = Seed();

        /// <summary>A storage, a checkout (M1 twice), an allocation and an inventory document, each with its approval record.</summary>
        private static bool Seed()
        {
            string sql = "INSERT INTO Tb_Mt_Storage VALUES('7020','RK7020',7020,'一号仓','华东五金','2026-03-02');"
                + Lines("Tb_Mt_StorageDetail", 7020)
                + "INSERT INTO Tb_Mt_CheckOut VALUES('7030','LL7030',7030,'一号仓','工程部','2026-03-04');"
                + Lines("Tb_Mt_CheckOutDetail", 7030)
                + "INSERT INTO Tb_Mt_CheckOutDetail VALUES('7033','7030','M1','螺丝','五金',2,1.5,3);"
                + "INSERT INTO Tb_Mt_Allocation VALUES('7040','DB7040',7040,'一号仓','二号仓','2026-03-05');"
                + Lines("Tb_Mt_AllocationDetail", 7040)
                + "INSERT INTO Tb_Mt_Inventory VALUES('7050','PD7050',7050,'一号仓','2026-03-06');"
                + Lines("Tb_Mt_InventoryDetail", 7050, "8,", "5,");
            // Adds one approval record for each of 7020, 7030, 7040 and 7050, with content "同意"
            // plus the id, so each document's sheet can be matched to its own record.
            for (int id = 7020; id <= 7050; id += 10)
            {
                sql += "INSERT INTO Tb_OAWorkFlow_WorkFlowNodeRecord VALUES(" + id + "," + id + ",'0015','审核','u1','王五','2026-03-07','同意" + id + "');";
            }
            Host.Exec(sql);
            return true;
        }

        /// <summary>
        /// The corporation name and organ name go on the query string; the titles checked below are
        /// built from them. ReportName is passed unescaped.
        /// </summary>
        private static string Data(string ReportName, int Corp, string Attribute)
        {
            return Host.Get("ReportDataCommon.aspx?ReportName=" + ReportName + "&LoginCorpID=" + Corp + "&LoginCorpName=" + HttpUtility.UrlEncode("物业公司")
                + "&LoginCurrentOrganName=" + HttpUtility.UrlEncode("体育中心") + "&Attribute=" + HttpUtility.UrlEncode("<Attribute>" + Attribute + "</Attribute>"));
        }

        /// <summary>
        /// The same number serves as document Id and as InstanceId, which ties the approval records
        /// to the document.
        /// </summary>
        private static string Mt(string ReportName, int Corp, int Id)
        {
            Assert.True(Seeded);
            return Data(ReportName, Corp, "<Id>" + Id + "</Id><InstanceId>" + Id + "</InstanceId>");
        }

        /// <summary>
        /// Amount is what gets spelled in words as CAmount; it does not come from the detail lines.
        /// 65 matches their sum when M2's line amount is 50 (15 + 50).
        /// </summary>
        private static string Receipt(string ReportName, int Corp, int Id, string Amount)
        {
            return Data(ReportName, Corp, "<ReceiptID>" + Id + "</ReceiptID><Title>单</Title><Amount>" + Amount + "</Amount>"
                + "<SupplierName>华东五金</SupplierName><PrintHistoryData>第1次打印</PrintHistoryData><CheckUserName>李四</CheckUserName>");
        }

        /// <summary>
        /// Counts only the exact opening tag "&lt;Node&gt;", so self-closing tags and tags with
        /// attributes are not counted.
        /// </summary>
        private static int Count(string Xml, string Node)
        {
            return Regex.Matches(Xml, "<" + Node + ">").Count;
        }

        /// <summary>
        /// Every seeded document's M2 line has quantity 4 and amount 50, so the two-decimal format
        /// can be checked on any of them.
        /// </summary>
        private static void HasLines(string Xml, int N)
        {
            Assert.Equal(N, Count(Xml, "row"));
            Assert.Contains("<Quantity>4.00</Quantity>", Xml);
            Assert.Contains("<Amount>50.00</Amount>", Xml);
        }

        private const string Detail = "(ReceiptDetailID, ReceiptID, MerchCode, MerchName, MerchTypeName, Quantity, Price, Amount)";

        /// <summary>
        /// Writes the receipt Id with lines Id+1 and Id+2. Amount2 sets M2's stored line amount,
        /// and "0" is used to see whether a layout recomputes it.
        /// </summary>
        private static void InsertReceipt(int Id, int Type, string Amount2)
        {
            Host.Exec("INSERT INTO Tb_Club_Receipt (ReceiptID, ReceiptSign, ReceiptDate, CommID, StoreID, OrganCode, DepCode, ReceiptType, SupplierName, IsDelete) VALUES(" + Id + ",'SN" + Id + "','2026-03-01',1,1,'01','0101'," + Type + ",'',0);"
                + "INSERT INTO Tb_Club_ReceiptDetail " + Detail + " VALUES(" + (Id + 1) + "," + Id + ",'M1','螺丝','五金',10,1.5,15);"
                + "INSERT INTO Tb_Club_ReceiptDetail " + Detail + " VALUES(" + (Id + 2) + "," + Id + ",'M2','灯管','电料',4,12.5," + Amount2 + ");");
        }

        [Fact]
        public void DocumentWithNoRowsGivesTheEmptyData()
        {
            // Receipt 7999 is never inserted, so the page returns an empty xml element.
            Assert.Equal("<xml />", Receipt("MaterialOut", 1000, 7999, "1"));
        }

        [Fact]
        public void InboundHasHeadLinesAmountInWordsAndChecker()
        {
            InsertReceipt(7100, 1, "50");
            string xml = Receipt("MaterialIn", 1329, 7100, "65");
            HasLines(xml, 2);
            Assert.Contains("<MerchName>灯管</MerchName>", xml);
            Assert.Contains("<ReceiptSign>SN7100</ReceiptSign>", xml);
            Assert.Contains("<ReportTitle>物业公司单</ReportTitle>", xml);
            // 65 is spelled out with its jiao and fen digits as zero.
            Assert.Contains("<CAmount>陆拾伍元零角零分</CAmount>", xml);
            Assert.Contains("<SupplierName>华东五金</SupplierName>", xml);
            Assert.Contains("<PrintHistoryData>第1次打印</PrintHistoryData><CheckUserName>李四</CheckUserName>", xml);
        }

        [Fact]
        public void OutboundHasLinesAmountInWordsAndTheCorporation()
        {
            InsertReceipt(7110, 2, "50");
            string xml = Receipt("MaterialOut", 1000, 7110, "65");
            HasLines(xml, 2);
            Assert.Contains("<ReceiptType>2</ReceiptType>", xml);
            Assert.Contains("<CAmount>陆拾伍元零角零分</CAmount>", xml);
            Assert.Contains("<OrganCorpName>物业公司</OrganCorpName>", xml);
        }

        [Theory]
        [InlineData("Storage", 1000, 7020, "物业公司-外购入库单")]
        [InlineData("CheckOut", 1000, 7030, "物业公司-领料单")]
        [InlineData("Allocation", 1000, 7040, "物业公司调拨单")]
        [InlineData("Inventory", 1000, 7050, "物业公司盘点单")]
        public void MtSheetHasHeadLinesAndApprovalHistory(string ReportName, int Corp, int Id, string Title)
        {
            string xml = Mt(ReportName, Corp, Id);
            HasLines(xml, ReportName == "CheckOut" ? 3 : 2);
            Assert.Contains("<MaterialName>灯管</MaterialName>", xml);
            Assert.Contains("<ReportTitle>" + Title + "</ReportTitle>", xml);
            // Matches the approver, then any text without "<", then "同意" and the document id, and
            // ends with a newline.
            Assert.Matches("<CheckHistoryData>王五 [^<]+ 同意" + Id + "\n</CheckHistoryData>", xml);
        }

        [Theory]
        [InlineData("MaterialIn", 1000, "10203.04", "壹万零仟贰佰零拾叁元零角肆分")]
        [InlineData("MaterialIn", 1556, "0.5", "零元伍角零分")]
        [InlineData("MaterialIn", 1559, "-12.3", "负壹拾贰元叁角零分")]
        [InlineData("MaterialOut", 1491, "1000000", "壹佰零拾零万零仟零佰零拾零元零角零分")]
        public void AmountInWordsSpellsEveryDigitWithItsUnit(string ReportName, int Corp, string Amount, string Words)
        {
            // 7200 + Corp % 100 gives receipts 7200, 7256, 7259 and 7291, one for each case.
            InsertReceipt(7200 + Corp % 100, 1, "50");
            Assert.Contains("<CAmount>" + Words + "</CAmount>", Receipt(ReportName, Corp, 7200 + Corp % 100, Amount));
        }

        [Fact]
        public void SportsCentreInboundRecomputesLineAmountsAndTitlesByOrgan()
        {
            InsertReceipt(7130, 1, "0");
            // With M2's stored amount 0, corporation 1000 shows that stored value as 0.00.
            Assert.Contains("<Amount>0.00</Amount>", Receipt("MaterialIn", 1000, 7130, "65"));
            string xml = Receipt("MaterialIn", 1559, 7130, "65");
            // Corporation 1559 recomputes each line from quantity × price, so 4 × 12.5 = 50 and 10
            // × 1.5 = 15, without the two-decimal format.
            Assert.Contains("<Amount>50</Amount>", xml);
            Assert.Contains("<Amount>15</Amount>", xml);
            Assert.Contains("<ReportTitle>体育中心单</ReportTitle>", xml);
        }

        [Fact]
        public void CorporationVariantsCarryTheirOwnColumns()
        {
            InsertReceipt(7140, 1, "50");
            string plain = Receipt("MaterialIn", 1491, 7140, "65");
            Assert.DoesNotContain("<PrintHistoryData>", plain);
            Assert.DoesNotContain("<CheckUserName>", Receipt("MaterialIn", 1556, 7140, "65"));
            Assert.DoesNotContain("<OrganCorpName>", Receipt("MaterialOut", 1293, 7140, "65"));
            Assert.Contains("<CheckUserName>李四</CheckUserName>", Receipt("MaterialOut", 1329, 7140, "65"));

            // Corporation 1329 gives four DepName tags for the three-line checkout; corporation
            // 1858 gives one.
            Assert.Equal(4, Count(Mt("CheckOut", 1329, 7030), "DepName"));
            Assert.Equal(1, Count(Mt("CheckOut", 1858, 7030), "DepName"));
            Assert.Contains("<ReportTitle>一号仓物资领用单</ReportTitle>", Mt("CheckOut", 1862, 7030));
            Assert.Contains("<ReportTitle>一号仓进仓单</ReportTitle>", Mt("Storage", 1862, 7020));
            Assert.Contains("<ReportTitle>物资调拨单</ReportTitle>", Mt("Allocation", 1862, 7040));
            string inventory = Mt("Inventory", 1862, 7050);
            // The inventory's profit and loss come from the quantity and the extra value: M1 has
            // 10 against 8, a profit of 2, and M2 has 4 against 5, a loss of 1.
            Assert.Matches("<ProfitQuantity>2(\\.00)?</ProfitQuantity><LossQuantity>0(\\.00)?</LossQuantity>", inventory);
            Assert.Matches("<ProfitQuantity>0(\\.00)?</ProfitQuantity><LossQuantity>1(\\.00)?</LossQuantity>", inventory);
            Assert.Contains("<ReportTitle>一号仓物资盘点单</ReportTitle>", inventory);
        }

        [Fact]
        public void CheckOutAccountMergesLinesOfOneMaterial()
        {
            // The two M1 lines of 7030 merge: quantity 10 + 2 = 12 and amount 15 + 3 = 18, leaving
            // two rows.
            string xml = Mt("CheckOutAccount", 1000, 7030);
            Assert.Equal(2, Count(xml, "row"));
            Assert.Matches("<MaterialName>螺丝</MaterialName><MaterialTypeName>五金</MaterialTypeName><Quantity>12(\\.00)?</Quantity><Amount>18(\\.00)?</Amount>", xml);
        }

        [Theory]
        [InlineData(1000)]
        [InlineData(1858)]
        public void AllocationHeadTotalsItsLines(int Corp)
        {
            string xml = Mt("Allocation", Corp, 7040);
            Assert.Contains("<InWareHouseName>二号仓</InWareHouseName>", xml);
            // The head totals the two lines: quantity 10 + 4 = 14 and amount 15 + 50 = 65.
            Assert.Matches("<TotalQuantity>14(\\.00)?</TotalQuantity><TotalAmount>65(\\.00)?</TotalAmount>", xml);
        }
    }
}
