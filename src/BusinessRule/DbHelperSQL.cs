/*
 * Runs SQL Server statements for the business-rule classes and returns the results as DataSet or
 * DataTable. Query fills a DataSet from SQL text with optional parameters. QueryTable and
 * RunProcedure cut that fill down to its first table through FirstTable, and Filter builds a
 * SELECT over a table or view and passes it through QueryTable. Insert builds a parameterized
 * INSERT from an object's public properties. Each call opens its own connection from the given
 * string and disposes it before returning, so calls share no connection state.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;

namespace BusinessRule
{
    /// <summary>
    /// 数据访问：查询、按过滤条件取表、插入表行
    /// </summary>
    public class DbHelperSQL
    {
        /// <summary>
        /// web.config 的连接串 SQLConnString
        /// </summary>
        public static string ConnectionString
        {
            // If there is no SQLConnString entry, the indexer returns null, so reading
            // ConnectionString throws NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["SQLConnString"].ConnectionString; }
        }

        public static DataSet Query(string SQLString)
        {
            // Runs with an empty parameter array against the configured connection string.
            return Query(ConnectionString, SQLString);
        }

        public static DataSet Query(string ConnStr, string SQLString, params SqlParameter[] Parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                SqlCommand cmd = new SqlCommand(SQLString, conn);
                cmd.Parameters.AddRange(Parms);
                DataSet ds = new DataSet();
                // Fill opens the closed connection itself and closes it again, so no Open call is
                // needed. A statement that yields no result set leaves ds with no tables.
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// 执行存储过程，返回第一个结果集
        /// </summary>
        public static DataTable RunProcedure(string ConnStr, string ProcName, params SqlParameter[] Parms)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                SqlCommand cmd = new SqlCommand(ProcName, conn);
                // Marks ProcName as a procedure name rather than SQL text, so Parms bind to the
                // procedure's declared parameters by name.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(Parms);
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                return FirstTable(ds);
            }
        }

        /// <summary>
        /// 查询，返回第一个结果表
        /// </summary>
        public static DataTable QueryTable(string ConnStr, string SQLString, params SqlParameter[] Parms)
        {
            return FirstTable(Query(ConnStr, SQLString, Parms));
        }

        /// <summary>
        /// 第一个结果表，取出后不属于任何 DataSet，调用方可以把它加入自己的 DataSet
        /// </summary>
        private static DataTable FirstTable(DataSet ds)
        {
            if (ds.Tables.Count == 0)
            {
                // An empty table with no columns stands in when nothing came back, so callers
                // never receive null.
                return new DataTable();
            }
            DataTable dt = ds.Tables[0];
            // A DataTable can belong to only one DataSet, so it is detached here. Without this,
            // adding it to another DataSet would throw ArgumentException.
            ds.Tables.Remove(dt);
            return dt;
        }

        /// <summary>
        /// SELECT * FROM 表或视图 WHERE 1 = 1 加上调用方拼好的条件(以 " and ..." 开头)
        /// </summary>
        public static DataTable Filter(string ConnStr, string TableName, string SQLEx)
        {
            // SQLEx is appended verbatim after the always-true 1 = 1, so it must start with " and"
            // or " ORDER BY". A null or empty SQLEx returns every row. Example: Tb_X with " and
            // CommID = 5" gives SELECT * FROM Tb_X WHERE 1 = 1  and CommID = 5.
            return QueryTable(ConnStr, "SELECT * FROM " + TableName + " WHERE 1 = 1 " + (SQLEx ?? ""));
        }

        /// <summary>
        /// 把表类的属性(SQLEx 除外)插入为一行
        /// </summary>
        public static int Insert(string ConnStr, string TableName, object Row)
        {
            StringBuilder cols = new StringBuilder();
            StringBuilder vals = new StringBuilder();
            SqlCommand cmd = new SqlCommand();
            foreach (PropertyInfo p in Row.GetType().GetProperties())
            {
                // SQLEx holds query conditions, not a column, so it is left out of the insert.
                if (p.Name == "SQLEx")
                {
                    continue;
                }
                // The column list and the parameter list are built in the same pass, so they stay
                // in matching order whatever order GetProperties returns. Example: CommID = 5 and
                // UserCode = null give INSERT INTO T(CommID,UserCode) VALUES(@CommID,@UserCode),
                // with UserCode sent as DBNull.
                cols.Append(cols.Length > 0 ? "," : "").Append(p.Name);
                vals.Append(vals.Length > 0 ? "," : "").Append("@" + p.Name);
                cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(Row, null) ?? DBNull.Value);
            }
            cmd.CommandText = "INSERT INTO " + TableName + "(" + cols + ") VALUES(" + vals + ")";
            // Property names must match columns of TableName. The command is complete before the
            // connection opens, so a failing property getter throws before any connection is made.
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                cmd.Connection = conn;
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
