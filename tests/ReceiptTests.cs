/*
 * Prints each receipt and voucher report through ReportDataCommon with a login Attribute. It then
 * reads what the report stored in Tb_Report_Receipt or Tb_Report_PreReceipt, since the HTTP reply
 * itself is not checked. Each test first deletes the source rows it is about to insert for its own
 * community and receipt ID. Print builds and sends the Attribute. Rowdata returns the one stored
 * row for a community as a single XML-like string, which the asserts match slot by slot.
 */
using System.Data;
using System.Web;
using Xunit;

namespace ReportSuper.Tests
{
    public class ReceiptTests
    {
        /// <summary>
        /// The connection string is HTML-encoded because it sits inside the XML Attribute, where a
        /// character such as &amp; would break it. The whole Attribute is then URL-encoded, and the
        /// reply is discarded.
        /// </summary>
        private static void Print(string ReportName, int CommID, string ReceID, string Extra)
        {
            string attr = "<Attribute><LoginSQLConnStr>" + HttpUtility.HtmlEncode(Host.ConnStr) + "</LoginSQLConnStr>"
                + "<LoginCorpRegionCode>6001</LoginCorpRegionCode><LoginCommID>" + CommID + "</LoginCommID>"
                + "<LoginUserCode>u6000</LoginUserCode><LoginUserName>补打员</LoginUserName><strReceID>" + ReceID + "</strReceID>"
                + Extra + "</Attribute>";
            Host.Get("ReportDataCommon.aspx?ReportName=" + HttpUtility.UrlEncode(ReportName) + "&Attribute=" + HttpUtility.UrlEncode(attr));
        }

        private static string Rowdata(string Table, int CommID)
        {
            // Exactly one stored row is required per community, so a print that left two rows
            // would fail here.
            DataTable dt = Host.Query("SELECT Rowdata FROM " + Table + " WHERE CommID = " + CommID);
            Assert.Equal(1, dt.Rows.Count);
            return dt.Rows[0][0].ToString();
        }

        [Fact]
        public void FeesReceiptCombinesMeterLinesAndTotalsTheLines()
        {
            Host.Exec("DELETE FROM Tb_HSPR_FeesReceipts WHERE ReceID = 6001; DELETE FROM Tb_HSPR_FeesReceiptsDetail WHERE ReceID = 6001;"
                + "DELETE FROM Tb_HSPR_OffsetPreDetail WHERE ReceID = 6001; DELETE FROM Tb_HSPR_Community WHERE CommID = 6001;"
                + "DELETE FROM Tb_System_CorpRegion WHERE RegionCode = '6001';"
                + "INSERT INTO Tb_HSPR_Community (CommID, CommName, CorpID) VALUES (6001, '示例小区', 1000);"
                + "INSERT INTO Tb_System_CorpRegion (RegionCode, RegionName) VALUES ('6001', '示例区域');"
                + "INSERT INTO Tb_HSPR_FeesReceipts (ReceID, CommID, CustID, RoomID, CustName, RoomSign, BillsSign, BillsDate, ChargeMode,"
                + " UserCode, UserName, PrintTimes, PerSurplus, SurplusAmount, PrecAmount, IsDelete) VALUES (6001, 6001, 6001, 6001, '张三',"
                + " 'A-601', 'SK6001', '2026-03-05', '现金', 'u6000', '收款员', 1, 0, 0, 100, 0);"
                + "INSERT INTO Tb_HSPR_OffsetPreDetail (ReceID, OffsetAmount, OldPrecAmount) VALUES (6001, 20, 100);"
                + "INSERT INTO Tb_HSPR_FeesReceiptsDetail (CommID, ReceID, ReceiptType, CostID, CostName, CustID, RoomID, RoomSign, MeterSign,"
                + " StanMemo, FeesStateDate, FeesEndDate, DueAmount, ChargeAmount, LateFeeAmount, WaivAmount) VALUES"
                + " (6001, 6001, 1, 6002, '物业费', 6001, 6001, 'A-601', '', 'Num:100|StanAmount:2.50', '2026-01-01', '2026-03-31', 750, 750, 5, 0),"
                + " (6001, 6001, 1, 6001, '水费', 6001, 6001, 'A-601', 'W1', 'StartDegree:120.00|EndDegree:150.00|Dosage:30.00|TotalDosage:30.00|Price:1.50|Modulus:1',"
                + " '2026-02-01', '2026-02-28', 45, 45, 0, 0),"
                + " (6001, 6001, 1, 6001, '水费', 6001, 6001, 'A-601', 'W1', 'StartDegree:100.00|EndDegree:120.00|Dosage:20.00|TotalDosage:20.00|Price:1.50|Modulus:1',"
                + " '2026-01-01', '2026-01-31', 30, 30, 0, 0)");

            // A receipt ID with no source rows stores nothing for the community.
            Print("收款收据", 6001, "6999", "<strRepType>1</strRepType><strIsComb>1</strIsComb><strReceiptType>1</strReceiptType>");
            Assert.Equal(0, Host.Query("SELECT * FROM Tb_Report_Receipt WHERE CommID = 6001").Rows.Count);

            // Combining is on here, so the two water lines of meter W1 are expected to join into
            // one.
            Print("收款收据", 6001, "6001", "<strRepType>1</strRepType><strIsComb>1</strIsComb><strReceiptType>1</strReceiptType>");
            string row = Rowdata("Tb_Report_Receipt", 6001);
            // The head joins the region name, the community name and a fixed suffix. The date is
            // written with Chinese year, month and day marks, and pjh prefixes the bill number
            // with No.
            Assert.Contains("<head>示例区域示例小区项目专用收据</head><yqr>客户名称:张三</yqr><skrq>2026年03月05日</skrq><pjh>No.SK6001</pjh>", row);
            // Water prints first although it was inserted last. It shows degrees 100 to 150, usage
            // 20 + 30 = 50 and amount 30 + 45 = 75, over the joined period in short form.
            Assert.Contains("<dybh1>A-601</dybh1><fymc1>水费</fymc1><fyqj1>26.1.1-26.2.28</fyqj1><qd1>100</qd1><zd1>150</zd1><yl1>50</yl1>"
                + "<dj1>1.50</dj1><znj1>0.00</znj1><je1>75.00</je1>", row);
            // Without a meter, qd and zd hold the fee dates. 100㎡ and 2.50 come from Num and
            // StanAmount in StanMemo, and je 755 is the 750 charge plus the 5 late fee.
            Assert.Contains("<fymc2>物业费</fymc2><fyqj2>26.1.1-26.3.31</fyqj2><qd2>2026-01-01</qd2><zd2>2026-03-31</zd2><yl2>100㎡</yl2>"
                + "<dj2>2.50</dj2><znj2>5.00</znj2><je2>755.00</je2>", row);
            // Slots past the last line are still written, empty.
            Assert.Contains("<dybh3></dybh3>", row);
            // 830 = 75 + 755. scyjye is the form's PrecAmount of 100, bccd is the 20 offset, and
            // bcyjye is 100 - 20 = 80.
            Assert.Contains("<dxys>830.00</dxys><xxys>830.00</xxys><dxcx>0.00</dxcx><xxcx>0.00</xxcx><dxss>830.00</dxss><xxss>830.00</xxss>"
                + "<scyjye>100.00</scyjye><bccd>20.00</bccd><bcyjye>80.00</bcyjye>", row);
            Assert.Contains("<skfs>现金</skfs>", row);
        }

        [Fact]
        public void PrepaymentReceiptListsItsLinesAndSum()
        {
            Host.Exec("DELETE FROM Tb_HSPR_PreCostsDetail WHERE PrecID IN (6002, 6003); DELETE FROM Tb_Report_PreReceipt WHERE CommID = 6002;"
                + "INSERT INTO Tb_HSPR_PreCostsDetail (PrecID, CommID, ReceID, CustName, RoomSign, BillsSign, PrecDate, AccountWay, SourceType,"
                + " IsDelete, PrecAmount, RepCostNames, PrecMemo, ChargeMode, UserName, PrintTimes) VALUES"
                + " (6002, 6002, 6002, '李&四', 'B-602', 'YJ6002', '2026-03-01', 1, 0, 0, 300, '物业费', '', '现金', '收款员', 1),"
                + " (6003, 6002, 6002, '李&四', 'B-602', 'YJ6002', '2026-03-01', 1, 0, 0, 200, '', '春节', '现金', '收款员', 1)");

            // Both prepayment lines share ReceID 6002, so they print on one receipt.
            Print("预交收款收据", 6002, "6002", "");
            string row = Rowdata("Tb_Report_PreReceipt", 6002);
            // The customer name is XML-escaped and followed by the room in parentheses.
            Assert.Contains("<yqr>李&amp;四(B-602)</yqr><nyr>2026年03月01日</nyr><fph>YJ6002</fph>", row);
            // A line with empty RepCostNames prints 全部费用, and its PrecMemo is appended to the
            // summary 预交收款.
            Assert.Contains("<fymc1>物业费</fymc1><zy1>预交收款</zy1><je1>300.00</je1><fymc2>全部费用</fymc2><zy2>预交收款春节</zy2><je2>200.00</je2><fymc3></fymc3>", row);
            // 500 = 300 + 200.
            Assert.Contains("<dxje>500.00</dxje><xxje>500.00</xxje><bz>付款方式：现金；", row);
            Assert.Contains("<cs>收款时间:", row);
        }

        [Fact]
        public void RefundVoucherListsRefundedFees()
        {
            Host.Exec("DELETE FROM Tb_HSPR_RefundFeesReceipts WHERE ReceID = 6003; DELETE FROM Tb_HSPR_RefundFeesDetail WHERE ReceID = 6003;"
                + "DELETE FROM Tb_Report_Receipt WHERE CommID = 6003;"
                + "INSERT INTO Tb_HSPR_RefundFeesReceipts (ReceID, CommID, CustID, RoomID, CustName, RefundBillSnum, RefundDate, RefundAmount,"
                + " ReFundMode, PaperCode, Memo, AuditUserName, UserName, PrintTime) VALUES"
                + " (6003, 6003, 6003, 6003, '王&五', 'TK6003', '2026-04-02', 120, '现金', '6003X', '', '审核员', '经办人', 1);"
                + "INSERT INTO Tb_HSPR_RefundFeesDetail (RefundID, ReceID, RoomSign, CostName, FeesStateDate, FeesEndDate, ChargeDate,"
                + " ChargeAllAmount, BillsSign, RefundAllAmount, RefundMemo) VALUES"
                + " (6003, 6003, 'C-603', '物业费', '2026-01-01', '2026-01-31', '2026-01-05', 100, 'SK6103', 80, '多收<1月>'),"
                + " (6004, 6003, 'C-603', '水费', NULL, NULL, '2026-02-05', 60, 'SK6104', 40, '')");

            Print("退款凭据", 6003, "6003", "");
            string row = Rowdata("Tb_Report_Receipt", 6003);
            // The refund date keeps its dash form, unlike the fees receipt.
            Assert.Contains("<yqr>王&amp;五</yqr><nyr>2026-04-02</nyr><fph>TK6003</fph>", row);
            // The fee period joins start and end with a newline, and the memo's angle brackets are
            // XML-escaped.
            Assert.Contains("<dybh1>C-603</dybh1><fymc1>物业费</fymc1><fyqj1>2026-01-01\n2026-01-31</fyqj1><sksj1>2026-01-05</sksj1>"
                + "<skje1>100.00</skje1><skph1>SK6103</skph1><tkje1>80.00</tkje1><tkbz1>多收&lt;1月&gt;</tkbz1>", row);
            // NULL fee dates leave only the newline.
            Assert.Contains("<fymc2>水费</fymc2><fyqj2>\n</fyqj2>", row);
            Assert.Contains("<tkje2>40.00</tkje2><tkbz2></tkbz2><dybh3></dybh3>", row);
            // 120 equals both the head's RefundAmount and 80 + 40. The paper label is fixed, and
            // the number comes from PaperCode.
            Assert.Contains("<ytdx>120.00</ytdx><ytxx>120.00</ytxx><stdx>120.00</stdx><stxx>120.00</stxx><zjmc>身份证</zjmc><zjhm>6003X</zjhm>", row);
            Assert.Contains("<tkfs>现金</tkfs><shr>审核员</shr><jbr>经办人</jbr>", row);
        }

        [Fact]
        public void PrepaymentRefundVoucherTakesTheAuditAndEachLinesRoom()
        {
            Host.Exec("DELETE FROM Tb_HSPR_PreCostsDetail WHERE PrecID IN (6004, 6005); DELETE FROM Tb_HSPR_PrecRefundAudit WHERE PrecID = 6004;"
                + "DELETE FROM Tb_Report_PreReceipt WHERE CommID = 6004;"
                + "INSERT INTO Tb_HSPR_PreCostsDetail (PrecID, CommID, ReceID, CustName, RoomSign, BillsSign, PrecDate, AccountWay, SourceType,"
                + " IsDelete, PrecAmount, RefundPrecAmount, RepCostNames, PrecMemo, UserName, PrintTimes, DrawIdentityCard) VALUES"
                + " (6004, 6004, 6004, '赵六', 'D-604', 'YT6004', '2026-05-01', 8, 0, 0, -150, 150, '', '退余额&销户', '经办人', 1, '6004X'),"
                + " (6005, 6004, 6004, '赵六', 'D-605', 'YT6004', '2026-05-01', 8, 0, 0, -50, 50, '', '', '经办人', 1, '6004X');"
                + "INSERT INTO Tb_HSPR_PrecRefundAudit (PrecID, IsAudit, IsDelete, SubAmount, SubMemo, AuditUserName) VALUES"
                + " (6004, 1, 0, 150, '客户搬离', '审核员')");

            // Both lines hold negative PrecAmount values and share ReceID 6004.
            Print("预交退款凭据", 6004, "6004", "");
            string row = Rowdata("Tb_Report_PreReceipt", 6004);
            Assert.Contains("<dybh1>D-604</dybh1><fymc1>全部费用</fymc1>", row);
            // The negative 150 prints as a positive received and refunded amount, and the refund
            // note comes from the audit's SubMemo.
            Assert.Contains("<skje1>150.00</skje1><skph1></skph1><tkje1>150.00</tkje1><tkbz1>客户搬离</tkbz1>", row);
            // Each line keeps its own room.
            Assert.Contains("<dybh2>D-605</dybh2>", row);
            // 200 = 150 + 50.
            Assert.Contains("<ytdx>200.00</ytdx><ytxx>200.00</ytxx>", row);
            // The ID number comes from DrawIdentityCard, the escaped note from PrecMemo, and the
            // auditor from the audit row.
            Assert.Contains("<zjhm>6004X</zjhm><bz>退余额&amp;销户</bz><jbr>经办人</jbr><shr>审核员</shr>", row);
            Assert.Contains("<cs>退款时间:", row);
        }
    }
}
