/*
 * Drives the OA reports through the ReportDataCommon and ReportViewCommon pages and checks the XML
 * that comes back. The data behind them is workflow, reimbursement, purchase-check, leave and
 * requisition rows seeded with Host.Exec. Each test inserts keys that no other test in these files
 * uses, so all of them can share one database. Data builds a request, Step builds the SQL for one
 * approval record, and Count and regex asserts read the reply as plain text rather than parsing
 * it. The material test also calls TWMaterial directly on Host.ConnStr.
 */
using System.Text.RegularExpressions;
using System.Web;
using BusinessRule;
using Xunit;

namespace ReportSuper.Tests
{
    public class OATests
    {
        /// <summary>
        /// ReportName and Attribute are URL-encoded, which the Chinese names and the XML need. More
        /// is appended as it is, so it must bring its own leading &amp; and values that are already
        /// encoded.
        /// </summary>
        private static string Data(string ReportName, string Attribute, string More = "")
        {
            return Host.Get("ReportDataCommon.aspx?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(Attribute) + More);
        }

        /// <summary>
        /// Counts opening tags written exactly as &lt;Node&gt;, so a tag with attributes or a
        /// self-closing tag is not counted; Node goes into the pattern unescaped.
        /// </summary>
        private static int Count(string Xml, string Node)
        {
            return Regex.Matches(Xml, "<" + Node + ">").Count;
        }

        /// <summary>
        /// Every record gets node name 审批. The day of WorkDate is Id % 9 + 1, which stays in 1 to 9
        /// so the single-digit day is valid: for Id 10001 the remainder is 2, giving day 3.
        /// </summary>
        private static string Step(int Id, int InstanceId, string TypeCode, string UserCode, string UserName, string Content)
        {
            return "INSERT INTO Tb_OAWorkFlow_WorkFlowNodeRecord (RecordId, InstanceId, InstanceTypeCode, NodeName, UserCode, RecordUserName, WorkDate, RecordContent)"
                + " VALUES(" + Id + "," + InstanceId + ",'" + TypeCode + "','审批','" + UserCode + "','" + UserName + "','2026-03-0" + (Id % 9 + 1) + "','" + Content + "');";
        }

        [Fact]
        public void ReimbursementGivesItsFormTotalAndWorkflowStepsWithHandSigns()
        {
            // The two detail lines carry 100.5 and 200 with 2 and 3 beside them. Only u10002 gets
            // a Tb_Sys_User row with a signature file.
            Host.Exec("INSERT INTO Tb_OAPublicWork_Reimbursement VALUES(10001,'差旅报销','出差北京','张三','工程部','甲公司','2026-03-05');"
                + "INSERT INTO Tb_OAPublicWork_ReimbursementDetail VALUES(10001,10001,'车费',100.5,2,'工行','6222','张三');"
                + "INSERT INTO Tb_OAPublicWork_ReimbursementDetail VALUES(10002,10001,'住宿',200,3,'工行','6222','张三');"
                + Step(10001, 10001, "0001", "u10001", "李四", "同意") + Step(10002, 10001, "0001", "u10002", "王五", "批准")
                + "INSERT INTO Tb_Sys_User VALUES('u10002','王五','sign10002.png');");
            string attr = "<Attribute><InfoId>10001</InfoId><InstanceId>10001</InstanceId><InstanceTypeCode>0001</InstanceTypeCode></Attribute>";

            string xml = Data("OAReimbursement", attr, "&SubReportEvent=1");
            // With SubReportEvent=1 the two rows are the workflow steps, and the form head and
            // total come alongside them.
            Assert.Equal(2, Count(xml, "row"));
            Assert.Contains("<RecordContent>批准</RecordContent>", xml);
            Assert.Contains("<Title>差旅报销</Title>", xml);
            // 300.5 is 100.5 + 200, the detail amounts added without the 2 and 3. The optional 0
            // accepts either 300.5 or 300.50.
            Assert.Matches("<SumMoney>300.50?</SumMoney>", xml);

            // With this LoginCorpID the reply carries one HandSign, matching the single step user
            // that has a signature row.
            xml = Data("OAReimbursement", attr, "&SubReportEvent=1&LoginCorpID=1319");
            Assert.Equal(1, Count(xml, "HandSign"));
            Assert.Contains("<HandSign>sign10002.png</HandSign>", xml);

            // SubReportEvent other than 1 takes the lines from a DataTable in the Session, which a request cannot put there
            Assert.Throws<System.Net.WebException>(() => Data("OAReimbursement", attr, "&SubReportEvent=0"));
        }

        [Fact]
        public void ReimbursementViewerLoadsTheWorkflowStepsAsItsSubreport()
        {
            Host.Exec("INSERT INTO Tb_OAPublicWork_Reimbursement VALUES(10051,'会议报销','','张三','工程部','甲公司','2026-03-05');"
                + Step(10051, 10051, "0001", "u10051", "李四", "同意报销"));
            string attr = "<Attribute><InfoId>10051</InfoId><InstanceId>10051</InstanceId><InstanceTypeCode>0001</InstanceTypeCode></Attribute>";
            // This fetches the viewer page, which embeds the subreport's data URL in a
            // SubReportOne.LoadDataFromURL call.
            string view = Host.Get("ReportViewCommon.aspx?ReportName=OAReimbursement&Attribute=" + HttpUtility.UrlEncode(attr));
            // The group leaves out the leading slash, so the path can go to Host.Get the same way
            // Data's relative path does.
            string steps = Regex.Match(view, "SubReportOne.LoadDataFromURL\\(\"/([^\"]+)\"\\)").Groups[1].Value;
            // Regex.Unescape turns backslash escapes in the script string literal back into
            // characters before the URL is requested.
            Assert.Contains("<RecordContent>同意报销</RecordContent>", Host.Get(Regex.Unescape(steps)));
        }

        [Fact]
        public void BuyPlanCheckGivesStepsOrStoredLinesAndTheApplicant()
        {
            // The detail lines are inserted out of order, and only the third carries 1 in its last
            // column.
            Host.Exec("INSERT INTO Tb_OAPublicWork_BuyPlanCheck VALUES(10101,'购置打印机','办公用');"
                + "INSERT INTO Tb_OAPublicWork_BuyPlanCheckDetail VALUES(10102,10101,2,'硒鼓','T2',25,4,0);"
                + "INSERT INTO Tb_OAPublicWork_BuyPlanCheckDetail VALUES(10101,10101,1,'打印机','P1',300,1,0);"
                + "INSERT INTO Tb_OAPublicWork_BuyPlanCheckDetail VALUES(10103,10101,3,'纸','A4',10,5,1);"
                + Step(10101, 10101, "0002", "u10101", "赵六", "同意"));
            string attr = "<Attribute><InfoId>10101</InfoId><InstanceId>10101</InstanceId><InstanceTypeCode>0002</InstanceTypeCode>"
                + "<UserName>张三</UserName><DepNameLevel>工程部</DepNameLevel><ReceiptSign></ReceiptSign></Attribute>";

            // In step mode the one row is the approval record, while the applicant and department
            // are echoed from the Attribute.
            string xml = Data("OABuyPlanCheck", attr, "&SubReportEvent=1");
            Assert.Equal(1, Count(xml, "row"));
            Assert.Contains("<RecordUserName>赵六</RecordUserName>", xml);
            Assert.Contains("<DepNameLevel>工程部</DepNameLevel>", xml);
            // 400 is 300×1 + 25×4. The third line, 10×5 with its last column set to 1, is not in
            // the total.
            Assert.Matches("<SumMoney>400(.00)?</SumMoney>", xml);

            // In line mode all three detail lines come back, the flagged one included, with 10101
            // before 10102 although it was inserted after it.
            xml = Data("OABuyPlanCheck", attr, "&SubReportEvent=0");
            Assert.Equal(3, Count(xml, "row"));
            Assert.Matches("<row><InfoId>10101</InfoId>.*<row><InfoId>10102</InfoId>", xml);
            Assert.Contains("<UserName>张三</UserName>", xml);
        }

        [Fact]
        public void ReimbursementQueryTakesTheOrgansFormsOfThePeriodThroughItsLastDay()
        {
            // The first form is timed 15:00 on the period's last day, the second falls on the day
            // after, and the third belongs to another organ. Only the first is expected to match.
            Host.Exec("INSERT INTO Tb_OAPublicWork_Reimbursement VALUES(10201,'办公费','','张三','工程部','乙公司','2026-03-31 15:00:00');"
                + "INSERT INTO Tb_OAPublicWork_Reimbursement VALUES(10202,'招待费','','张三','工程部','乙公司','2026-04-01');"
                + "INSERT INTO Tb_OAPublicWork_Reimbursement VALUES(10203,'会务费','','李四','财务部','丙公司','2026-03-10');"
                + "INSERT INTO Tb_OAPublicWork_ReimbursementDetail VALUES(10201,10201,'文具',88,1,'','','');");
            string xml = Data("bzcx", "<Attribute><StartDate>2026-03-01</StartDate><EndDate>2026-03-31</EndDate><OrganName>乙公司</OrganName></Attribute>");
            Assert.Equal(1, Count(xml, "row"));
            Assert.Contains("<Title>办公费</Title>", xml);
            Assert.Matches("<SumMoney>88(.00)?</SumMoney>", xml);
            // CommListName joins the start and end dates with 至.
            Assert.Contains("<CommListName>2026-03-01至2026-03-31</CommListName>", xml);
        }

        [Fact]
        public void LeaveApplicationsGiveFormLinesAndApprovalHistory()
        {
            Host.Exec("INSERT INTO Tb_Pm_Leave VALUES('L10301','王五','工程部','探亲',1);"
                + "INSERT INTO Tb_Pm_LeaveDetail VALUES(10301,'L10301',10301,'年假','2026-04-01','2026-04-03',3);"
                + Step(10301, 10301, "0015", "u10301", "赵六", "准假"));
            string attr = "<Attribute><Id>L10301</Id><InstanceId>10301</InstanceId></Attribute>";

            // qjsq flattens the approval history into TechnologicalProcessMsg, with the approver's
            // name first and the step content last.
            string xml = Data("qjsq", attr);
            Assert.Contains("<Reason>探亲</Reason>", xml);
            Assert.Matches("<TechnologicalProcessMsg>赵六 .* 准假\\s*</TechnologicalProcessMsg>", xml);
            Assert.Contains("<LeaveType>年假</LeaveType>", xml);

            // xjsq reads the same Attribute and gives one row per detail line, the day total, and
            // the history under CheckHistoryData.
            xml = Data("xjsq", attr);
            Assert.Equal(1, Count(xml, "row"));
            Assert.Contains("<OnLeave>已休假</OnLeave>", xml);
            Assert.Matches("<SumDays>3(.00)?</SumDays>", xml);
            Assert.Matches("<CheckHistoryData>赵六 .* 准假", xml);
        }

        [Fact]
        public void OaMaterialIsSummedByPurchaseOrderOrTakenForOneRequisition()
        {
            // Two requisitions share one purchase order, and the toner appears in both, with 2 and
            // 3 units.
            Host.Exec("INSERT INTO Tb_Club_AskForReceipt VALUES('R10401','PO10401');INSERT INTO Tb_Club_AskForReceipt VALUES('R10402','PO10401');"
                + "INSERT INTO Tb_Club_AskForReceiptDetail VALUES(10401,'R10401','硒鼓','T2','个',25,2);"
                + "INSERT INTO Tb_Club_AskForReceiptDetail VALUES(10402,'R10402','硒鼓','T2','个',25,3);"
                + "INSERT INTO Tb_Club_AskForReceiptDetail VALUES(10403,'R10402','纸','A4','包',10,1);");

            // Summed by purchase order, the toner merges into one row of 5 and the paper keeps its
            // own row, giving 2 rows.
            string xml = Data("采购汇总表", "<Attribute><PurchaseOrderNum>PO10401</PurchaseOrderNum></Attribute>");
            Assert.Equal(2, Count(xml, "row"));
            Assert.Matches("<MerchName>硒鼓</MerchName>.*<Quantity>5(.00)?</Quantity>", xml);

            // For one requisition the result follows the second argument: "2" returns both lines
            // of R10402 and "1" returns none.
            Assert.Equal(2, new TWMaterial(Host.ConnStr).Club_AskForReceipt_GetOaMaterial("R10402", "2").Rows.Count);
            Assert.Equal(0, new TWMaterial(Host.ConnStr).Club_AskForReceipt_GetOaMaterial("R10402", "1").Rows.Count);
        }
    }
}
