using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;

namespace ReportSuper.Tests
{
    /// <summary>
    /// The program as tests/run started it: the web host (REPORTSUPER_URL) and the SQL Server stand-in
    /// (REPORTSUPER_CONNSTR).
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Read on every access. The value must end in "/" because callers append page paths
        /// directly.
        /// </summary>
        public static string Url { get { return Environment.GetEnvironmentVariable("REPORTSUPER_URL"); } }

        public static string ConnStr { get { return Environment.GetEnvironmentVariable("REPORTSUPER_CONNSTR"); } }

        /// <summary>GET a page of the program (path and query after the root), the body as text; with Session's cookies,
        /// as a browser and its report viewer share them.</summary>
        public static string Get(string PathAndQuery, CookieContainer Session = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + PathAndQuery);
            // With no Session, the request carries no cookies.
            request.CookieContainer = Session;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Read rows back from the stand-in's database.</summary>
        public static DataTable Query(string Sql)
        {
            DataTable dt = new DataTable();
            // Fill opens and closes the connection itself.
            new SqlDataAdapter(Sql, ConnStr).Fill(dt);
            return dt;
        }

        /// <summary>Run a SQL batch on the stand-in's database.</summary>
        public static void Exec(string Sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnStr))
            {
                conn.Open();
                // The whole string runs as one batch, so several statements separated by ";" can
                // be passed at once.
                new SqlCommand(Sql, conn).ExecuteNonQuery();
            }
        }
    }
}
