/*
 * Provides a base for report classes: each subclass supplies GetReportData, and the concrete
 * helpers here read receipt data from the database, reshape fee detail rows, and render them into
 * XML-style ROW text for printing. CombRows walks fee detail rows in their stored order, merges
 * adjacent rows that continue each other and passes each merged group to AddNewRow, which writes
 * one row into a table shaped like the one CreDataTableTemp builds. GetPageRow then takes one
 * page-sized slice of such a table and appends a ROW element built from header, footer and bottom
 * templates to a StringBuilder. InsertReportReceipt or InsertReportPayment can store that text.
 * The class has no fields; each database helper creates its own TWBusinRule from the connection
 * string it is given, so calls share no state.
 */
using System;
using DBComTables.Charges;
using BusinessRule;


namespace ReportSuper
{
    /// <summary>
    /// Only GetReportData is abstract. Every other member is an ordinary helper that reads nothing
    /// but its arguments and the database, so a subclass can call them in any combination.
    /// </summary>
    public abstract class Report
    {
        /// <summary>
        /// 报表批量打印-报表提供的入口方法
        /// </summary>
        /// <param name="Ds"></param>
        public abstract string GetReportData(System.Data.DataSet Ds,string Attribute);

        public Report()
        {
        }

        /// <summary>
        /// Parses an XML string into a new DataSet through a StringReader wrapped by an
        /// XmlTextReader, and closes both readers on every path out of the try block.
        /// </summary>
        protected System.Data.DataSet XmlToDataSet(string xmlStr)
        {

            // An empty string returns null without parsing. A null string still takes this branch,
            // and the StringReader constructor then throws ArgumentNullException, which the catch
            // block rethrows.
            if (xmlStr != "")
            {
                System.IO.StringReader StrStream = null;
                System.Xml.XmlTextReader Xmlrdr = null;
                try
                {
                    System.Data.DataSet myDataSet = new System.Data.DataSet();
                    StrStream = new System.IO.StringReader(xmlStr);
                    Xmlrdr = new System.Xml.XmlTextReader(StrStream);
                    // With no resolver, the reader does not fetch DTDs or external entities that
                    // the XML refers to, so parsing needs only the string itself.
                    Xmlrdr.XmlResolver = null;
                    // With no inline schema, ReadXml infers the tables and columns from the
                    // element structure, and the inferred columns hold strings.
                    myDataSet.ReadXml(Xmlrdr);
                    return myDataSet;
                }
                catch (Exception ex)
                {
                    // Any parse or read error reaches the caller as an exception, and the finally
                    // block still closes the readers first.
                    throw ex;
                }
                finally
                {
                    // The readers are closed only if the XmlTextReader was created. If the
                    // StringReader constructor throws, neither reader exists and there is nothing
                    // to close.
                    if (Xmlrdr != null)
                    {
                        Xmlrdr.Close();
                        StrStream.Close();
                        Xmlrdr.Close();
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first table of the parsed set. An empty string gives a null DataSet, so the
        /// Tables access throws NullReferenceException. XML from which no table can be inferred
        /// throws IndexOutOfRangeException at Tables[0].
        /// </summary>
        public System.Data.DataTable XmlToDatatTable(string xmlStr)
        {
            System.Data.DataSet dataSet = XmlToDataSet(xmlStr);
            System.Data.DataTable dataTable = dataSet.Tables[0];
            return dataTable;
        }
        /// <summary>
        /// 装载预收款
        /// </summary>
        /// <param name="iReceID"></param>
        /// <param name="LoginSQLConnStr"></param>
        /// <returns></returns>
        public decimal LoadPreAmount(long iReceID, string LoginSQLConnStr)
        {
            // Adds two sums for one receipt id: every OffsetAmount in the prepayment-offset detail
            // rows for that receipt, plus the PrecAmount of prepayment cost rows that match the
            // narrower filter further down. Returns 0 when neither query finds a row.
            decimal PreAmount = 0;
            //发生预收转抵扣的金额
            string strTemp = " and ReceID = " + iReceID.ToString() + " ";
            // SQLEx holds a condition fragment that starts with "and". The id is a long, so its
            // text contains only digits and an optional sign.
            DBComTables.Charges.TbHSPROffsetPreDetail thH_OffsetPre = new DBComTables.Charges.TbHSPROffsetPreDetail();
            thH_OffsetPre.SQLEx = strTemp;
            // The table object is passed by ref to the filter call, and the rows come back as a
            // DataTable that is disposed after summing.
            System.Data.DataTable dTableOffsetPre = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_OffsetPreDetail_Base_Filter(ref thH_OffsetPre);
            foreach (System.Data.DataRow dr in dTableOffsetPre.Rows)
            {
                // Each value goes to string and then through StrToDec, so values of any column
                // type are added as decimals.
                PreAmount += AppGlobal.StrToDec(dr["OffsetAmount"].ToString());
            }
            dTableOffsetPre.Dispose();

            //自动转移
            strTemp = " and ReceID = " + iReceID.ToString() + " and IsDelete = 0 and PrecMemo = '自动转移' and SourceType = 1 and AccountWay = 3 ";
            // This second query counts only rows that are not deleted, whose memo is the literal
            // 自动转移, and whose SourceType is 1 and AccountWay is 3. Changing any of these literals
            // changes which prepayments are added.
            DBComTables.Charges.TbHSPRPreCostsDetail thH_PreCosts = new DBComTables.Charges.TbHSPRPreCostsDetail();
            thH_PreCosts.SQLEx = strTemp;
            System.Data.DataTable dTablePreCosts = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_PreCostsDetail_Base_Filter(ref thH_PreCosts);
            foreach (System.Data.DataRow dr in dTablePreCosts.Rows)
            {
                PreAmount += AppGlobal.StrToDec(dr["PrecAmount"].ToString());
            }
            dTablePreCosts.Dispose();

            // This is the offset total plus the automatic-transfer total. For example, offsets of
            // 30 and 20 plus one matching transfer of 50 return 100.
            return PreAmount;
        }

        /// <summary>
        /// 装载预收款
        /// </summary>
        /// <param name="iReceID"></param>
        /// <param name="LoginSQLConnStr"></param>
        /// <returns></returns>
        public decimal LoadOldSumPrecAmount(long iReceID, string LoginSQLConnStr)
        {
            // Adds up the OldPrecAmount column over every prepayment-offset detail row for the
            // receipt. It uses the same filter as the first query in LoadPreAmount but sums a
            // different column, and returns 0 when there are no rows.
            decimal PreAmount = 0;
            //发生预收转抵扣的金额
            string strTemp = " and ReceID = " + iReceID.ToString() + "  ";
            DBComTables.Charges.TbHSPROffsetPreDetail thH_OffsetPre = new DBComTables.Charges.TbHSPROffsetPreDetail();
            thH_OffsetPre.SQLEx = strTemp;
            System.Data.DataTable dTableOffsetPre = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_OffsetPreDetail_Base_Filter(ref thH_OffsetPre);
            // An empty table gives the same result without this check, because the loop would not
            // run.
            if (dTableOffsetPre.Rows.Count > 0)
            {
                for (int i = 0; i < dTableOffsetPre.Rows.Count; i++)
                {
                    // Rows are read by index here. The result is the same as the foreach used in
                    // LoadPreAmount.
                    PreAmount += AppGlobal.StrToDec(dTableOffsetPre.Rows[i]["OldPrecAmount"].ToString());
                }
            }
            dTableOffsetPre.Dispose();
           
            return PreAmount;
        }

        //加载收费方式 ---抓取一条交易表的款项类型作为收费方式

        public string LoadChargeMode(long ReceID, string LoginSQLConnStr)
        {
            // Joins every payment-mode row for the receipt, not just one, into "Mode(Amount)"
            // items separated by commas. For example, two rows A/100.00 and B/50.00 give
            // "A(100.00),B(50.00)". No rows give an empty string.
            string ChargeMode = "";
            string strTemp = " and ReceID = " + ReceID.ToString() + " ";
            System.Data.DataTable dTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_FeesReceiptsMode_Filter(strTemp);
            foreach (System.Data.DataRow dr in dTable.Rows)
            {
                // The comma is added only once a first item exists, so the result never starts or
                // ends with a separator. An item whose mode and amount are both empty still adds
                // "()".
                if (ChargeMode != "")
                {
                    ChargeMode = ChargeMode + "," + dr["ChargeMode"].ToString() + "(" + dr["ChargeAmount"].ToString() + ")";
                }
                else
                {
                    ChargeMode = dr["ChargeMode"].ToString() + "(" + dr["ChargeAmount"].ToString() + ")";
                }
            }
            dTable.Dispose();
            return ChargeMode;
        }

        public string LoadAuditUser(long RefundID, string LoginSQLConnStr)
        {
            // Joins the AuditUserName of every auditing row for the refund id with commas, in the
            // order the filter returns them. Returns an empty string when there are none.
            string AuditUser = "";
            string strSQLExC = " and RefundID = " + RefundID.ToString() + " ";
            System.Data.DataTable dTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_RefundFeesAuditing_Filter(strSQLExC);
            foreach (System.Data.DataRow dr in dTable.Rows)
            {
                // As in LoadChargeMode, the first name is assigned and later names are prefixed
                // with a comma. A user who appears twice is listed twice.
                if (AuditUser != "")
                {
                    AuditUser = AuditUser + "," + dr["AuditUserName"].ToString();
                }
                else
                {
                    AuditUser = dr["AuditUserName"].ToString();
                }
            }
            dTable.Dispose();
            return AuditUser;
        }

        /// <summary>
        /// Builds an empty table with the 22 columns that AddNewRow fills and that GetPageRow reads
        /// through its ColVals names.
        /// </summary>
        public System.Data.DataTable CreDataTableTemp()
        {
            // The first 13 columns hold display text. The last nine receive the digits of
            // TotalAmount, one per column, starting from the last digit. Renaming any of them
            // means changing the writes in AddNewRow and the caller's ColVals to match.
            string[] ColNames = { "RoomSign", "CostName", "YearMonth", "TotalAmount", "LateFeeAmount", "Modulus", "BeginNum", "EndNum", "Amount", "Stand", "Memo", "Summary", "Period", "f", "j", "y", "s", "b", "q", "w", "sw", "bw" };
            System.Data.DataTable dTableTemp = new System.Data.DataTable();

            foreach (string Col in ColNames)
            {
                // Columns added by name alone default to string type, so every value stored later
                // goes in as text.
                dTableTemp.Columns.Add(Col);
            }
            return dTableTemp;
        }

        /// <summary>
        /// Turns one fee line, or one merged group from CombRows, into a display row. It reads the
        /// pipe-separated key:value memo, picks begin/end values, amount and unit price by fee
        /// kind, builds the period and month label, fills the summary template's $Key$
        /// placeholders, and resolves the room or parking label, sometimes with one more database
        /// query. The row is added to dTableTemp and committed at once.
        /// </summary>
        public void AddNewRow(ref System.Data.DataTable dTableTemp, string strRoomSign, string strCostName, string strMeterSign,
            string strStanMemo, string strMemo, string strFeesStateDate, string strFeesEndDate, decimal iTotalAmount, decimal iLateFeeAmount,
            string strCommID, long iHandID, string strMeterSummary, string strOtherSummary, int CropID, string LoginSQLConnStr)
        {
            System.Data.DataRow newDr = dTableTemp.NewRow();
            string strBeginNum = "";
            string strEndNum = "";
            string strAmount = "";
            string strStand = "";
            string strSummary = "";
            string strPeriod = "";
            string strYearMonth = "";
            // GetStanMemoValue is called once per key. Keys missing from the memo feed the
            // empty-string checks that choose the branches below.
            string num = AppGlobal.GetStanMemoValue(strStanMemo, "Num");
            string Modulus = AppGlobal.GetStanMemoValue(strStanMemo, "Modulus");
            // Replace removes every ".00" substring, so "12.00" becomes "12" while "12.50" stays
            // as it is.
            string Dosage = AppGlobal.GetStanMemoValue(strStanMemo, "Dosage").Replace(".00", "");
            string TotalDosage = AppGlobal.GetStanMemoValue(strStanMemo, "TotalDosage").Replace(".00", "");
            // The unit price is rounded to two decimal places and then kept as text. It is used as
            // the fallback price and fills the $StanAmount$ and $FeesStanAmount$ placeholders.
            string StanAmount = decimal.Round(AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(strStanMemo, "StanAmount")), 2).ToString();//装载单价
            string CalcDays = AppGlobal.GetStanMemoValue(strStanMemo, "CalcDays");
            string strStartDegree = AppGlobal.GetStanMemoValue(strStanMemo, "StartDegree").Replace(".00", "");
            string strEndDegree = AppGlobal.GetStanMemoValue(strStanMemo, "EndDegree").Replace(".00", "");

            string Price = AppGlobal.GetStanMemoValue(strStanMemo, "Price");
            //停车场
            string ParkName = AppGlobal.GetStanMemoValue(strStanMemo, "ParkName");
            string CarSign = AppGlobal.GetStanMemoValue(strStanMemo, "CarSign");

            // Every < and > in the memo is swapped for 《 and 》, so neither symbol reaches the Memo
            // column or the text substituted for $Memo$ in the summary.
            strMemo = strMemo.Replace("<", "《");//过滤<符号
            strMemo = strMemo.Replace(">", "》");//过滤>符号

            //分摊字段
            string shareStartDegree = AppGlobal.GetStanMemoValue(strStanMemo, "ShareStartDegree").Replace(".00", "");
            string shareEndDegree = AppGlobal.GetStanMemoValue(strStanMemo, "ShareEndDegree").Replace(".00", "");
            string shareDosage = AppGlobal.GetStanMemoValue(strStanMemo, "ShareDosage");
            string sharePrice = AppGlobal.GetStanMemoValue(strStanMemo, "Price");
            string PoolTypeName = AppGlobal.GetStanMemoValue(strStanMemo, "PoolTypeName");
            string MeterName = AppGlobal.GetStanMemoValue(strStanMemo, "MeterName");
            string Location = AppGlobal.GetStanMemoValue(strStanMemo, "Location");

            // An empty memo uses the fee dates as begin and end, leaves amount and price blank,
            // and takes the non-meter summary template.
            if (strStanMemo == "")
            {
                strBeginNum = strFeesStateDate;
                strEndNum = strFeesEndDate;
                strAmount = "";
                strStand = "";
                strSummary = strOtherSummary;

            }
            else
            {
                // A Num value marks an area-based fee. The dates stay as begin and end, the amount
                // is Num followed by ㎡, and the price is the rounded StanAmount.
                if (num != "")//概算面积
                {
                    strBeginNum = strFeesStateDate;
                    strEndNum = strFeesEndDate;
                    strAmount = num + "㎡";
                    strStand = StanAmount;
                    // This only changes num, which is used later for $Num$. The Amount column
                    // already holds the area value set above.
                    if (strCommID == "100022")
                    {
                        num = "";
                    }
                    // Substring(0, 4) throws ArgumentOutOfRangeException when strCommID has fewer
                    // than four characters. The same holds for the other four-character prefix
                    // checks below.
                    if (strCommID.Substring(0, 4) == "1279" || strCommID.Substring(0, 4) == "1270")
                    {
                        num = "面积:" + num + "㎡";
                    }
                    strSummary = strOtherSummary;
                }
                else
                {
                    // For a meter row without a StartDegree in its memo, no branch runs. BeginNum,
                    // EndNum, Amount and Stand stay empty and strSummary stays "", so every
                    // placeholder replacement below leaves an empty summary.
                    if (strMeterSign != "")//仪表
                    {
                        if (strStartDegree != "")
                        {
                            // Meter readings replace the dates as begin and end, except for
                            // CommIDs starting 1200, where the fee dates are restored.
                            strBeginNum = strStartDegree;
                            strEndNum = strEndDegree;
                            if (strCommID.Substring(0, 4) == "1200")//脱机停车场
                            {
                                strBeginNum = strFeesStateDate;
                                strEndNum = strFeesEndDate;
                            }
                            // The amount is TotalDosage, falling back to Dosage. The price is
                            // Price, falling back to the rounded StanAmount.
                            strAmount = TotalDosage;
                            strStand = Price;

                            //如果这两个字段没有传过来,那么使用备注的数据
                            if (strAmount == "" && Dosage != "")
                            {
                                strAmount = Dosage;
                            }
                            //如果数据仍然是空的.那么展示保存的单价和单次用量
                            if (strStand == "" && StanAmount != "")
                            {
                                strStand = StanAmount;
                            }
                            strSummary = strMeterSummary;
                        }
                    }
                    else
                    {
                        // A memo counts as shared usage if the text "ShareDosage" appears anywhere
                        // in it. This is the same substring test CombRows uses when it rebuilds
                        // shared memos.
                        if (strStanMemo.IndexOf("ShareDosage") > -1)//如果是分摊用量
                        {
                            strBeginNum = shareStartDegree;
                            strEndNum = shareEndDegree;
                            // The shared branch reads the Share-prefixed degree keys. Its price is
                            // the plain Price key, and it has no StanAmount fallback for the
                            // price.
                            strAmount = shareDosage;
                            strStand = sharePrice;
                            if (strAmount == "" && Dosage != "")
                            {
                                strAmount = Dosage;
                            }
                            strSummary = strMeterSummary;
                        }
                        else
                        {

                            if (strStartDegree != "")
                            {
                                // A non-meter row that still carries StartDegree is shown like a
                                // meter reading, with the meter summary template.
                                strBeginNum = strStartDegree;
                                strEndNum = strEndDegree;

                                strAmount = TotalDosage;
                                //如果这两个字段没有传过来,那么使用备注的数据
                                strStand = Price;
                                // The amount tries TotalDosage, then Dosage, then CalcDays, and
                                // stops at the first non-empty one. The price is Price with no
                                // fallback.
                                if (strAmount == "" && Dosage != "")
                                {
                                    strAmount = Dosage;
                                }

                                //如果strAmount总用量没有传递过来的话,而且备注中保存用量信息的字段也是空的话,才使用日产的用量
                                if (strAmount == "" && CalcDays != "")
                                {
                                    // This fallback runs only when both TotalDosage and Dosage
                                    // were empty, so CalcDays can never overwrite a dosage value.
                                    strAmount = CalcDays;
                                }
                                strSummary = strMeterSummary;
                            }
                            else
                            {
                                // With no readings at all, the row looks like the empty-memo case:
                                // dates as begin and end, a blank amount and price, and the
                                // non-meter template.
                                strBeginNum = strFeesStateDate;
                                strEndNum = strFeesEndDate;
                                strAmount = "";
                                strStand = "";
                                strSummary = strOtherSummary;
                            }
                        }
                    }
                }

            }

            // For parking rows, ParkName and CarSign are added straight onto the end of the memo
            // with no separator. The memo was already filtered for < and > above, so these two
            // values are not filtered.
            if (iHandID != 0)
            {
                //停车场的显示 规则变更 车位在摘要

                strMemo += AppGlobal.GetStanMemoValue(strStanMemo, "ParkName");
                strMemo += AppGlobal.GetStanMemoValue(strStanMemo, "CarSign");
            }


            // Period and YearMonth are filled only when both dates are present. Otherwise both
            // stay empty.
            if (strFeesStateDate != ""
                && strFeesEndDate != "")
            {
                DateTime BeginDate = AppGlobal.StrToDate(strFeesStateDate);
                DateTime EndDate = AppGlobal.StrToDate(strFeesEndDate);
                // Period is built as month月day日--month月day日 with no year and no zero padding. It
                // is computed before the one-day shift below, so it always shows the original
                // start date.
                strPeriod = BeginDate.Month + "月" + BeginDate.Day + "日--" + EndDate.Month + "月" + EndDate.Day + "日";

                // For meter rows of the four listed CommIDs, the start date moves forward one day.
                // This changes the YearMonth label and the $FeesStateDate$ and $FeesStateEndDate$
                // text, but not BeginNum, which was set earlier from the unshifted date.
                if (strMeterSign != ""
                    //电力管理
                    && (strCommID == "126101"
                     || strCommID == "140901"
                     || strCommID == "140902"

                    || strCommID == "124002"
                    ))
                {
                    BeginDate = BeginDate.AddDays(1);
                    strFeesStateDate = BeginDate.ToShortDateString();
                }


                // Year*100+Month gives one number per calendar month, so equal values mean the
                // start and end fall in the same month of the same year. In that case the label is
                // year年month月.
                if (BeginDate.Year * 100 + BeginDate.Month == EndDate.Year * 100 + EndDate.Month)
                {
                    strYearMonth = BeginDate.Year + "年" + BeginDate.Month + "月";
                }
                else
                {
                    // When the range crosses months, the default label uses two-digit years:
                    // yy.M.D-yy.M.D. It takes the last two characters of a four-digit year.
                    strYearMonth = BeginDate.Year.ToString().Substring(2, 2) + "."
                                   + BeginDate.Month + "." + BeginDate.Day + "-"
                                   + EndDate.Year.ToString().Substring(2, 2) + "."
                                   + EndDate.Month + "." + EndDate.Day;

                    // Each override below replaces the label built before it. The CommID checks
                    // come after the CropID check, so a CommID match wins when both apply.
                    if (CropID == 1427)
                    {
                        strYearMonth = BeginDate.Year + "年" + BeginDate.Month + "月-"
                                       + EndDate.Year + "年" + EndDate.Month + "月";
                    }

                    //电费
                    if (strCommID == "124001")
                    {
                        strYearMonth = BeginDate.Year.ToString().Substring(2, 2) + "/"
                                + BeginDate.Month + "/" + BeginDate.Day + "--"
                                + EndDate.Year.ToString().Substring(2, 2) + "/"
                                + EndDate.Month + "/" + EndDate.Day;
                    }
                    //公摊
                    if (strCommID == "121004")
                    {
                        // ToShortDateString follows the current culture, so this label's date
                        // format depends on the machine's regional settings.
                        strYearMonth = BeginDate.ToShortDateString() + "--" + EndDate.ToShortDateString();
                    }

                    //电费分摊
                    if (strCommID == "121003")
                    {
                        strYearMonth = BeginDate.ToShortDateString() + "--" + EndDate.ToShortDateString();
                    }
                    if (strCommID == "125801")
                    {
                        // This format shows only year and month for each end, for example
                        // year/month--year/month, with no day.
                        strYearMonth = BeginDate.Year + "/" + BeginDate.Month + "--" + EndDate.Year + "/" + EndDate.Month;
                    }

                }
            }

            // The summary template is filled by plain text replacement. No $Key$ token is a
            // substring of another, so the order of replacements does not change the result.
            strSummary = strSummary.Replace("$StartDegree$", AppGlobal.GetStanMemoValue(strStanMemo, "StartDegree").Replace(".00", ""));
            strSummary = strSummary.Replace("$EndDegree$", AppGlobal.GetStanMemoValue(strStanMemo, "EndDegree").Replace(".00", ""));

            //如果带过来的总用量有数据的话就用总用量
            if (TotalDosage != "")
            {
                // $Dosage$ takes TotalDosage when the memo has it and Dosage otherwise, the same
                // preference used for the Amount column.
                strSummary = strSummary.Replace("$Dosage$", TotalDosage);
            }
            else
            {
                strSummary = strSummary.Replace("$Dosage$", Dosage);
            }
            strSummary = strSummary.Replace("$Price$", AppGlobal.GetStanMemoValue(strStanMemo, "Price"));
            strSummary = strSummary.Replace("$Modulus$", AppGlobal.GetStanMemoValue(strStanMemo, "Modulus"));
            strSummary = strSummary.Replace("$LateFeeAmount$", iLateFeeAmount.ToString());

            strSummary = strSummary.Replace("$FeesStateDate$", strFeesStateDate);
            strSummary = strSummary.Replace("$FeesEndDate$", strFeesEndDate);
            strSummary = strSummary.Replace("$StanAmount$", StanAmount);
            // num may already be cleared or prefixed with 面积: by the area branch, so $Num$ can
            // differ from the raw memo value.
            strSummary = strSummary.Replace("$Num$", num);
            strSummary = strSummary.Replace("$Memo$", strMemo);
            //增加停车场
            strSummary = strSummary.Replace("$ParkName$", AppGlobal.GetStanMemoValue(strStanMemo, "ParkName"));
            strSummary = strSummary.Replace("$CarSign$", AppGlobal.GetStanMemoValue(strStanMemo, "CarSign"));

            if (strFeesStateDate != ""
                && strFeesEndDate != "")
            {
                // The composite placeholders produce a labelled segment ending in a semicolon when
                // their data is present, and disappear completely when it is not.
                strSummary = strSummary.Replace("$FeesStateEndDate$", strFeesStateDate + "至" + strFeesEndDate + ";");
            }
            else
            {
                strSummary = strSummary.Replace("$FeesStateEndDate$", "");
            }

            // A price text of exactly "0" counts as absent, the same as empty, so no unit-price
            // segment is printed.
            if (StanAmount != ""
                && StanAmount != "0")
            {
                strSummary = strSummary.Replace("$FeesStanAmount$", "单价:" + StanAmount + ";");
            }
            else
            {
                strSummary = strSummary.Replace("$FeesStanAmount$", "");
            }

            if (iLateFeeAmount != 0)
            {
                strSummary = strSummary.Replace("$FeesLateFeeAmount$", "滞纳金:" + iLateFeeAmount + ";");
            }
            else
            {
                strSummary = strSummary.Replace("$FeesLateFeeAmount$", "");
            }

            // Either parking value alone is enough to print the segment. A missing CarSign leaves
            // empty parentheses.
            if (ParkName != "" || CarSign != "")
            {
                strSummary = strSummary.Replace("$ParkNameCarSign$", "车位:" + ParkName + "(" + CarSign + ");");
            }
            else
            {
                strSummary = strSummary.Replace("$ParkNameCarSign$", "");
            }
            // For the listed CropIDs the given room label is always used. For others, parking rows
            // (HandID not zero) look up the parking-hand record instead.
            if (CropID == 1287 || CropID == 1292 || CropID == 1219 || CropID == 1299 || CropID == 1416 || CropID == 1411)
            {
                newDr["RoomSign"] = strRoomSign;
            }
            else
            {
                if (iHandID != 0)
                {
                    // HandID is a long, so the filter text contains only digits and an optional
                    // sign.
                    string strSQLExC = " and HandID = " + iHandID + " ";
                    DBComTables.HSPR.TbHSPRParkingHand tbParkingHand = new DBComTables.HSPR.TbHSPRParkingHand();
                    tbParkingHand.SQLEx = strSQLExC;
                    System.Data.DataTable dTemp = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_ParkingHand_Base_Filter(ref tbParkingHand);
                    if (dTemp.Rows.Count > 0)
                    {
                        // If the record's own CommID is one of the four listed, its RoomSign is
                        // shown. Otherwise its ParkName is shown. Only the first returned record
                        // is read.
                        if (dTemp.Rows[0]["CommID"].ToString() == "130718" || dTemp.Rows[0]["CommID"].ToString() == "121906" || dTemp.Rows[0]["CommID"].ToString() == "100101" || dTemp.Rows[0]["CommID"].ToString() == "121801")
                        {
                            //在界面上显示的就是凭证号，其他地方都是ParkName
                            newDr["RoomSign"] = dTemp.Rows[0]["RoomSign"].ToString();
                        }
                        else
                        {
                            newDr["RoomSign"] = dTemp.Rows[0]["ParkName"].ToString();
                        }

                    }
                    else
                    {
                        // With no matching parking record, the room label is blank instead of
                        // falling back to strRoomSign.
                        newDr["RoomSign"] = "";
                    }
                }
                else
                {
                    newDr["RoomSign"] = strRoomSign;
                }
            }


            newDr["CostName"] = strCostName;
            newDr["YearMonth"] = strYearMonth;
            // When called from CombRows, this amount already includes the late fee, because
            // CombRows passes due plus late amounts.
            newDr["TotalAmount"] = iTotalAmount.ToString();
            newDr["LateFeeAmount"] = iLateFeeAmount.ToString();
            newDr["Modulus"] = Modulus;


            newDr["BeginNum"] = strBeginNum;
            newDr["EndNum"] = strEndNum;
            newDr["Amount"] = strAmount;
            newDr["Stand"] = strStand;



            newDr["Memo"] = strMemo;
            newDr["Summary"] = strSummary;
            newDr["Period"] = strPeriod;
            // These names match the last nine columns made by CreDataTableTemp. Vals[0] receives
            // the last digit.
            string[] Vals = { "f", "j", "y", "s", "b", "q", "w", "sw", "bw" };

            // The decimal's text is used without the point. For example, 123.45 gives "12345", so
            // f=5, j=4, y=3, s=2, b=1 and the rest stay empty. The text keeps the decimal's scale,
            // so 120.50 gives five digits. A minus sign, if any, is stored like a digit.
            char[] NumChar = iTotalAmount.ToString().Replace(".", "").ToCharArray();
            for (int i = NumChar.Length - 1; i >= 0; i--)
            {
                // More than nine characters index past the end of Vals and throw
                // IndexOutOfRangeException before the row is added.
                newDr[Vals[NumChar.Length - 1 - i]] = NumChar[i].ToString();
            }
            dTableTemp.Rows.Add(newDr);
            // AcceptChanges marks the new row, and the whole table, as Unchanged.
            dTableTemp.AcceptChanges();
        }


        /// <summary>
        /// Walks dTableDetail in its stored order and adds DueAmount, ChargeAmount, LateFeeAmount
        /// and waivAmount of every row into the ref totals. When strIsComb is "1", runs of adjacent
        /// rows with the same keys that continue each other are collapsed into one AddNewRow call.
        /// Otherwise each row gets its own call. Rows are compared only with the next row, so
        /// matching rows separated by a different row are not merged.
        /// </summary>
        public void CombRows(System.Data.DataTable dTableDetail, string strIsComb, string LoginCommID, string strMeterSummary, string strOtherSummary,
            ref System.Data.DataTable dTableTemp, ref decimal SumAmount, ref decimal SumChargeAmount, ref decimal SumLateAmount, ref decimal SumWaivAmount
            , string LoginSQLConnStr)
        {
            long CostID = 0;
            long CustID = 0;
            long RoomID = 0;
            long HandID = 0;
            long IncidentID = 0;
            long LeaseContID = 0;
            long ContID = 0;
            decimal PerStanAmount = 0;
            string MeterSign = "";
            string FeesStateDate = "";
            string FeesEndDate = "";
            string StanMemo = "";
            string FeesMemo = "";
            string CostName = "";
            string FeesDueDate = "";
            string RoomSign = "";
            decimal DueAmount = 0;
            decimal ChargeAmount = 0;
            decimal LateFeeAmount = 0;
            decimal WaivAmount = 0;
            decimal DueLateAmount = 0;

            decimal StartDegree = 0;
            decimal EndDegree = 0;
            decimal Dosage = 0;
            decimal ExtraDosage =0;
            decimal TotalDosage = 0;
            decimal Price = 0;
            decimal Modulus = 0;

            decimal shareStartDegree = 0;
            decimal shareEndDegree = 0;
            decimal shareDosage = 0;
            decimal sharePrice = 0;
            string PoolTypeName = "";
            string MeterName = "";
            string Location = "";

            long NewCostID = 0;
            long NewCustID = 0;
            long NewRoomID = 0;
            long NewHandID = 0;
            long NewIncidentID = 0;
            long NewLeaseContID = 0;
            long NewContID = 0;
            decimal NewPerStanAmount = 0;
            string NewMeterSign = "";
            string NextFeesStateDate = "";
            string NextFeesEndDate = "";
            string NewStanMemo = "";

            string NewFeesStateDate = "";
            string NewFeesEndDate = "";
            decimal NewDueAmount = 0;
            decimal NewLateFeeAmount = 0;

            decimal NewStartDegree = 0;
            decimal NewEndDegree = 0;
            decimal NewDosage = 0;
            decimal NewExtraDosage = 0;
            decimal NewTotalDosage = 0;
            decimal NewPrice = 0;
            decimal NewModulus = 0;

            decimal NewshareStartDegree = 0;
            decimal NewshareEndDegree = 0;
            decimal NewshareDosage = 0;
            decimal NewsharePrice = 0;
            string NewPoolTypeName = "";
            string NewMeterName = "";
            string NewLocation = "";

            // -9999 means no start reading has been captured for the current group. A real reading
            // of exactly -9999 would be taken as not captured.
            decimal OldStartDegree = -9999;
            decimal OldEndDegree = 0;
            decimal OldDosage = 0;
            decimal OldExtraDosage = 0;
            decimal OldTotalDosage = 0;
            decimal OldPrice = 0;
            decimal OldModulus = 0;

            decimal OldshareStartDegree = -9999;
            decimal OldshareEndDegree = 0;
            decimal OldshareDosage = 0;
            decimal OldsharePrice = 0;
            string OldPoolTypeName = "";
            string OldMeterName = "";
            string OldLocation = "";


            // The New* and Old* variables carry the running merged group across loop iterations.
            // They are reset only after a row is emitted.
            bool IsComb = false;
            FeesEndDate = "";
            NewFeesStateDate = "";
            NewFeesEndDate = "";
            NewDueAmount = 0;
            NewLateFeeAmount = 0;

            // The first four characters of the login CommID become the CropID that AddNewRow uses
            // for its label and room rules. A shorter CommID throws here.
            int iCorpID = AppGlobal.StrToInt(LoginCommID.Substring(0, 4));
            int DataCount = dTableDetail.Rows.Count;
            int i = 0;
            // i follows the foreach position, so dTableDetail.Rows[i + 1] below is always the row
            // after dr.
            foreach (System.Data.DataRow dr in dTableDetail.Rows)
            {
                CostID = AppGlobal.StrToLong(dr["CostID"].ToString());
                CustID = AppGlobal.StrToLong(dr["CustID"].ToString());
                RoomID = AppGlobal.StrToLong(dr["RoomID"].ToString());
                HandID = AppGlobal.StrToLong(dr["HandID"].ToString());
                IncidentID = AppGlobal.StrToLong(dr["IncidentID"].ToString());
                LeaseContID = AppGlobal.StrToLong(dr["LeaseContID"].ToString());
                ContID = AppGlobal.StrToLong(dr["ContID"].ToString());
                PerStanAmount = AppGlobal.StrToDec(dr["PerStanAmount"].ToString());
                MeterSign = dr["MeterSign"].ToString();
                FeesStateDate = AppGlobal.StrDateToDate(dr["FeesStateDate"].ToString());
                FeesEndDate = AppGlobal.StrDateToDate(dr["FeesEndDate"].ToString());
                StanMemo = dr["StanMemo"].ToString();
                FeesMemo = dr["FeesMemo"].ToString();
                CostName = dr["CostName"].ToString();
                FeesDueDate = dr["FeesDueDate"].ToString();
                RoomSign = dr["RoomSign"].ToString();
                DueAmount = AppGlobal.StrToDec(dr["DueAmount"].ToString());
                ChargeAmount = AppGlobal.StrToDec(dr["ChargeAmount"].ToString());
                LateFeeAmount = AppGlobal.StrToDec(dr["LateFeeAmount"].ToString());
                WaivAmount = AppGlobal.StrToDec(dr["waivAmount"].ToString());

                // Meter fields are read only for meter rows. On other rows the values from the
                // last meter row stay in these variables.
                if (MeterSign != "")
                {
                    StartDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "StartDegree"));
                    EndDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "EndDegree"));
                    Dosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "Dosage"));
                    ExtraDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "ExtraDosage"));
                    TotalDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "TotalDosage"));
                    Price = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "Price"));
                    Modulus = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "Modulus"));
                }

                // Shared fields are read only when the memo contains ShareDosage. Otherwise
                // earlier values stay in these variables, as with the meter fields.
                if (StanMemo.IndexOf("ShareDosage") > -1)
                {
                    shareStartDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "StartDegree"));
                    shareEndDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "EndDegree"));
                    shareDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "ShareDosage"));
                    sharePrice = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(StanMemo, "Price"));
                    PoolTypeName = AppGlobal.GetStanMemoValue(StanMemo, "PoolTypeName");
                    MeterName = AppGlobal.GetStanMemoValue(StanMemo, "MeterName");
                    Location = AppGlobal.GetStanMemoValue(StanMemo, "Location");
                }

                // Each row's contribution to a merged group is its due amount plus its late fee.
                // The SumAmount total, however, adds only the due amount.
                DueLateAmount = DueAmount + LateFeeAmount;
                SumAmount += DueAmount;
                SumChargeAmount += ChargeAmount;
                SumLateAmount += LateFeeAmount;
                SumWaivAmount += WaivAmount;
                // Only the exact string "1" turns merging on. Any other value, including null or
                // "true", emits every row on its own.
                if (strIsComb == "1")//对于同一房间的多台仪表是否进行合并计算
                {

                    // The last row has no next row to compare with, so it always closes the
                    // current group.
                    if (i < DataCount - 1)
                    {
                        System.Data.DataRow newDr = dTableDetail.Rows[i + 1];

                        NewCostID = AppGlobal.StrToLong(newDr["CostID"].ToString());
                        NewCustID = AppGlobal.StrToLong(newDr["CustID"].ToString());
                        NewRoomID = AppGlobal.StrToLong(newDr["RoomID"].ToString());
                        NewHandID = AppGlobal.StrToLong(newDr["HandID"].ToString());
                        NewIncidentID = AppGlobal.StrToLong(newDr["IncidentID"].ToString());
                        NewLeaseContID = AppGlobal.StrToLong(newDr["LeaseContID"].ToString());
                        NewContID = AppGlobal.StrToLong(newDr["ContID"].ToString());
                        NewPerStanAmount = AppGlobal.StrToDec(newDr["PerStanAmount"].ToString());
                        NewMeterSign = newDr["MeterSign"].ToString();
                        NextFeesStateDate = AppGlobal.StrDateToDate(newDr["FeesStateDate"].ToString());
                        NextFeesEndDate = AppGlobal.StrDateToDate(newDr["FeesEndDate"].ToString());
                        NewStanMemo = newDr["StanMemo"].ToString();

                        if (NewMeterSign != "")
                        {
                            NewStartDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "StartDegree"));
                            NewEndDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "EndDegree"));
                            NewDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "Dosage"));
                            NewExtraDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "ExtraDosage"));
                            NewTotalDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "TotalDosage"));
                            NewPrice = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "Price"));
                            NewModulus = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "Modulus"));
                        }

                        if (NewStanMemo.IndexOf("ShareDosage") > -1)
                        {
                            NewshareStartDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "StartDegree"));
                            NewshareEndDegree = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "EndDegree"));
                            NewshareDosage = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "ShareDosage"));
                            NewsharePrice = AppGlobal.StrToDec(AppGlobal.GetStanMemoValue(NewStanMemo, "Price"));
                            NewPoolTypeName = AppGlobal.GetStanMemoValue(NewStanMemo, "PoolTypeName");
                            NewMeterName = AppGlobal.GetStanMemoValue(NewStanMemo, "MeterName");
                            NewLocation = AppGlobal.GetStanMemoValue(NewStanMemo, "Location");
                        }

                        // Two rows can merge only if all these ids, the meter sign and the
                        // per-unit standard amount are equal. Any difference closes the group at
                        // the current row.
                        if (NewCostID == CostID
                            && NewCustID == CustID
                            && NewRoomID == RoomID
                            && NewHandID == HandID
                            && NewMeterSign == MeterSign
                            && IncidentID == NewIncidentID
                            && LeaseContID == NewLeaseContID
                            && ContID == NewContID
                            && PerStanAmount == NewPerStanAmount)
                        {
                            if (MeterSign != "")
                            {
                                // Meter rows continue a group only when this row's end reading
                                // equals the next row's start reading and price and modulus are
                                // unchanged. For example, readings 100 to 150 followed by 150 to
                                // 210 merge into 100 to 210.
                                if (EndDegree == NewStartDegree
                                    && Price == NewPrice
                                    && Modulus == NewModulus)
                                {
                                    if (NewFeesStateDate == "")
                                    {
                                        // The group's start date is taken from its first row only.
                                        // Every merged row moves the end date forward.
                                        NewFeesStateDate = FeesStateDate;
                                    }
                                    NewFeesEndDate = FeesEndDate;
                                    NewDueAmount += DueLateAmount;
                                    NewLateFeeAmount += LateFeeAmount;



                                    // The start reading is kept from the group's first row. The
                                    // end reading, price and modulus follow the latest row, and
                                    // the dosages add up.
                                    if (OldStartDegree == -9999)
                                    {
                                        OldStartDegree = StartDegree;
                                    }
                                    OldEndDegree = EndDegree;
                                    OldDosage += Dosage;
                                    OldExtraDosage += ExtraDosage;
                                    OldTotalDosage += TotalDosage;
                                    OldPrice = Price;
                                    OldModulus = Modulus;


                                    // IsComb false means this row was absorbed into the group and
                                    // nothing is emitted this iteration.
                                    IsComb = false;

                                }
                                else
                                {
                                    IsComb = true;
                                }
                            }
                            else
                            {
                                if (StanMemo.IndexOf("ShareDosage") > -1)
                                {
                                    // Shared-usage rows continue a group when the shared end
                                    // reading meets the next shared start reading and the price is
                                    // unchanged.
                                    if (shareEndDegree == NewshareStartDegree
                                        && sharePrice == NewsharePrice)

                                    {
                                        if (NewFeesStateDate == "")
                                        {
                                            NewFeesStateDate = FeesStateDate;
                                        }
                                        NewFeesEndDate = FeesEndDate;
                                        NewDueAmount += DueLateAmount;
                                        NewLateFeeAmount += LateFeeAmount;



                                        // The sentinel check keeps the first shared start reading,
                                        // in the same way as the meter branch above.
                                        OldshareStartDegree = OldshareStartDegree == -9999 ? shareStartDegree : OldshareStartDegree;
                                        OldshareEndDegree = shareEndDegree;
                                        OldshareDosage += shareDosage;
                                        OldsharePrice = sharePrice;

                                        IsComb = false;

                                    }
                                    else
                                    {
                                        IsComb = true;
                                    }
                                }
                                else
                                {
                                    //非仪表
                                    if (AppGlobal.StrToDate(FeesEndDate).AddDays(1) == AppGlobal.StrToDate(NextFeesStateDate))
                                    {
                                        // Reached for rows with no meter and no shared usage, and
                                        // only when the current end date plus one day is the next
                                        // row's start date. For example, a row ending on a month's
                                        // last day followed by one starting on the next month's
                                        // first day merges, and any gap or overlap closes the
                                        // group.
                                        if (NewFeesStateDate == "")
                                        {
                                            NewFeesStateDate = FeesStateDate;
                                        }
                                        NewFeesEndDate = FeesEndDate;
                                        NewDueAmount += DueLateAmount;
                                        NewLateFeeAmount += LateFeeAmount;

                                        IsComb = false;

                                    }
                                    else
                                    {
                                        IsComb = true;
                                    }

                                }

                            }


                        }
                        else
                        {
                            // Rows whose ids differ from the next row's close the group here.
                            IsComb = true;
                        }
                    }
                    else
                    {
                        IsComb = true;
                    }
                }
                else
                {
                    IsComb = true;
                }
                // Emitting folds the current row into the group and then writes one output row for
                // the whole group. A group of one row is just that row.
                if (IsComb)
                {
                    if (NewFeesStateDate == "")
                    {
                        NewFeesStateDate = FeesStateDate;
                    }
                    NewFeesEndDate = FeesEndDate;
                    // Both branches give the same sum as a plain addition, so the current row's
                    // due-plus-late amount is always added to what the group has collected.
                    if (NewDueAmount != 0)
                    {
                        NewDueAmount += DueLateAmount;
                    }
                    else
                    {
                        NewDueAmount = DueLateAmount;
                    }

                    if (NewLateFeeAmount != 0)
                    {
                        NewLateFeeAmount += LateFeeAmount;
                    }
                    else
                    {
                        NewLateFeeAmount = LateFeeAmount;
                    }

                    // These updates repeat the accumulation for the closing row. The shared fields
                    // are updated the same way whatever kind of row closes the group.
                    if (OldStartDegree == -9999)
                    {
                        OldStartDegree = StartDegree;
                    }
                    OldEndDegree = EndDegree;
                    OldDosage += Dosage;
                    OldExtraDosage += ExtraDosage;
                    OldTotalDosage += TotalDosage;
                    OldPrice = Price;
                    OldModulus = Modulus;

                    OldshareStartDegree = OldshareStartDegree == -9999 ? shareStartDegree : OldshareStartDegree;
                    OldshareEndDegree = shareEndDegree;
                    OldshareDosage += shareDosage;
                    OldsharePrice = sharePrice;
                    OldPoolTypeName = PoolTypeName;
                    OldMeterName = MeterName;
                    OldLocation = Location;

                    if (MeterSign != "")
                    {
                        // The merged meter group is written as a new memo using the same keys
                        // AddNewRow reads: the first start reading, the last end reading, the
                        // summed dosages, and the last price and modulus. Other keys from the
                        // row's original memo are left out.
                        StanMemo = "StartDegree:" + OldStartDegree.ToString() 
                            + "|EndDegree:" + OldEndDegree.ToString() 
                            + "|Dosage:" + OldDosage.ToString() 
                            + "|ExtraDosage:" + OldExtraDosage.ToString() 
                            + "|TotalDosage:" + OldTotalDosage.ToString() 
                            + "|Price:" + OldPrice.ToString() 
                            + "|Modulus:" + OldModulus.ToString();

                    }
                    else
                    {
                        // Shared groups get a memo with Share-prefixed degree keys, which makes
                        // AddNewRow's shared branch read them. Other rows keep the original memo
                        // of the closing row.
                        if (StanMemo.IndexOf("ShareDosage") > -1)
                        {
                            StanMemo = "ShareStartDegree:" + OldshareStartDegree.ToString() 
                                + "|ShareEndDegree:" + OldshareEndDegree.ToString() 
                                + "|ShareDosage:" + OldshareDosage.ToString()  
                                + "|Price:" + OldsharePrice.ToString() 
                                + "|PoolTypeName:" + OldPoolTypeName.ToString() 
                                + "|MeterName:" + OldMeterName.ToString() 
                                + "|Location:" + OldLocation.ToString();
                        }
                        else
                        {
                            StanMemo = StanMemo;
                        }
                    }
                    // The closing row supplies the room label, cost name, memo text and HandID.
                    // The dates and amounts come from the merged group.
                    AddNewRow(
                        ref dTableTemp, RoomSign, CostName, MeterSign, StanMemo, FeesMemo, NewFeesStateDate, NewFeesEndDate, NewDueAmount, NewLateFeeAmount
                        , LoginCommID
                        , HandID
                        , strMeterSummary
                        , strOtherSummary
                        , iCorpID, LoginSQLConnStr
                        );
                    // Everything is reset so the next row starts a new group. Pool type, meter
                    // name and location are not reset because they are always overwritten before
                    // use.
                    NewFeesStateDate = "";
                    NewFeesEndDate = "";
                    NewDueAmount = 0;
                    NewLateFeeAmount = 0;

                    OldStartDegree = -9999;
                    OldEndDegree = 0;
                    OldDosage = 0;
                    OldExtraDosage = 0;
                    OldTotalDosage = 0;
                    OldPrice = 0;
                    OldModulus = 0;

                    OldshareStartDegree = -9999;
                    OldshareEndDegree = 0;
                    OldshareDosage = 0;
                    OldsharePrice = 0;


                    IsComb = false;
                }

                // Advanced only at the end of each iteration, so it still matches dr's index
                // during the look-ahead.
                i += 1;

            }


        }

        #region 报表批量打印-插入打印数据入库表

        /// <summary>
        /// Inserts one receipt-print record with RepID 0 and PrintTimes 1, copying the given ids,
        /// date, bill sign and the rendered row and command text.
        /// </summary>
        public void InsertReportReceipt(int iCommID, string strBillsDate, string strCustID, string strRoomID, string LoginUserCode
           , string strBillsSign
           , string tRowData
            , string tCommandData
           , string LoginSQLConnStr)
        {
            TbReportReceipt tbReportReceipt = new TbReportReceipt();
            tbReportReceipt.CommID = iCommID;
            tbReportReceipt.RepID = 0;
            tbReportReceipt.PrintDate = strBillsDate;
            // Ids arrive as strings and are converted with StrToLong before being stored.
            tbReportReceipt.CustID = AppGlobal.StrToLong(strCustID);
            tbReportReceipt.RoomID = AppGlobal.StrToLong(strRoomID);
            tbReportReceipt.PrintTimes = 1;
            tbReportReceipt.UserCode = LoginUserCode;
            tbReportReceipt.BillsSign = strBillsSign;
            tbReportReceipt.Rowdata = tRowData.ToString();
            tbReportReceipt.CommandData = tCommandData.ToString();
            // The record is passed by ref to the insert call. Nothing is returned to the caller.
            new BusinessRule.TWBusinRule(LoginSQLConnStr).Report_Receipt_Base_Insert(ref tbReportReceipt);

        }
        #endregion
        /// <summary>
        /// Looks up the print history for one receipt, community, bill sign, print count and bill
        /// type, and formats the first match as a reprint note. Returns an empty string when
        /// nothing matches.
        /// </summary>
        public string GetPrintHis(long iReceID, int CommID, string strBillsSign, int PrintTimes, int BillType, string SQLConnStr)
        {
            string PrintUser = "";

            // The bill sign is treated as an empty string when null, and its single quotes are
            // doubled before being placed inside the quoted literal. The other values are numbers.
            string strTemp = " and ReceID = " + iReceID.ToString() + " and CommID = " + CommID.ToString() + " and BillsSign = '" + (strBillsSign ?? "").Replace("'", "''") + "' and PrintTimes =" + PrintTimes + " and BillType = " + BillType + "";

            TbHSPRPrintReceiptsHis tbPrintRec = new TbHSPRPrintReceiptsHis();
            tbPrintRec.SQLEx = strTemp;
            System.Data.DataTable dTable = new BusinessRule.TWBusinRule(SQLConnStr).HSPR_PrintReceiptsHis_Filter(ref tbPrintRec);
            if (dTable.Rows.Count > 0)
            {
                System.Data.DataRow dr = dTable.Rows[0];
                // The note starts with an ideographic space and puts another one between the user
                // name and the print date. GetPageRow adds it to the end of the reprint notice.
                PrintUser = "　补打人：" + dr["UserName"].ToString() + "　" + dr["PrintDate"].ToString();

            }
            dTable.Dispose();
            return PrintUser;
        }
        #region 报表批量打印-组装回单报表数据模板
        /// <summary>
        /// Appends one ROW element for a zero-based Page. It contains the filled header, one set of
        /// numbered fields for each table row on that page, empty numbered fields up to LimitPage,
        /// then the footer, the bottom section and an optional reprint notice. Multiples is
        /// compared with Page + 1 to decide whether this is the last page.
        /// </summary>
        public void GetPageRow(System.Data.DataTable dTableTemp, int Multiples, int Page, int LimitPage, ref System.Text.StringBuilder tRowData, ref System.Text.StringBuilder tCommandData
           , string strRepHead
            , string strCommName
            , string strCustName
            , string strRoomSign
            , string strBillsDate
            , string strBillsSign

            , decimal SumDueAmount
            , decimal PaidAmount

            , decimal SumWaivAmount
            , decimal LastSumPrecAmount
            , decimal OffsetPrecAmount
            , decimal ThisSumPrecAmount
            , decimal LastPerSurplus
            , decimal ThisPerSurplus
            , decimal SurplusAmount
         , string strChargeMode
            , string strBankName
            , string strBankAccount
            , string strReceMemo
            , string strUserName

            , string strRenderCustName
            , string strReferReason
            , string strAuditUserName
            , string strPrintHis
            , int PrintTimes
            , int IsDelete
            , int CommID

            , string strTemplateHead
             , string strTemplateFoot
              , string strTemplateBottom

            , string[] ColNames
                , string[] ColVals

            , bool IsPrintTimes
            )
        {
            // Each call adds exactly one ROW element, so a caller producing several pages calls
            // this once per page with the same StringBuilder.
            tRowData.Append("<ROW>");
            string templatehead = strTemplateHead;
            // $Page$ shows a one-based page number, while Page itself is used for slicing rows.
            int newPage = Page + 1;
            string F_BillsDate = "";
            if (strBillsDate != "")
            {
                // An empty bill date leaves F_BillsDate blank. Year, Month and Day below are still
                // taken from StrToDate of that string.
                F_BillsDate = AppGlobal.StrToDate(strBillsDate).ToString("yyyy年MM月dd日");
            }
            int Year = AppGlobal.StrToDate(strBillsDate).Year;
            int Month = AppGlobal.StrToDate(strBillsDate).Month;
            int Day = AppGlobal.StrToDate(strBillsDate).Day;
            // Text values are XML-escaped with SecurityElement.Escape before substitution. Numbers
            // and the formatted date are inserted as they are, and the template text itself is
            // appended without escaping.
            templatehead = templatehead.Replace("$RepHead$", System.Security.SecurityElement.Escape(strRepHead));
            templatehead = templatehead.Replace("$CommName$", System.Security.SecurityElement.Escape(strCommName));
            templatehead = templatehead.Replace("$CustName$", System.Security.SecurityElement.Escape(strCustName));
            templatehead = templatehead.Replace("$RoomSign$", System.Security.SecurityElement.Escape(strRoomSign));
            templatehead = templatehead.Replace("$F_BillsDate$", F_BillsDate);
            templatehead = templatehead.Replace("$BillsSign$", System.Security.SecurityElement.Escape(strBillsSign));
            templatehead = templatehead.Replace("$Page$", newPage.ToString());
            templatehead = templatehead.Replace("$Multiples$", Multiples.ToString());
            templatehead = templatehead.Replace("$Year$", Year.ToString());
            templatehead = templatehead.Replace("$Month$", Month.ToString());
            templatehead = templatehead.Replace("$Day$", Day.ToString());
            tRowData.Append(templatehead);

            //计算要打印的记录条数，如果行数没超过第一页或每一行都不满的话，每页最大显示行数，如果超过，当前行数
            int PageRowCount = (Page + 1) * LimitPage;
            // The end index is limited to the table's row count. For example, with 23 rows and
            // LimitPage 10, page 2 covers rows 20 to 22.
            if (PageRowCount > dTableTemp.Rows.Count)
            {
                PageRowCount = dTableTemp.Rows.Count;
            }

            string F_Name = "";
            string F_Value = "";
            int i = 0;
            // i counts the rows actually written on this page, starting at 1, so element names are
            // numbered per page and not per table.
            for (int m = Page * LimitPage; m < PageRowCount; m++)
            {
                i++;
                System.Data.DataRow dr = dTableTemp.Rows[m];
                int j = 0;
                foreach (string Col in ColNames)
                {

                    // ColNames and ColVals are parallel arrays: each output name gets the page row
                    // number added, and each value comes from the table column named at the same
                    // position. ColVals must be at least as long as ColNames.
                    F_Name = Col + i.ToString();
                    F_Value = ColVals[j];

                    // Each cell becomes an element such as name3 holding the escaped cell text. A
                    // ColVals name that is not a column of dTableTemp throws.
                    tRowData.Append("<" + F_Name + ">" + System.Security.SecurityElement.Escape(dr[F_Value].ToString()) + "</" + F_Name + ">");
                    j++;
                }
            }


            // The remaining slots up to LimitPage are filled with empty elements, so every page
            // has the same set of field names. In the example above, fields 4 to 10 are empty.
            for (int s = i + 1; s <= LimitPage; s++)
            {
                foreach (string Col in ColNames)
                {
                    F_Name = Col + s.ToString();
                    tRowData.Append("<" + F_Name + "></" + F_Name + ">");
                }
            }
            //templatefoot
            string templatefoot = strTemplateFoot;
            // Totals are written with decimal ToString, so they keep the scale they were computed
            // with.
            templatefoot = templatefoot.Replace("$SumDueAmount$", SumDueAmount.ToString());
            templatefoot = templatefoot.Replace("$PaidAmount$", PaidAmount.ToString());
            templatefoot = templatefoot.Replace("$SumWaivAmount$", SumWaivAmount.ToString());
            templatefoot = templatefoot.Replace("$LastSumPrecAmount$", LastSumPrecAmount.ToString());
            templatefoot = templatefoot.Replace("$OffsetPrecAmount$", OffsetPrecAmount.ToString());
            templatefoot = templatefoot.Replace("$ThisSumPrecAmount$", ThisSumPrecAmount.ToString());
            templatefoot = templatefoot.Replace("$LastPerSurplus$", LastPerSurplus.ToString());
            templatefoot = templatefoot.Replace("$ThisPerSurplus$", ThisPerSurplus.ToString());
            templatefoot = templatefoot.Replace("$SurplusAmount$", SurplusAmount.ToString());
            templatefoot = templatefoot.Replace("$ChargeMode$", System.Security.SecurityElement.Escape(strChargeMode));
            templatefoot = templatefoot.Replace("$BankName$", System.Security.SecurityElement.Escape(strBankName));
            templatefoot = templatefoot.Replace("$BankAccount$", System.Security.SecurityElement.Escape(strBankAccount));



            // A second copy of the footer has every placeholder blanked, for pages that must not
            // show totals.
            string templatefoot1 = strTemplateFoot;
            templatefoot1 = templatefoot1.Replace("$SumDueAmount$", "");
            templatefoot1 = templatefoot1.Replace("$PaidAmount$", "");
            templatefoot1 = templatefoot1.Replace("$SumWaivAmount$", "");
            templatefoot1 = templatefoot1.Replace("$LastSumPrecAmount$", "");
            templatefoot1 = templatefoot1.Replace("$OffsetPrecAmount$", "");
            templatefoot1 = templatefoot1.Replace("$ThisSumPrecAmount$", "");
            templatefoot1 = templatefoot1.Replace("$LastPerSurplus$", "");
            templatefoot1 = templatefoot1.Replace("$ThisPerSurplus$", "");
            templatefoot1 = templatefoot1.Replace("$SurplusAmount$", "");
            templatefoot1 = templatefoot1.Replace("$ChargeMode$", "");
            templatefoot1 = templatefoot1.Replace("$BankName$", "");
            templatefoot1 = templatefoot1.Replace("$BankAccount$", "");

            // The totals appear only once: on the only page, or on the page where Page + 1 equals
            // Multiples. Every other page gets the blank footer.
            if (Multiples == 1)
            {
                tRowData.Append(templatefoot);
            }
            else
            {
                if ((Page + 1) == Multiples)
                {
                    tRowData.Append(templatefoot);
                }
                else
                {
                    tRowData.Append(templatefoot1);
                }
            }

            //templatebottom
            string templatebottom = strTemplateBottom;
            templatebottom = templatebottom.Replace("$ReceMemo$", System.Security.SecurityElement.Escape(strReceMemo));
            templatebottom = templatebottom.Replace("$UserName$", System.Security.SecurityElement.Escape(strUserName));
            // The raw bill date is inserted without escaping or reformatting, unlike the formatted
            // date in the header.
            templatebottom = templatebottom.Replace("$BillsDate$", strBillsDate);
            templatebottom = templatebottom.Replace("$RenderCustName$", System.Security.SecurityElement.Escape(strRenderCustName));

            tRowData.Append(templatebottom);

            //打印报表时，如果是补打的需要显示打印次数
            if (PrintTimes > 1
                & IsPrintTimes == true)
            {
                // The notice appears only when PrintTimes is above 1 and IsPrintTimes is set. The
                // single & evaluates both sides but gives the same result as &&.
                System.Text.StringBuilder outstr = new System.Text.StringBuilder();
                string tempstr = "第" + PrintTimes + "次打印，请避免重复做帐。";
                // For a voided receipt, the void reason is added to the notice, and two elements
                // labelling the escaped auditor names are appended before it.
                if (IsDelete == 1)
                {
                    tempstr += " （作废）（作废原因：" + strReferReason + "）";
                    tRowData.Append("<jkr1>审核人：</jkr1><jkr2>" + System.Security.SecurityElement.Escape(strAuditUserName) + "</jkr2>");
                }
                // The reprint history text from GetPrintHis is appended last, and the whole notice
                // is escaped once as it is written into its element.
                tempstr += strPrintHis;
                tRowData.Append("<dycs>" + System.Security.SecurityElement.Escape(tempstr) + "</dycs>");
            }


            // Closes the ROW element opened at the start of this call.
            tRowData.Append("</ROW>");
        }
        #endregion

        #region 报表批量打印-插入生成回单记录

        /// <summary>
        /// Inserts one payment-print record for the fee date range and the given customer and room,
        /// together with the rendered text, the empty flag, the creation mode and the report id
        /// used.
        /// </summary>
        public void InsertReportPayment(int iCommID, string FeesStateDate, string FeesEndDate, string LoginUserCode, string strCustID
                , string strRoomID
            , string tRowData
            , string tCommandData
            , int iIsEmpty, int iCreateMode, long UseRepID, string LoginSQLConnStr)
        {
            var thReportPayment = new DBComTables.Charges.TbReportPayment();
            thReportPayment.CommID = iCommID;
            // The print date is the local clock's current date in yyyy-MM-dd form, not a date
            // passed in by the caller.
            thReportPayment.PrintDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            thReportPayment.FeesStateDate = FeesStateDate;
            thReportPayment.FeesEndDate = FeesEndDate;
            thReportPayment.UserCode = LoginUserCode;

            thReportPayment.CustID = AppGlobal.StrToLong(strCustID);
            thReportPayment.RoomID = AppGlobal.StrToLong(strRoomID);
            thReportPayment.Rowdata = tRowData.ToString();
            thReportPayment.CommandData = tCommandData.ToString();
            thReportPayment.IsEmpty = iIsEmpty;
            thReportPayment.CreateMode = iCreateMode;
            thReportPayment.UseRepID = UseRepID;
            // The record is passed by ref, so the insert can change its fields. This method does
            // not read them afterwards.
            new BusinessRule.TWBusinRule(LoginSQLConnStr).
            Report_Payment_Base_Insert(ref thReportPayment);


        }
        #endregion
        //加载收费方式 ---抓取一条交易表的款项类型作为收费方式
        public string LoadPrecChargeMode(long ReceID, string LoginSQLConnStr)
        {
            // Works like LoadChargeMode but reads the prepayment receipts' mode query. It joins
            // every row as "Mode(Amount)" with commas and returns an empty string when there are
            // none.
            string ChargeMode = "";
            string strTemp = " and ReceID = " + ReceID.ToString() + " ";
            // The receipt id is a long, so the filter fragment contains only digits and an
            // optional sign. The returned table is disposed once the text is built.
            System.Data.DataTable dTable = new BusinessRule.TWBusinRule(LoginSQLConnStr).HSPR_PreCostsReceiptsMode_Filter(strTemp);
            foreach (System.Data.DataRow dr in dTable.Rows)
            {
                if (ChargeMode != "")
                {
                    ChargeMode = ChargeMode + "," + dr["ChargeMode"].ToString() + "(" + dr["ChargeAmount"].ToString() + ")";
                }
                else
                {
                    ChargeMode = dr["ChargeMode"].ToString() + "(" + dr["ChargeAmount"].ToString() + ")";
                }
            }
            dTable.Dispose();
            return ChargeMode;
        }

    }
}
