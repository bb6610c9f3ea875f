/*
 * Stores a connection string when it is built and uses it to turn a community id string into its
 * name through Common.AppGlobal.
 */
namespace ELBELIA.Web
{
    /// <summary>
    /// 登录用户
    /// </summary>
    public class WebUser
    {
        private readonly string ConnStr;

        public WebUser(string SQLConnStr, string UserCode, string CommName)
        {
            ConnStr = SQLConnStr;
        }

        public string GetCommName(string CommID)
        {
            return global::Common.AppGlobal.GetCommName(global::Common.AppGlobal.StrToInt(CommID), ConnStr);
        }
    }
}
