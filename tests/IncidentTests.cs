/*
 * Seeds one fixed set of rows with ids in the 5000s and then calls the report page through Print.
 * The set holds two offices, an incident type and region, three incidents, four coordination
 * records, three public report definitions and one office-only override. Print builds the login
 * context as an XML Attribute and returns either a print address or empty text. Sheet follows that
 * address to the XML stored in Tb_Print, and Cells, Date and Coordination read head cells and data
 * rows from it for the assertions. The first Print call runs Setup, and both facts share the rows
 * it writes.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Xunit;

namespace ReportSuper.Tests
{
    /// <summary>报事派工协调单: batch print through the start (ids 5000-5999).</summary>
    public class IncidentTests
    {
        /// <summary>
        /// Lock and Ready make the seed run at most once per process, even when Print is reached
        /// from more than one thread at a time.
        /// </summary>
        private static readonly object Lock = new object();
        private static bool Ready;

        /// <summary>
        /// Deletes every row in the test's id ranges before inserting, so the fixed keys below
        /// never collide with rows left by an earlier run.
        /// </summary>
        private static void Setup()
        {
            lock (Lock)
            {
                if (Ready)
                {
                    // Later calls return here; Ready is only set after Exec returns, so a seed
                    // that threw is attempted again on the next Print.
                    return;
                }
                // inc is the column list shared by the three incident inserts, and row is its
                // value format. In row, {0} is the id and is reused for IncidentNum,
                // CoordinateNum, RoomSign and the phone suffix; {1} is DispType, {2} the place,
                // {3} both customer and reporter, and {4} the content. For example, id 5001 gives
                // 'XT-5001', 'A-5001' and '13500005001', which the facts read back at cells 4,8,
                // 6,6 and 7,6.
                string inc = "INSERT INTO Tb_HSPR_IncidentAccept (IncidentID, CommID, IncidentNum, CoordinateNum, DispType, IncidentPlace, RegionalID, TypeID,"
                    + " CustName, RoomSign, IncidentMan, Phone, IncidentDate, ReserveDate, IncidentContent, AdmiMan, DispDate, DealMan, DepName) VALUES ";
                string row = "({0}, 5001, 'BS-{0}', 'XT-{0}', {1}, '{2}', 5001, 5001, '{3}', 'A-{0}', '{3}', '1350000{0}', '2026-01-15 09:30:00',"
                    + " '2026-01-16 14:00:00', '{4}', '李受理', '2026-01-15 10:00:00', '赵维修', '工程部')";
                // Of the coordination records, 5001 and 5002 belong to office 5001 and incident
                // 5001, 5003 has IsDelete 1, and 5004 is in office 5002. Only 5001 and 5002 are
                // expected in the print. Record contents carry "&" and "<" to check that they
                // survive as XML text. Report 5004 is not public and is reached only through
                // UseRep 5001 for office 5002.
                Host.Exec("DELETE FROM Tb_HSPR_IncidentAccept WHERE IncidentID BETWEEN 5000 AND 5999;"
                    + "DELETE FROM Tb_HSPR_IncidentCoordinate WHERE CoordinateID BETWEEN 5000 AND 5999;"
                    + "DELETE FROM Tb_HSPR_IncidentType WHERE TypeID = 5001; DELETE FROM Tb_HSPR_IncidentRegional WHERE RegionalID = 5001;"
                    + "DELETE FROM Tb_HSPR_Community WHERE CommID BETWEEN 5000 AND 5999;"
                    + "DELETE FROM Tb_System_Report WHERE RepID BETWEEN 5000 AND 5999; DELETE FROM Tb_System_UseRep WHERE UseRepID BETWEEN 5000 AND 5999;"
                    + "INSERT INTO Tb_HSPR_Community (CommID, CommName, CorpID) VALUES (5001, '五千花园', 1329), (5002, '五千二苑', 1329);"
                    + "INSERT INTO Tb_HSPR_IncidentType (TypeID, TypeName, BigTypeName) VALUES (5001, '水电维修', '维修');"
                    + "INSERT INTO Tb_HSPR_IncidentRegional (RegionalID, RegionalName, RegionalPlace) VALUES (5001, '大堂', '一号楼大堂');"
                    + inc + string.Format(row, 5001, 2, "户内", "王五千", "厨房漏水") + ";"
                    + inc + string.Format(row, 5002, 2, "阳台", "钱五二", "门禁失灵") + ";"
                    + inc + string.Format(row, 5003, 1, "公区", "孙五三", "路灯不亮") + ";"
                    + "INSERT INTO Tb_HSPR_IncidentCoordinate (CoordinateID, CommID, IncidentID, CoordinateMan, CoordinateDate, CoordinateContent, IsDelete) VALUES"
                    + " (5001, 5001, 5001, '吴协调', '2026-01-18 08:00:00', '水管<漏> & 修', 0), (5002, 5001, 5001, '周&吴', '2026-01-17 08:00:00', '约定上门', 0),"
                    + " (5003, 5001, 5001, '郑作废', '2026-01-16 08:00:00', '作废', 1), (5004, 5002, 5001, '他处', '2026-01-16 08:00:00', '别的管理处', 0);"
                    + "INSERT INTO Tb_System_Report (RepID, RepType, RepEtCell, CommandData, CellData, ColData, IsPublic) VALUES"
                    + " (5001, '报事派工单', 'PaiGong', '', '1|签|1|2|3|$UserName$', '', 1), (5002, '报事协调单A', 'XieTiaoA', '', '', '', 1),"
                    + " (5003, '报事协调单B', 'XieTiaoB', '', '', '', 1), (5004, '报事派工单', 'PaiGong5004', '', '1|自|0|1|1|自有', '', 0);"
                    + "INSERT INTO Tb_System_UseRep (UseRepID, CommID, RepID, UseCommandData, UseCellData, UseColData, IsDelete)"
                    + " VALUES (5001, 5002, 5004, '', '1|签|1|2|1|$UserName$', '', 0)");
                Ready = true;
            }
        }

        /// <summary>Batch print of one incident as corporation Corp in management office 5001 (or CommID).</summary>
        internal static string Print(string Corp, long IncidentID, int CommID = 5001)
        {
            // Seeding comes first because the page reads the rows directly from the database named
            // in LoginSQLConnStr.
            Setup();
            // The Attribute holds the whole login context: connection string, office (CommID),
            // corporation, user code and name, and the IncidentID to print. The values are joined
            // in as raw text.
            string attr = "<Attribute><LoginSQLConnStr>" + Host.ConnStr + "</LoginSQLConnStr><LoginCommID>" + CommID + "</LoginCommID><LoginCorpID>" + Corp
                + "</LoginCorpID><LoginCorpRegionCode>01</LoginCorpRegionCode><LoginUserCode>u5001</LoginUserCode><LoginUserName>测试员</LoginUserName>"
                + "<ApplicationPath>/</ApplicationPath><IncidentID>" + IncidentID + "</IncidentID><LoginImgLogo1>logo.png</LoginImgLogo1></Attribute>";
            // The report name and the Attribute are escaped because they contain Chinese text and
            // XML. Trim lets an incident with no rows compare equal to "".
            return Host.Get("ReportDataCommon.aspx?ReportName=" + Uri.EscapeDataString("报事派工协调单") + "&LoginCorpID=" + Corp
                + "&Attribute=" + Uri.EscapeDataString(attr)).Trim();
        }

        /// <summary>The print file stored in Tb_Print for a print address.</summary>
        internal static XmlDocument Sheet(string Result)
        {
            // The id is everything after the eight characters of "PrintId=", so PrintId must be
            // the last parameter of the address; for example "...&PrintId=ab12" gives "ab12".
            int at = Result.IndexOf("PrintId=");
            Assert.True(at >= 0, "not a print address: " + Result);
            string id = Result.Substring(at + 8);
            XmlDocument doc = new XmlDocument();
            // Quotes are removed from the id before it is put into the query. Rows[0] throws when
            // no print file was stored, and that throw fails the test.
            doc.LoadXml(Host.Query("SELECT PrintText FROM Tb_Print WHERE Id = '" + id.Replace("'", "") + "'").Rows[0][0].ToString());
            return doc;
        }

        /// <summary>Asserts cells given as "row,col=value".</summary>
        internal static void Cells(XmlDocument Doc, params string[] Cells)
        {
            // Each expectation is compared as a whole "row,col=value" string, so a failure shows
            // the expected and actual value side by side. A missing cell reads as "(none)", which
            // lets "1,1=(none)" assert that a cell is absent.
            foreach (string c in Cells)
            {
                string[] rc = c.Split('=')[0].Split(',');
                XmlNode v = Doc.SelectSingleNode("/EtCell/CELLDATA/CELL[ROW='" + rc[0] + "' and COL='" + rc[1] + "']/VALUE");
                Assert.Equal(c, rc[0] + "," + rc[1] + "=" + (v == null ? "(none)" : v.InnerText));
            }
        }

        /// <summary>
        /// Parses the cell text with the current culture and throws if the cell does not exist.
        /// </summary>
        private static DateTime Date(XmlDocument Doc, int Row, int Col)
        {
            return DateTime.Parse(Doc.SelectSingleNode("/EtCell/CELLDATA/CELL[ROW='" + Row + "' and COL='" + Col + "']/VALUE").InnerText);
        }

        /// <summary>
        /// Returns the data rows in document order as "xtr:xtnr" text, which keeps the order of the
        /// coordination records part of the assertion.
        /// </summary>
        private static string[] Coordination(XmlDocument Doc)
        {
            return Doc.SelectNodes("/EtCell/ROWDATA/Row").Cast<XmlNode>().Select(n => n["xtr"].InnerText + ":" + n["xtnr"].InnerText).ToArray();
        }

        [Fact]
        public void OwnAndCommonClassPrintIncidentSheetsWithTheirCoordination()
        {
            // Record 5002 is expected before 5001. The deleted record 5003 and record 5004 from
            // office 5002 must not appear.
            string[] records = { "周&吴:约定上门", "吴协调:水管<漏> & 修" };

            // 1329's own class: coordination sheet B with the records of this office as data rows
            XmlDocument b = Sheet(Print("1329", 5001));
            Cells(b, "4,3=王五千", "4,8=XT-5001", "5,6=户内", "5,8=水电维修", "6,6=A-5001", "7,6=13500005001", "8,3=厨房漏水");
            Assert.Equal(new DateTime(2026, 1, 15, 9, 30, 0), Date(b, 6, 3));
            Assert.Equal(new DateTime(2026, 1, 16, 14, 0, 0), Date(b, 7, 3));
            Assert.Equal(records, Coordination(b));
            // Compares the exact text of the first COMMAND under the second COMMANDS element of
            // sheet B.
            Assert.Equal("MergeCells 18,2,25,2", b.SelectSingleNode("/EtCell/COMMANDS[2]/COMMAND").InnerText);

            // every class that builds the record rows itself prints them, "&" and "<" included
            foreach (string corp in new[] { "1196", "1216", "1226", "1241", "1240", "1242", "1267", "1293", "1331", "1410", "1427", "1451", "1458",
                "1493", "1509", "1589", "1710", "1853", "1906", "133154" })
            {
                // These corporations must give the same two records with "&" and "<" intact after
                // the stored XML is parsed back.
                Assert.Equal(records, Coordination(Sheet(Print(corp, 5001))));
            }

            // the classes that hand PrintRow the incident table itself print sheet B with the head cells they set
            foreach (string corp in new[] { "1472", "1757", "1818", "1829", "1862", "100001", "100008" })
            {
                Cells(Sheet(Print(corp, 5001)), "4,2=五千花园", "4,11=XT-5001", "6,4=A-5001", "6,7=王五千", "8,3=厨房漏水", "11,9=李受理");
            }

            // no records: sheet A with the incident as data row, its dates formatted
            string a = Print("1329", 5002);
            // The et parameter names the report's RepEtCell: DispType 2 with no records in office
            // 5001 selects report 5002.
            Assert.Contains("et=XieTiaoA.et", a);
            XmlDocument docA = Sheet(a);
            Cells(docA, "2,4=五千花园协调单", "4,3=钱五二", "5,6=阳台", "6,6=A-5002", "8,3=门禁失灵", "18,3=赵维修");
            Assert.Equal("2026-01-15", docA.SelectSingleNode("/EtCell/ROWDATA/ROW/F_IncidentDate").InnerText);
            // wj is the text between "wj=" and "&et=", which requires wj to come before et in the
            // address.
            string wj = a.Substring(a.IndexOf("wj=") + 3, a.IndexOf("&et=") - a.IndexOf("wj=") - 3);
            using (WebClient client = new WebClient())
            {
                // The saved copy is fetched from a folder named after today's date in yyyyMMdd
                // form and is decoded as gb2312.
                string file = Encoding.GetEncoding("gb2312").GetString(client.DownloadData(Host.Url + "PrintFile/" + DateTime.Now.ToString("yyyyMMdd") + "/" + wj));
                XmlDocument saved = new XmlDocument();
                // Anything before "<EtCell" is cut off so the file parses, then its root must
                // equal the one stored in Tb_Print.
                saved.LoadXml(file.Substring(file.IndexOf("<EtCell")));
                Assert.Equal(docA.DocumentElement.OuterXml, saved.DocumentElement.OuterXml);
            }

            // another DispType: dispatch sheet
            string d = Print("1329", 5003);
            Assert.Contains("et=PaiGong.et", d);
            Cells(Sheet(d), "2,2=五千花园派工单", "4,3=孙五三", "5,9=公区", "6,3=A-5003", "8,3=路灯不亮", "14,3=赵维修");

            // a corporation without its own class falls back to 公共
            b = Sheet(Print("5000", 5001));
            // In the fallback layout, cell 5,14 joins the incident place with the region's place,
            // for example "户内" and "一号楼大堂".
            Cells(b, "4,3=王五千", "5,14=户内一号楼大堂", "5,8=维修", "5,12=A-5001", "7,14=13500005001", "8,3=厨房漏水");
            Assert.Equal(new DateTime(2026, 1, 16, 14, 0, 0), Date(b, 7, 3));
            Assert.Equal(records, Coordination(b));
            Cells(Sheet(Print("5000", 5002)), "2,4=五千花园协调单", "4,3=钱五二", "5,14=阳台一号楼大堂", "5,12=A-5002", "8,3=门禁失灵");
            // Cell 17,3 appends the department in 【】 to DealMan.
            Cells(Sheet(Print("5000", 5003)), "2,4=五千花园派工单", "4,3=孙五三", "5,14=公区一号楼大堂", "17,3=赵维修【工程部】");

            // an incident that does not exist prints nothing
            Assert.Equal("", Print("1329", 5999));
            Assert.Equal("", Print("5000", 5999));
        }

        [Fact]
        public void OfficeSettingsTakePrecedenceAndFootCellsFollowTheDataRows()
        {
            // office 5002 uses its own 派工单 (UseRep) whose UseCellData replaces the report's CellData
            string d = Print("5000", 5003, 5002);
            // Office 5002 has UseRep 5001, which points at report 5004, so the sheet uses that
            // report's RepEtCell even though the public report has the same RepType.
            Assert.Contains("et=PaiGong5004.et", d);
            XmlDocument doc = Sheet(d);
            // 3,1 holds the LoginUserName from the Attribute; UseCellData is the only cell data
            // for this report that contains $UserName$.
            Cells(doc, "1,1=(none)", "3,1=测试员", "2,4=五千二苑派工单");

            // office 5001 uses the public report; its foot cell (row 2) lands after the one data row
            Cells(Sheet(Print("5000", 5003)), "3,3=测试员", "2,3=(none)");
        }
    }
}
