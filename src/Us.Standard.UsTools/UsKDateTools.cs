/*
 * Date and time text helpers. Every method takes the clock from Now() and formats with the
 * invariant culture, so digits and separators are the same on any server locale; GetFormat maps a
 * UsDateToolsFormat choice to one of the format constants.
 */
using System;
using System.Globalization;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 日期格式种类（UsKDateTools 使用）
    /// </summary>
    public enum UsDateToolsFormat
    {
        /// <summary>年月日：yyyy-MM-dd</summary>
        UsYmd = 0,
        /// <summary>年月日时分秒：yyyy-MM-dd HH:mm:ss（与 UsToolsGetNow 相同，可按文本比较先后）</summary>
        YYMMDD = 1
    }

    /// <summary>
    /// 日期格式字符串
    /// </summary>
    public class UsDateToolsFormatStr
    {
        /// <summary>yyyy-MM-dd</summary>
        public const string yyyy_MM_dd = "yyyy-MM-dd";
        /// <summary>HH:mm:ss</summary>
        public const string HH_mm_ss = "HH:mm:ss";
        /// <summary>yyyy-MM-dd HH:mm:ss</summary>
        public const string yyyy_MM_dd_HH_mm_ss = "yyyy-MM-dd HH:mm:ss";
    }

    /// <summary>
    /// 时间格式
    /// </summary>
    public class UsKTimeTools
    {
        /// <summary>23 位的日期时间格式：yyyy-MM-dd HH:mm:ss.fff</summary>
        public const string UsDateFormat23 = "yyyy-MM-dd HH:mm:ss.fff";
    }

    /// <summary>
    /// 日期工具
    /// </summary>
    public class UsKDateTools
    {
        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime Now()
        {
            // Local server time.
            return DateTime.Now;
        }

        /// <summary>
        /// 当前时间文本：yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string UsToolsGetNow()
        {
            // Fixed-width 24-hour text, so ordinal string comparison of two results orders them by
            // time.
            return Now().ToString(UsDateToolsFormatStr.yyyy_MM_dd_HH_mm_ss, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 按格式种类输出日期文本
        /// </summary>
        public static string UsToolsDateFormat(DateTime d, UsDateToolsFormat format)
        {
            return d.ToString(GetFormat(format), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 今天加 iDay 天的日期文本（默认 yyyy-MM-dd）
        /// </summary>
        public static string UsToolsGetDateNow(int iDay = 0, UsDateToolsFormat format = UsDateToolsFormat.UsYmd)
        {
            // iDay may be negative, e.g. -1 for yesterday; the time of day carries over, but the
            // default format drops it.
            return Now().AddDays(iDay).ToString(GetFormat(format), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 今天加 iDay 天的日期，按 sFormat 输出
        /// </summary>
        public static string UsToolsGetDayMonth(int iDay, string sFormat)
        {
            // sFormat is any .NET date format string; an invalid one throws FormatException.
            return Now().AddDays(iDay).ToString(sFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 导出文件用的时间串：yyyyMMddHHmmss
        /// </summary>
        public static string UsExportStringDate()
        {
            // Fourteen digits with no separators, suitable inside file names.
            return Now().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        private static string GetFormat(UsDateToolsFormat format)
        {
            // Any value other than YYMMDD, including undefined numbers cast to the enum, gets the
            // date-only format.
            switch (format)
            {
                case UsDateToolsFormat.YYMMDD:
                    return UsDateToolsFormatStr.yyyy_MM_dd_HH_mm_ss;
                default:
                    return UsDateToolsFormatStr.yyyy_MM_dd;
            }
        }
    }
}
