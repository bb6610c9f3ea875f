/*
 * Builds stock statistics per group: quantity and amount before the start date, received and
 * issued in the period, and at its end. Each public method chooses a GROUP BY column list and "
 * AND" conditions built by OrganWhere and Cond. ReceiptStat turns these into one grouped query
 * over View_Club_ReceiptStat, run through DbHelperSQL.QueryTable. OrganStat and DepartStat are
 * shared wrappers that add name and department filters. Club_StoreOrgan_CutPage is separate: it
 * reads current stock and pages it in memory.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace BusinessRule
{
    /// <summary>
    /// 物资：出入库统计(期初、本期入库、本期出库、期末的数量与金额)
    /// </summary>
    public partial class TWMaterial
    {
        /// <summary>
        /// Merch has no trailing comma, so it must come last. Organ and Store end with ", " and
        /// must be followed by another list. Example: Organ + Store + Merch gives "OrganCode,
        /// OrganName, WareHouseID, WareHouseName, MerchCode, MerchName, MerchTypeName".
        /// </summary>
        private const string Merch = "MerchCode, MerchName, MerchTypeName";
        private const string Organ = "OrganCode, OrganName, ";
        private const string Store = "WareHouseID, WareHouseName, ";

        /// <summary>
        /// 按机构、物资统计(机构编码含下级，项目为逗号分隔的 CommID；nIsInOut 为 1 时只列本期有出入库的行)
        /// </summary>
        public DataTable Club_Receipt_StoreStaticsOrganCommIDs(string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return OrganStat(Organ + Merch, OrganCodes, CommIDs, StartDate, EndDate, MerchName, nIsInOut);
        }

        /// <summary>
        /// 按机构、项目、物资统计(明细表)
        /// </summary>
        public DataTable Club_Receipt_StoreStaticsOrganCommIDs_1(string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return OrganStat(Organ + "CommID, CommName, " + Merch, OrganCodes, CommIDs, StartDate, EndDate, MerchName, nIsInOut);
        }

        /// <summary>
        /// 按机构、物资类别统计(快速查询表)
        /// </summary>
        public DataTable Club_Receipt_StoreStaticsOrganCommIDs_2(string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return OrganStat(Organ + "MerchTypeCode, MerchTypeName", OrganCodes, CommIDs, StartDate, EndDate, MerchName, nIsInOut);
        }

        /// <summary>
        /// 按机构、部门、物资统计
        /// </summary>
        public DataTable Club_Receipt_StoreStaticsOrganCommIDsDepart(string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return OrganStat(Organ + "DepCode, DepName, " + Merch, OrganCodes, CommIDs, StartDate, EndDate, MerchName, nIsInOut);
        }

        /// <summary>
        /// 按机构、仓库、物资统计
        /// </summary>
        public DataTable Club_Receipt_StoreOrganStatics(string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return OrganStat(Organ + Store + Merch, OrganCodes, CommIDs, StartDate, EndDate, MerchName, nIsInOut);
        }

        /// <summary>
        /// 按仓库、物资统计：登录机构(含下级)、项目、仓库，空则不限
        /// </summary>
        public DataTable Club_StoreStat2(string LoginOrganCorp, string LoginCommID, string StartDate, string EndDate, string WarehouseID)
        {
            // Each empty argument adds nothing. LoginOrganCorp "01" adds " AND OrganCode LIKE
            // '01%'", which matches that code and every code under it.
            return ReceiptStat(Store + Merch, Cond(LoginOrganCorp, "OrganCode LIKE '{0}%'") + Cond(LoginCommID, "CommID = '{0}'")
                + Cond(WarehouseID, "WareHouseID = '{0}'"), StartDate, EndDate, 0);
        }

        /// <summary>
        /// 按仓库、物资统计，SelType 为 1 时按仓库、物资类别汇总；MerchTypeCode 含下级类别
        /// </summary>
        public DataTable Club_StoreStat3(string OrganCodes, string CommIDs, string StartDate, string EndDate, string WarehouseID, string SelType, string MerchTypeCode)
        {
            // SelType "1" replaces the material columns with type columns, so each row sums every
            // material of that type.
            return ReceiptStat(Store + (SelType == "1" ? "MerchTypeCode, MerchTypeName" : Merch), OrganWhere(OrganCodes, CommIDs)
                + Cond(WarehouseID, "WareHouseID = '{0}'") + Cond(MerchTypeCode, "MerchTypeCode LIKE '{0}%'"), StartDate, EndDate, 0);
        }

        /// <summary>
        /// 项目的按部门、物资出入库统计
        /// </summary>
        public DataTable Club_Receipt_StoreStatics3(string LoginCommID, string StartDate, string EndDate, string WarehouseID, string MerchName, string TypeCode, string OprType, string DepCodeLevel, string PurposeCode)
        {
            return DepartStat(Cond(LoginCommID, "CommID = '{0}'"), StartDate, EndDate, WarehouseID, MerchName, TypeCode, OprType, DepCodeLevel, PurposeCode);
        }

        /// <summary>
        /// 机构(含下级)的按部门、物资出入库统计
        /// </summary>
        public DataTable Club_Receipt_StoreStaticsOrgan3(string LoginOrganCorp, string StartDate, string EndDate, string WarehouseID, string MerchName, string TypeCode, string OprType, string DepCodeLevel, string PurposeCode)
        {
            return DepartStat(Cond(LoginOrganCorp, "OrganCode LIKE '{0}%'"), StartDate, EndDate, WarehouseID, MerchName, TypeCode, OprType, DepCodeLevel, PurposeCode);
        }

        /// <summary>
        /// 机构、仓库、物资的现存量(StoreQuantity、StoreAmount)，分页：Counts 为总行数，PageCount 为页数
        /// </summary>
        public DataTable Club_StoreOrgan_CutPage(out int Counts, out int PageCount, string SQLEx, int PageIndex, int PageSize)
        {
            DataTable dt = DbHelperSQL.Filter(ConnStr, "View_Club_StoreOrgan", SQLEx + " ORDER BY OrganCode, WareHouseID, MerchCode");
            Counts = dt.Rows.Count;
            // This is an integer ceiling: 25 rows at PageSize 10 give 3 pages, and 0 rows give 0.
            // PageSize must be nonzero or the division throws.
            PageCount = (Counts + PageSize - 1) / PageSize;
            // The loop walks backwards so each RemoveAt leaves the indexes still to visit
            // unchanged. PageIndex is 1-based, so PageIndex 2 with PageSize 10 keeps rows 10 to
            // 19. A page past the end leaves an empty table, while Counts keeps the full total.
            for (int i = Counts - 1; i >= 0; i--)
            {
                if (i < (PageIndex - 1) * PageSize || i >= PageIndex * PageSize)
                {
                    dt.Rows.RemoveAt(i);
                }
            }
            return dt;
        }

        private DataTable OrganStat(string GroupBy, string OrganCodes, string CommIDs, string StartDate, string EndDate, string MerchName, int nIsInOut)
        {
            return ReceiptStat(GroupBy, OrganWhere(OrganCodes, CommIDs) + Cond(MerchName, "MerchName LIKE '%{0}%'"), StartDate, EndDate, nIsInOut);
        }

        /// <summary>
        /// 按部门、物资：仓库、物资名称、类别(含下级)、单据类型(1入库 2出库)、部门(含下级)、用途，空则不限
        /// </summary>
        private DataTable DepartStat(string SQLEx, string StartDate, string EndDate, string WarehouseID, string MerchName, string TypeCode, string OprType, string DepCodeLevel, string PurposeCode)
        {
            return ReceiptStat("DepCode, DepName, " + Merch, SQLEx + Cond(WarehouseID, "WareHouseID = '{0}'") + Cond(MerchName, "MerchName LIKE '%{0}%'")
                + Cond(TypeCode, "MerchTypeCode LIKE '{0}%'") + Cond(OprType, "ReceiptType = '{0}'") + Cond(DepCodeLevel, "DepCode LIKE '{0}%'")
                + Cond(PurposeCode, "PurposeCode = '{0}'"), StartDate, EndDate, 0);
        }

        /// <summary>
        /// 出入库统计：期初为开始日前的结存，本期为开始日至结束日(含当天)的入库(ReceiptType 1)与出库(2)，
        /// 期末为期初加入库减出库；结束日后的单据不计。IsInOut 为 1 时只列本期有出入库的行
        /// </summary>
        private DataTable ReceiptStat(string GroupBy, string SQLEx, string StartDate, string EndDate, int IsInOut)
        {
            // StrToDate returns 1900-01-01 for text that is not a date; the year is tested below.
            DateTime end = AppGlobal.StrToDate(EndDate);
            // GroupBy appears in SELECT, GROUP BY and ORDER BY, so it must be a plain column list.
            // Begin and End read the view's SignQuantity and SignAmount, while In and Out read
            // plain Quantity and Amount. SQLEx must start with " AND". The HAVING keeps only
            // groups with a receipt on or after the start date.
            string sql = "SELECT " + GroupBy + Sum("ReceiptDate < @StartDate", "Sign", "Begin")
                + Sum("ReceiptDate >= @StartDate AND ReceiptType = 1", "", "In") + Sum("ReceiptDate >= @StartDate AND ReceiptType = 2", "", "Out")
                + Sum("1 = 1", "Sign", "End") + " FROM View_Club_ReceiptStat WHERE ReceiptDate < @EndDate" + SQLEx + " GROUP BY " + GroupBy
                + (IsInOut == 1 ? " HAVING SUM(CASE WHEN ReceiptDate >= @StartDate THEN 1 ELSE 0 END) > 0" : "") + " ORDER BY " + GroupBy;
            return DbHelperSQL.QueryTable(ConnStr, sql, new SqlParameter("@StartDate", AppGlobal.StrToDate(StartDate)),
                new SqlParameter("@EndDate", end.Year == 1900 ? new DateTime(9999, 12, 31) : end.Date.AddDays(1)));
        }

        private static string Sum(string When, string Sign, string Name)
        {
            // Each call emits two conditional SUM columns. Example: Sum("1 = 1", "Sign", "End")
            // gives ", SUM(CASE WHEN 1 = 1 THEN SignQuantity ELSE 0 END) AS EndQuantity, SUM(CASE
            // WHEN 1 = 1 THEN SignAmount ELSE 0 END) AS EndAmount".
            return ", SUM(CASE WHEN " + When + " THEN " + Sign + "Quantity ELSE 0 END) AS " + Name + "Quantity"
                + ", SUM(CASE WHEN " + When + " THEN " + Sign + "Amount ELSE 0 END) AS " + Name + "Amount";
        }

        /// <summary>
        /// 机构(编码前缀，含下级)与项目(CommID)的条件，均以逗号分隔，空则不限
        /// </summary>
        private static string OrganWhere(string OrganCodes, string CommIDs)
        {
            string organ = "", comm = "";
            // Split is called directly, so OrganCodes and CommIDs must not be null. Empty items,
            // such as after a trailing comma, are skipped.
            foreach (string code in OrganCodes.Split(','))
            {
                // Surrounding spaces and single quotes are stripped, so both 01 and '01' are
                // accepted. Any quote left inside is doubled.
                string c = code.Trim(' ', '\'').Replace("'", "''");
                organ += c == "" ? "" : " OR OrganCode LIKE '" + c + "%'";
            }
            foreach (string id in CommIDs.Split(','))
            {
                comm += id.Trim(' ', '\'') == "" ? "" : "," + AppGlobal.StrToLong(id.Trim(' ', '\''));
            }
            // Each ID is parsed as a number, so text that is not a number becomes 0. Substring
            // drops the leading " OR " and ",". Example: "01,'0203'" and "12, 15," give " AND
            // (OrganCode LIKE '01%' OR OrganCode LIKE '0203%') AND CommID IN (12,15)".
            return (organ == "" ? "" : " AND (" + organ.Substring(4) + ")") + (comm == "" ? "" : " AND CommID IN (" + comm.Substring(1) + ")");
        }

        private static string Cond(string Value, string Format)
        {
            // Null and blank values add no condition; otherwise quotes are doubled before the
            // value is formatted in. Example: Cond("A'B", "MerchName LIKE '%{0}%'") gives " AND
            // MerchName LIKE '%A''B%'".
            Value = (Value ?? "").Trim();
            return Value == "" ? "" : " AND " + string.Format(Format, Value.Replace("'", "''"));
        }
    }
}
