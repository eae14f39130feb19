/*
 * Cuts a URL at its first '?', so "/a/b?x=1&y=2" gives "/a/b"; a null URL throws.
 */
namespace Us.Standard.UsTools
{
    /// <summary>
    /// 路由地址处理
    /// </summary>
    public class UsKRouterPageParaTools
    {
        /// <summary>
        /// 去掉地址中 ? 起的参数部分
        /// </summary>
        public static string RemoveParas(string sURL)
        {
            int i = sURL.IndexOf('?');
            if (i >= 0)
            {
                sURL = sURL.Substring(0, i);
            }
            return sURL;
        }
    }
}
