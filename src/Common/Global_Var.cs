/*
 * Reads two print-file paths from appSettings. SaveFileUrl turns a "~/" application path into a
 * physical folder path ending in "/". Any other value, or "" when the setting is missing, is
 * returned as written.
 */
using System.Configuration;
using System.Web.Hosting;

namespace Common
{
    /// <summary>
    /// 打印文件的路径(web.config appSettings)
    /// </summary>
    public class Global_Var
    {
        public static string SaveFileUrl
        {
            get
            {
                string url = ConfigurationManager.AppSettings["SaveFileUrl"] ?? "";
                return url.StartsWith("~/") ? HostingEnvironment.MapPath(url) + "/" : url;
            }
        }

        public static string PrintFileUrl
        {
            get { return ConfigurationManager.AppSettings["PrintFileUrl"] ?? ""; }
        }
    }
}
