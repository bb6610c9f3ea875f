/*
 * Drives the report web pages end to end through Host. Each test seeds rows with Host.Exec,
 * requests ReportViewCommon.aspx, reads the ReportDataPage address out of the returned script, and
 * fetches that address to check the XML rows it returns. Where the data page depends on values
 * stored while the view page was served, the requests share one CookieContainer. An unknown report
 * name must give a plain 404 on both pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Xunit;

namespace ReportSuper.Tests
{
    public class WebStartTests
    {
        [Fact]
        public void ViewPageLeadsToTheDataOfTheSameReport()
        {
            Host.Exec("INSERT INTO Tb_HSPR_TempFeesDetail VALUES (4001, 4000, '装修押金4000', '2026-03-02', 1, 500, 0);"
                + "INSERT INTO Tb_HSPR_TempFeesDetail VALUES (4002, 4000, '装修押金4000', '2026-03-20', 2, 200, 0)");
            string attr = "<Attribute><StartDate>2026-03-01</StartDate><EndDate>2026-03-31</EndDate><CostNames>装修押金4000</CostNames></Attribute>";
            string view = Host.Get("ReportViewCommon.aspx?ReportName=RefundReport&Attribute=" + Uri.EscapeDataString(attr));
            Assert.Contains("var ReportGrf = \"/grf/StatisReport_RefundReport.grf\";", view);
            Assert.Contains("Report.DesignPaperWidth = 29.7;", view);
            Assert.Contains("Report.DesignPaperLength = 143;", view);
            Assert.Contains("Report.DesignPaperOrientation = 2;", view);

            // Group 1 leaves out the leading slash, so the captured address can be passed to
            // Host.Get like the view page path.
            string data = Regex.Match(view, "var ReportDataPage = \"/(ReportDataCommon.aspx[^\"]*)\"").Groups[1].Value;
            XElement xml = XElement.Parse(Host.Get(data));
            XElement row = xml.Element("row");
            // Both seeded rows fall in the March range and share one cost name. The expected row
            // shows 500 charged, 200 refunded and a balance of 500 − 200 = 300.
            Assert.Equal(new[] { "装修押金4000", "500", "200", "300" }, new[] { (string)row.Element("CostName"),
                ((decimal)row.Element("ChargeAmount")).ToString("0"), ((decimal)row.Element("RefundAmount")).ToString("0"),
                ((decimal)row.Element("BalanceAmount")).ToString("0") });
            // Both detail rows collapse into this single row.
            Assert.Single(xml.Elements("row"));
            Assert.Equal("演示小区 暂收费用收退汇总表", (string)xml.Element("_grparam").Element("ReportTitle"));
            // 没有 1329 的报表类时用 _1000 的
            Assert.Equal(xml.ToString(), XElement.Parse(Host.Get(data + "&LoginCorpID=1329")).ToString());
        }

        [Fact]
        public void ViewPageTakesTheCorporationsClassAndHandsTheSessionsValuesToTheDataAddress()
        {
            // Cookies set while the first request carries LoginCorpID=1329 go with the later
            // requests, which leave that parameter out.
            CookieContainer session = new CookieContainer();
            Assert.Contains("var ReportGrf = \"/grf/Mt_Purchase_1329.grf\";", Host.Get("ReportViewCommon.aspx?ReportName=Purchase&LoginCorpID=1329", session));

            Host.Exec("INSERT INTO Tb_HSPR_Community VALUES(4101, '四千一项目', 1000);"
                + "INSERT INTO Tb_CM_PlanCharge VALUES(4101, 4101, '01', 'HT-4101', '保洁合同', '2026-01', '2026-02', 100, 40, 30, 20, 10, 5, 0, 0)");
            // Here the attribute goes under the report-specific name
            // PaymentPlanStatistics_Attribute, not Attribute.
            string view = Host.Get("ReportViewCommon.aspx?ReportName=PaymentPlanStatistics&PaymentPlanStatistics_Attribute="
                + Uri.EscapeDataString("<A><CommId>4101</CommId><ContractNo1>1</ContractNo1></A>"), session);
            string data = Regex.Match(view, "var ReportDataPage = \"/(ReportDataCommon.aspx[^\"]*)\"").Groups[1].Value;
            // One plan row for community 4101 gives its own row, a subtotal row named with the _小计
            // suffix, and a grand total row.
            Assert.Equal(new[] { "四千一项目", "四千一项目_小计", "总计" },
                XElement.Parse(Host.Get(data, session)).Elements("row").Select(r => (string)r.Element("CommName")));
        }

        [Fact]
        public void ARequestsConnectionStringLeavesTheQueriesOnTheConfiguredDatabase()
        {
            Host.Exec("INSERT INTO Tb_HSPR_RefundCollectReport VALUES(4201,4200,'u4201','2026-03-01','2026-03-31','基本工资',4200)");
            // Starting and then stopping a listener on port 0 yields a free loopback port with
            // nothing listening. Any connection made with the elsewhere string fails within its
            // 3-second timeout.
            var idle = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            idle.Start();
            idle.Stop();
            string elsewhere = "Data Source=127.0.0.1," + ((IPEndPoint)idle.LocalEndpoint).Port + ";Initial Catalog=ReportSuper;User ID=sa;Password=sa;Connect Timeout=3";
            // The seeded 4200 still comes back, with or without decimals, so the query ran on the
            // configured database.
            Assert.Matches("<Amount>4200(.00)?</Amount>", Host.Get("ReportDataCommon.aspx?ReportName=SalaryDataReport&LoginCommID=4200&UserCode=u4201&Attribute="
                + Uri.EscapeDataString("<Attribute><CommName>四千二</CommName></Attribute>") + "&LoginSQLConnStr=" + Uri.EscapeDataString(elsewhere)));
        }

        [Fact]
        public void EveryDefaultGridReportLeadsBackToItsOwnData()
        {
            foreach (Type type in typeof(GridReport).Assembly.GetTypes())
            {
                // Classes ending in _1000 are the defaults. Removing those five characters gives
                // the report name, so X_1000 becomes X.
                if (type.IsSubclassOf(typeof(GridReport)) && type.Name.EndsWith("_1000"))
                {
                    string name = type.Name.Substring(0, type.Name.Length - 5);
                    string view = Host.Get("ReportViewCommon.aspx?ReportName=" + HttpUtility.UrlEncode(name) + "&Attribute=%3CA%2F%3E");
                    // The request sends %3C, but the expected address has lowercase escapes as
                    // HttpUtility.UrlEncode writes them. So the page must re-encode the attribute
                    // rather than echo it back.
                    Assert.Contains("var ReportDataPage = \"/ReportDataCommon.aspx?ReportName=" + HttpUtility.UrlEncode(name) + "&Attribute=%3cA%2f%3e\";", view);
                }
            }
        }

        [Theory]
        [InlineData("ReportViewCommon.aspx")]
        [InlineData("ReportDataCommon.aspx")]
        public void UnknownReportAnswersAPlainError(string Page)
        {
            // The 404 reaches the test as a WebException, and its Response still carries the
            // status and the body.
            WebException e = Assert.Throws<WebException>(() => Host.Get(Page + "?ReportName=NoSuchReport"));
            HttpWebResponse response = (HttpWebResponse)e.Response;
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.Equal("没有此报表: NoSuchReport", new StreamReader(response.GetResponseStream()).ReadToEnd());
        }
    }
}
