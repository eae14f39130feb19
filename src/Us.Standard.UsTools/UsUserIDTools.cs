/*
 * Reads the login token from the current request's cookie named
 * UsCookiesTools.KIOP_Cookies_TokenName, taking the request from UsHttpContext.Current.
 */
using Microsoft.AspNetCore.Http;
using Us.Core.FrameWork.UsTools;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 当前请求的登录凭证
    /// </summary>
    public class UsUserIDTools
    {
        /// <summary>
        /// 取当前请求 COOKIES 中的登录 Token；前台与后台（任何 AttrType）共用同一 COOKIES，没有则返回 ""
        /// </summary>
        public static string UsK_GetTokenStr(AttrType attrtype)
        {
            HttpContext context = UsHttpContext.Current;
            if (context == null)
            {
                // When no context is available, the result is empty text rather than null.
                return "";
            }
            // The cookie indexer yields null when the cookie is missing, and this is turned into
            // "".
            string sToken = context.Request.Cookies[UsCookiesTools.KIOP_Cookies_TokenName];
            return sToken ?? "";
        }
    }
}
