/*
 * Seeds asset, equipment, space and patrol-point tables through Host.Exec. Each report is then
 * requested from the data page, and its XML is checked by counting <row> tags and matching text.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ReportSuper.Tests
{
    public class AssetTests
    {
        /// <summary>
        /// The LoginCorpID parameter decides which corp-specific report class the data page tries
        /// first; the Asset case passes 1000.
        /// </summary>
        private static string Data(string ReportName, string Attribute, string CorpId = "1906")
        {
            return Host.Get("ReportDataCommon.aspx?ReportName=" + ReportName + "&LoginCorpID=" + CorpId + "&Attribute=" + HttpUtility.UrlEncode(Attribute));
        }

        private static int Count(string Xml, string Node)
        {
            // Counts only the literal opening tag, so a tag with attributes or a self-closed tag
            // is not counted.
            return Regex.Matches(Xml, "<" + Node + ">").Count;
        }

        /// <summary>Ids 1..n as "first,first+1,...", and an INSERT for each into the table.</summary>
        private static string Insert(StringBuilder Sql, string Table, int First, int N, string Values)
        {
            string ids = string.Join(",", Enumerable.Range(First, N));
            foreach (int id in Enumerable.Range(First, N))
            {
                // {0} in Values takes the id, so rows can embed it: "'E{0}',…" gives 'E12100' for
                // id 12100.
                Sql.Append("INSERT INTO " + Table + " VALUES('" + id + "'," + string.Format(Values, id) + ");\n");
            }
            return ids;
        }

        [Fact]
        public void RequisitionHasItsHeadLinesAndAmountInWords()
        {
            Host.Exec("INSERT INTO Tb_Asset_Receipt VALUES('A12001','ZC-001','2026-03-02','工程部','张三','');"
                + "INSERT INTO Tb_Asset_ReceiptDetail VALUES(12001,'A12001','打印机','P1',1,300,300);"
                + "INSERT INTO Tb_Asset_ReceiptDetail VALUES(12002,'A12001','硒鼓','T2',2,25.25,50.5);");
            string xml = Data("Asset", "<Attribute><ReceiptID>A12001</ReceiptID><Amount>350.5</Amount></Attribute>", "1000");
            // The two detail lines of receipt A12001 give two rows.
            Assert.Equal(2, Count(xml, "row"));
            Assert.Contains("<AssetName>硒鼓</AssetName>", xml);
            // The amount 50.5 comes back with two decimals as 50.50.
            Assert.Contains("<Amount>50.50</Amount>", xml);
            Assert.Contains("<ReceiptSign>ZC-001</ReceiptSign>", xml);
            // The Amount in the Attribute, 350.5, is the figure written out in words.
            Assert.Contains("<CAmount>叁佰伍拾零元伍角零分</CAmount>", xml);
        }

        [Fact]
        public void EquipmentSheetListsEachChosenLivePieceOnceOnBothSidesOfTheSplit()
        {
            StringBuilder sql = new StringBuilder();
            // Creates 160 pieces, ids 12100 to 12259; deleting 12100 and 12255 leaves 158 expected
            // rows.
            string many = Insert(sql, "Tb_Eq_Equipment", 12100, 160, "'E{0}','设备{0}',1,0");
            sql.Append("UPDATE Tb_Eq_Equipment SET IsDelete = 1 WHERE EquipmentId IN (12100, 12255);");
            Host.Exec(sql.ToString());

            Assert.Equal(158, Count(Data("EquipmentQrImg", "<Attribute><IdList>" + many + "</IdList></Attribute>"), "row"));
            // Of 12100 to 12102, the deleted 12100 drops out, leaving 2.
            Assert.Equal(2, Count(Data("EquipmentQrImg", "<Attribute><IdList>12100,12101,12102</IdList></Attribute>"), "row"));
        }

        [Fact]
        public void SpaceSheetKeepsTheChosenSpacesPastTheSplitAndShortensLongAddresses()
        {
            StringBuilder sql = new StringBuilder();
            // 155 spaces, each with a 20-character address.
            string many = Insert(sql, "Tb_Eq_Space", 12300, 155, "'空间{0}','一二三四五六七八九十一二三四五六七八九十',1,0");
            Host.Exec(sql.ToString());

            string xml = Data("SpaceEquipmentQrimg", "<Attribute><IdList>" + many + "</IdList></Attribute>");
            Assert.Equal(155, Count(xml, "row"));
            // The 20-character address keeps its first 18 characters, followed by "...".
            Assert.Contains("<SpaceAddress>一二三四五六七八九十一二三四五六七八...</SpaceAddress>", xml);
        }

        [Fact]
        public void PointSheetLeavesOutDeletedAndUnchosenPoints()
        {
            Host.Exec("INSERT INTO Tb_Cp_Point VALUES('P12501','巡检点一',1,0);INSERT INTO Tb_Cp_Point VALUES('P12502','巡检点二',2,1);"
                + "INSERT INTO Tb_Cp_Point VALUES('P12503','巡检点三',3,0);");
            string xml = Data("PointListQrimg", "<Attribute><IdList>P12501,P12502</IdList></Attribute>");
            // P12502 is chosen but deleted, and P12503 is not chosen, so only P12501 remains.
            Assert.Equal(1, Count(xml, "row"));
            Assert.Contains("<PointName>巡检点一</PointName>", xml);
        }
    }
}
