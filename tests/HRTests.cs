/*
 * Seeds personnel, salary and reward tables and reads report data from the data page. Data
 * URL-encodes the Attribute and appends any extra raw query text. The checks match the XML text
 * with regexes.
 */
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ReportSuper.Tests
{
    public class HRTests
    {
        private static string Data(string ReportName, string Attribute, string More = "")
        {
            return Host.Get("ReportDataCommon.aspx?ReportName=" + ReportName + "&Attribute=" + HttpUtility.UrlEncode(Attribute) + More);
        }

        [Fact]
        public void PersonnelDocumentsGiveThePersonAndThatDocumentsRecord()
        {
            // Seven document reports. Report i reads the record whose PrintNum is "00"+i, so i=3
            // gives record 11003 with 003, 文书3 and 新3.
            string[] reports = { "zzsw", "ygtx", "ygbtx", "zgnbty", "zgrz", "jcldht", "ldgbtx" };
            string sql = "INSERT INTO Tb_Personnel_UserFiles VALUES('P11001','张三','男','110101','工程部','主管','2020-01-01');"
                + "INSERT INTO Tb_Personnel_UserFiles VALUES('P11002','李四','女','110102','财务部','会计','2021-01-01');";
            for (int i = 1; i <= reports.Length; i++)
            {
                sql += "INSERT INTO Tb_Personnel_UserFilesRecord VALUES(" + (11000 + i) + ",'P11001','00" + i + "','文书" + i + "','2026-03-01','旧" + i + "','新" + i + "','');";
            }
            Host.Exec(sql + "INSERT INTO Tb_Personnel_UserFilesRecord VALUES(11010,'P11002','001','转正','2026-02-01','','','试用期满');");

            for (int i = 1; i <= reports.Length; i++)
            {
                string xml = Data(reports[i - 1], "<Attribute><IID>P11001</IID><UserFilesPrintNum>" + i + "</UserFilesPrintNum><CorpName>甲公司</CorpName></Attribute>");
                // _grparam holds the person's fields first, then the record's, and ends with
                // CorpName from the Attribute.
                Assert.Matches("<_grparam><IID>P11001</IID><UserName>张三</UserName>.*<PrintNum>00" + i + "</PrintNum><PrintName>文书" + i
                    + "</PrintName>.*<NewValue>新" + i + "</NewValue>.*<CorpName>甲公司</CorpName></_grparam>", xml);
            }
            // P11002 with number 1 finds its own 001 record, carrying the reason 试用期满.
            string other = Data("zzsw", "<Attribute><IID>P11002</IID><UserFilesPrintNum>1</UserFilesPrintNum><CorpName>甲公司</CorpName></Attribute>");
            Assert.Contains("<UserName>李四</UserName>", other);
            Assert.Contains("<Reason>试用期满</Reason>", other);
            // P11002 has no 002 record, so the output carries no PrintName.
            Assert.DoesNotContain("<PrintName>", Data("ygtx", "<Attribute><IID>P11002</IID><UserFilesPrintNum>2</UserFilesPrintNum><CorpName>甲公司</CorpName></Attribute>"));
            // An unknown person gives exactly <xml />.
            Assert.Equal("<xml />", Data("jcldht", "<Attribute><IID>P19999</IID><UserFilesPrintNum>1</UserFilesPrintNum><CorpName>甲公司</CorpName></Attribute>"));
        }

        [Fact]
        public void SalaryDataIsTheLoginUsersRowsOfTheirCommunityWithTheMonth()
        {
            Host.Exec("INSERT INTO Tb_HSPR_RefundCollectReport VALUES(11101,11100,'hr11101','2026-03-01','2026-03-31','基本工资',5000);"
                + "INSERT INTO Tb_HSPR_RefundCollectReport VALUES(11102,11100,'hr11101','2026-03-01','2026-03-31','绩效',800.5);"
                + "INSERT INTO Tb_HSPR_RefundCollectReport VALUES(11103,11100,'hr11102','2026-03-01','2026-03-31','基本工资',4000);"
                + "INSERT INTO Tb_HSPR_RefundCollectReport VALUES(11104,11109,'hr11101','2026-03-01','2026-03-31','基本工资',3000);");
            // Keeps rows whose community is 11100 and whose user is hr11101. That excludes 11103,
            // which belongs to another user, and 11104, which belongs to another community.
            string xml = Data("SalaryDataReport", "<Attribute><CommName>一号小区</CommName></Attribute>", "&LoginCommID=11100&UserCode=hr11101");
            Assert.Equal(2, Regex.Matches(xml, "<row>").Count);
            // 800.5 may come back as 800.5 or 800.50.
            Assert.Matches("<Amount>800.50?</Amount>", xml);
            // CommName comes from the Attribute, and both dates come from the rows.
            Assert.Contains("<_grparam><CommName>一号小区</CommName><BeginDate>2026-03-01</BeginDate><EndDate>2026-03-31</EndDate></_grparam>", xml);
        }

        [Fact]
        public void RewardsAndPunishmentsOfTheChosenCommunityAndPeriodArePivotedByDepartmentAndKindWithTotals()
        {
            Host.Exec("INSERT INTO Tb_Personnel_RewardPunishment VALUES(11201,'P11001',11200,'工程部','嘉奖',1,100,'2026-03-02');"
                + "INSERT INTO Tb_Personnel_RewardPunishment VALUES(11202,'P11002',11200,'工程部','嘉奖',1,50,'2026-03-03');"
                + "INSERT INTO Tb_Personnel_RewardPunishment VALUES(11203,'P11001',11200,'工程部','警告',2,30,'2026-03-04');"
                + "INSERT INTO Tb_Personnel_RewardPunishment VALUES(11204,'P11003',11200,'财务部','警告',2,20,'2026-03-05');");
            // No CommID is given, so every community counts.
            string xml = Data("RewardPunishmentStatistics", "<Attribute><CommName>一号小区</CommName></Attribute>");
            // 工程部: 嘉奖 2 people for 100+50=150, 警告 1 person for 30, and a reward subtotal of 2.
            Assert.Matches("<row><部门名称>工程部</部门名称><奖惩类别1>嘉奖</奖惩类别1><奖惩人次1>2</奖惩人次1><奖惩金额1>150(.00)?</奖惩金额1>"
                + "<奖惩类别2>警告</奖惩类别2><奖惩人次2>1</奖惩人次2><奖惩金额2>30(.00)?</奖惩金额2><奖励人次小计>2</奖励人次小计>", xml);
            // 财务部 has no 嘉奖, so its first category slot reads 0.
            Assert.Matches("<row><部门名称>财务部</部门名称><奖惩类别1>0</奖惩类别1><奖惩人次1>0</奖惩人次1>", xml);
            // The total row counts two 警告 totalling 30+20=50 and two rewards totalling 150.
            Assert.Matches("<row><部门名称>合计</部门名称>.*<奖惩人次2>2</奖惩人次2><奖惩金额2>50(.00)?</奖惩金额2><奖励人次小计>2</奖励人次小计>"
                + "<奖励金额小计>150(.00)?</奖励金额小计><处罚人次小计>2</处罚人次小计>", xml);

            // 选了管理处与期间：只统计其中的，表头是所选期间
            Host.Exec("INSERT INTO Tb_Personnel_RewardPunishment VALUES(11205,'P11004',11209,'工程部','嘉奖',1,70,'2026-03-03');");
            // CommID 11200 with 03-03 to 03-04 keeps 11202 and 11203 (03-04 counts because the end
            // is pushed one day). It drops 11201 (03-02), 11204 (03-05) and 11205, which belongs
            // to community 11209.
            xml = Data("RewardPunishmentStatistics", "<Attribute><CommName>一号小区</CommName><CommID>11200</CommID><BeginDate>2026-03-03</BeginDate><EndDate>2026-03-04</EndDate></Attribute>");
            Assert.Matches("<row><部门名称>工程部</部门名称><奖惩类别1>嘉奖</奖惩类别1><奖惩人次1>1</奖惩人次1><奖惩金额1>50(.00)?</奖惩金额1>"
                + "<奖惩类别2>警告</奖惩类别2><奖惩人次2>1</奖惩人次2>", xml);
            Assert.DoesNotContain("财务部", xml);
            Assert.Contains("<_grparam><CommName>一号小区</CommName><BeginDate>2026-03-03</BeginDate><EndDate>2026-03-04</EndDate></_grparam>", xml);

            // 部门名带撇号
            Host.Exec("INSERT INTO Tb_Personnel_RewardPunishment VALUES(11206,'P11005',11210,'Tom''s 组','嘉奖',1,60,'2026-03-03');");
            // The name was stored with a doubled '' in the SQL literal and must come back as Tom's
            // in the row.
            xml = Data("RewardPunishmentStatistics", "<Attribute><CommName>二号小区</CommName><CommID>11210</CommID></Attribute>");
            Assert.Matches("<row><部门名称>Tom's 组</部门名称><奖惩类别1>嘉奖</奖惩类别1><奖惩人次1>1</奖惩人次1><奖惩金额1>60(.00)?</奖惩金额1>", xml);
        }
    }
}
