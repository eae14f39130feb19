/*
 * Parses an enum name case-insensitively; numeric text such as "2" is accepted too, even when no
 * member has that value.
 */
using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 枚举工具
    /// </summary>
    public class UsKEnumTools
    {
        /// <summary>
        /// 把枚举名（不分大小写）转成枚举值，名不存在时抛出异常
        /// </summary>
        public static T StringToEnum<T>(string s) where T : struct, Enum
        {
            return Enum.Parse<T>(s, true);
        }
    }
}
