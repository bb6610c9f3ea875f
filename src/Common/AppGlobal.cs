/*
 * Supplies lenient conversions from text to numbers and dates, decimal formatting, report file
 * names and two single-value lookups. StrToInt and StrToLong try their own type first and then
 * fall back to StrToDec, so blank or unparsable text becomes 0 instead of throwing. GetCommName
 * and GetCorpRegionCode both go through GetValue, which opens its own connection on each call.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Common
{
    /// <summary>
    /// 公共转换与取值方法
    /// </summary>
    public class AppGlobal
    {
        /// <summary>
        /// One shared generator; ReportRnd locks it because Random does not support concurrent
        /// calls from several threads.
        /// </summary>
        private static readonly Random RndSeed = new Random();

        /// <summary>
        /// 收据每页的行数(appSettings LimitCount)
        /// </summary>
        public static int LimitCount
        {
            // A missing setting reads as null and so gives 0.
            get { return StrToInt(ConfigurationManager.AppSettings["LimitCount"]); }
        }

        public static int StrToInt(string str)
        {
            int value;
            if (int.TryParse((str ?? "").Trim(), out value))
            {
                return value;
            }
            // Text with a fraction is truncated through decimal: "12.7" gives 12 and "abc" gives
            // 0. A value outside the int range makes the cast throw OverflowException.
            return (int)StrToDec(str);
        }

        public static long StrToLong(string str)
        {
            long value;
            if (long.TryParse((str ?? "").Trim(), out value))
            {
                return value;
            }
            return (long)StrToDec(str);
        }

        public static decimal StrToDec(string str)
        {
            decimal value;
            // A failed parse leaves value at 0. Parsing follows the current culture.
            decimal.TryParse((str ?? "").Trim(), out value);
            return value;
        }

        /// <summary>
        /// 字符串转日期，不是日期时为 1900-01-01
        /// </summary>
        public static DateTime StrToDate(string str)
        {
            DateTime value;
            if (DateTime.TryParse((str ?? "").Trim(), out value))
            {
                return value;
            }
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// 日期字符串只取日期部分(yyyy-MM-dd)，不是日期时为空
        /// </summary>
        public static string StrDateToDate(string str)
        {
            DateTime value;
            if (DateTime.TryParse((str ?? "").Trim(), out value))
            {
                return value.ToString("yyyy-MM-dd");
            }
            return "";
        }

        /// <summary>
        /// 去掉小数末尾的0
        /// </summary>
        public static string StrTrimZero(decimal value)
        {
            string str = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Trimming runs only when there is a decimal point, so 100 stays "100". 1.500m gives
            // "1.5" and 2.000m gives "2".
            return str.IndexOf('.') >= 0 ? str.TrimEnd('0').TrimEnd('.') : str;
        }

        /// <summary>
        /// 报表文件的随机名
        /// </summary>
        public static string ReportRnd()
        {
            lock (RndSeed)
            {
                // Seventeen digits of local time to the millisecond, followed by a number from
                // 1000 to 9998, because the upper bound of Next is exclusive.
                return DateTime.Now.ToString("yyyyMMddHHmmssfff") + RndSeed.Next(1000, 9999).ToString();
            }
        }

        /// <summary>
        /// 从标准备注(Key:Value|Key:Value)中取值
        /// </summary>
        public static string GetStanMemoValue(string StanMemo, string Key)
        {
            foreach (string Item in (StanMemo ?? "").Split('|'))
            {
                // A match needs Key plus a colon at the start of a trimmed item, and the first
                // match wins. Example: "Rate:0.5| Unit: m" with Key "Unit" gives "m".
                if (Item.Trim().StartsWith(Key + ":"))
                {
                    return Item.Trim().Substring(Key.Length + 1).Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// 取管理处名称
        /// </summary>
        public static string GetCommName(int CommID, string LoginSQLConnStr)
        {
            return GetValue(LoginSQLConnStr, "SELECT CommName FROM Tb_HSPR_Community WHERE CommID = @Key", CommID);
        }

        /// <summary>
        /// 取公司区域名称
        /// </summary>
        public static string GetCorpRegionCode(string CorpRegionCode, string LoginSQLConnStr)
        {
            return GetValue(LoginSQLConnStr, "SELECT RegionName FROM Tb_System_CorpRegion WHERE RegionCode = @Key", CorpRegionCode);
        }

        private static string GetValue(string ConnStr, string Sql, object Key)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                SqlCommand cmd = new SqlCommand(Sql, conn);
                cmd.Parameters.AddWithValue("@Key", Key ?? "");
                conn.Open();
                object value = cmd.ExecuteScalar();
                // ExecuteScalar returns the first column of the first row. No row and a NULL value
                // both give an empty string.
                return value == null || value == DBNull.Value ? "" : value.ToString();
            }
        }
    }
}
