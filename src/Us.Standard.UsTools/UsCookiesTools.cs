using Microsoft.AspNetCore.Http;
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 登录 COOKIES
    /// </summary>
    public class UsCookiesTools
    {
        /// <summary>
        /// 保存登录 Token 的 COOKIES 名
        /// </summary>
        internal const string KIOP_Cookies_TokenName = "UsKToken";

        /// <summary>
        /// 登录成功后把 Token 写入当前响应的 COOKIES，到期时间同 Token
        /// </summary>
        public static void KIOP_Cookies_SetLogin(TokenSSOUserInfo info)
        {
            HttpContext context = UsHttpContext.Current;
            if (context == null)
            {
                return;
            }
            CookieOptions options = new CookieOptions
            {
                Path = "/",
                HttpOnly = true,
                Expires = info.expires
            };
            context.Response.Cookies.Append(KIOP_Cookies_TokenName, info.token, options);
        }
    }
}
