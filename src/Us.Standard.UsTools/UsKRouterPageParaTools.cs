namespace Us.Standard.UsTools
{
    /// <summary>
    /// 路由地址处理
    /// </summary>
    public class UsKRouterPageParaTools
    {
        /// <summary>
        /// 去掉地址中 ? 或 # 起的参数部分，null 返回 ""
        /// </summary>
        public static string RemoveParas(string sURL)
        {
            if (sURL == null)
            {
                return "";
            }
            int i = sURL.IndexOfAny(new char[] { '?', '#' });
            if (i >= 0)
            {
                sURL = sURL.Substring(0, i);
            }
            return sURL;
        }
    }
}
