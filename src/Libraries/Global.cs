/*
 * When each session starts, copies every appSettings entry whose key begins with "Session:" into
 * the session under the rest of the key, so "Session:LoginUserCode" becomes
 * Session["LoginUserCode"].
 */
using System;
using System.Configuration;
using System.Web;

namespace Libraries
{
    /// <summary>
    /// 应用程序：会话开始时把 web.config 中 "Session:" 开头的 appSettings 设为登录信息(本程序没有登录页)
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Session_Start(object sender, EventArgs e)
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith("Session:"))
                {
                    Session[key.Substring(8)] = ConfigurationManager.AppSettings[key];
                }
            }
        }
    }
}
