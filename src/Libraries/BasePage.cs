/*
 * Page base class whose properties read login values from the current session. Each property
 * returns an empty string when there is no HTTP context, no session or no value under the key.
 */
using System.Web;
using System.Web.UI;

namespace Libraries
{
    /// <summary>
    /// 页面基类：登录信息取自 Session(会话开始时由 web.config 设定)
    /// </summary>
    public class BasePage : Page
    {
        private static string LoginValue(string Key)
        {
            HttpContext context = HttpContext.Current;
            object value = context != null && context.Session != null ? context.Session[Key] : null;
            return value == null ? "" : value.ToString();
        }

        public string LoginSQLConnStr
        {
            get { return LoginValue("LoginSQLConnStr"); }
        }

        public string LoginSQLBsConnStr
        {
            get { return LoginValue("LoginSQLBsConnStr"); }
        }

        public string LoginUserCode
        {
            get { return LoginValue("LoginUserCode"); }
        }
    }
}
