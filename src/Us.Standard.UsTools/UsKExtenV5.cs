/*
 * Strips quotes, semicolons, backslashes and SQL comment markers from a value by deleting them,
 * not escaping them.
 */
namespace Us.Standard.UsTools
{
    /// <summary>
    /// V5 扩展方法
    /// </summary>
    public static class UsKExtenV5
    {
        /// <summary>
        /// 去掉会破坏 SQL 的字符：单引号、双引号、分号、反斜杠、注释符 -- /* */
        /// </summary>
        public static string Ext5_SQLBadChar(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Tokens are removed in this order, e.g. "O'Neil;--x" becomes "ONeilx".
            foreach (string c in new string[] { "--", "/*", "*/", "'", "\"", ";", "\\" })
            {
                s = s.Replace(c, "");
            }
            return s;
        }
    }
}
