using System.Configuration;

namespace Common
{
    /// <summary>
    /// 打印文件的路径(web.config appSettings)
    /// </summary>
    public class Global_Var
    {
        public static string SaveFileUrl
        {
            get { return ConfigurationManager.AppSettings["SaveFileUrl"] ?? ""; }
        }

        public static string PrintFileUrl
        {
            get { return ConfigurationManager.AppSettings["PrintFileUrl"] ?? ""; }
        }
    }
}
