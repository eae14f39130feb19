/*
 * Builds a 17-digit ID from the local clock down to the millisecond; calls within the same
 * millisecond give the same text.
 */
using System;
using System.Globalization;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 通用编号工具
    /// </summary>
    public class UsKGPTools
    {
        /// <summary>
        /// 按当前时间生成编号：yyyyMMddHHmmssfff
        /// </summary>
        public static string UsKDoIt_NewTimeID()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
        }
    }
}
