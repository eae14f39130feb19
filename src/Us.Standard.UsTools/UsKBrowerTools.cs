using Microsoft.AspNetCore.Http;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 浏览器请求相关
    /// </summary>
    public class UsKBrowerTools
    {
        /// <summary>
        /// 是否 Ajax 请求（请求头 X-Requested-With: XMLHttpRequest）
        /// </summary>
        public static bool UsK_GetIsAjax(HttpRequest request)
        {
            return request.Headers["X-Requested-With"] == "XMLHttpRequest";
        }
    }
}
