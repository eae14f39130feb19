/*
 * Extension methods for converting strings and database values without throwing, splitting,
 * quoting text for SQL literals, stripping control characters, building request URLs and running a
 * bash command. Conversions give 0, "" or DateTime.MinValue on bad input, and Ext_SplitList and
 * Ext_SplitIn build on Ext_Split, so they share its trimming and empty-entry rules.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 常用扩展方法（类型转换、拆分、SQL 字符处理）
    /// </summary>
    public static class UsKExten
    {
        /// <summary>
        /// 转为字符串：null 和 DBNull 得到 ""
        /// </summary>
        public static string Ext_IsDBNull(this object obj)
        {
            if (obj == null || obj is DBNull)
            {
                return "";
            }
            // Convert.ToString uses the current culture, so numbers and dates can come out
            // differently on servers with other locales.
            return Convert.ToString(obj);
        }

        /// <summary>
        /// 转为整数，不能转换时得 0（带小数的数字舍去小数部分）
        /// </summary>
        public static int Ext_ToInt(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }
            s = s.Trim();
            // A plain integer takes this path, e.g. " 42 " gives 42.
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                return i;
            }
            // The decimal fallback accepts thousands separators and fractions and then truncates
            // toward zero: "1,234.9" gives 1234 and "-3.9" gives -3, while out-of-range text such
            // as "3000000000" and exponents such as "1e3" give 0.
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d)
                && d >= int.MinValue && d <= int.MaxValue)
            {
                return (int)d;
            }
            return 0;
        }

        /// <summary>
        /// 转为单精度数，不能转换时得 0
        /// </summary>
        public static float Ext_ToSingle(this string s)
        {
            // A null string stays null through ?., TryParse rejects it, and the result is 0.
            if (float.TryParse(s?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                return f;
            }
            return 0;
        }

        /// <summary>
        /// 转为双精度数，不能转换时得 0
        /// </summary>
        public static double Ext_ToDouble(this string s)
        {
            if (double.TryParse(s?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return d;
            }
            return 0;
        }

        /// <summary>
        /// 转为日期时间，不能转换时得 DateTime.MinValue
        /// </summary>
        public static DateTime Ext_ToDateTime(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return DateTime.MinValue;
            }
            // The server culture is tried first and the invariant one second, so a day/month order
            // that both could read follows the server culture.
            if (DateTime.TryParse(s.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d)
                || DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return d;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// 按分隔符拆分，去掉空项与各项前后空格；null 得到空数组
        /// </summary>
        public static string[] Ext_Split(this string s, string sSplit)
        {
            if (string.IsNullOrEmpty(s))
            {
                return new string[0];
            }
            // Entries are trimmed before empty ones are removed, so " a, ,b " split on "," gives
            // "a" and "b".
            return s.Split(sSplit, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 同 Ext_Split，返回列表
        /// </summary>
        public static List<string> Ext_SplitList(this string s, string sSplit)
        {
            return Ext_Split(s, sSplit).ToList();
        }

        /// <summary>
        /// 把逗号分隔的值变成 SQL IN 列表的内容："a,b" 得 'a','b'（单引号写成两个）；空值得 ''
        /// </summary>
        public static string Ext_SplitIn(this string s)
        {
            string[] list = Ext_Split(s, ",");
            if (list.Length == 0)
            {
                return "''";
            }
            // Quotes inside each item are doubled, so "a,O'Neil" becomes 'a','O''Neil'; empty
            // input gives '' so that IN ('') still parses.
            return string.Join(",", list.Select(x => "'" + x.Replace("'", "''") + "'"));
        }

        /// <summary>
        /// 用于拼入 SQL 字符串常量的值：单引号写成两个
        /// </summary>
        public static string Ext_SQLBadChar(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Doubling quotes fits only values placed inside a single-quoted SQL literal.
            return s.Replace("'", "''");
        }

        /// <summary>
        /// 用于URL参数（如跳转地址）：去掉引号、尖括号、分号和反斜杠
        /// </summary>
        public static string Ext_SQLBadChar_URL(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Each listed character is deleted wherever it appears, e.g. "a<b>;c" becomes "abc".
            foreach (string c in new string[] { "'", "\"", "<", ">", ";", "\\" })
            {
                s = s.Replace(c, "");
            }
            return s;
        }

        /// <summary>
        /// 去掉制表符、回车、换行
        /// </summary>
        public static string Ext_RemoveTRTN(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            return s.Replace("\t", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// 把各项依次连接成一个字符串
        /// </summary>
        public static string ToKUString(this IEnumerable<string> list)
        {
            if (list == null)
            {
                return "";
            }
            return string.Concat(list);
        }

        /// <summary>
        /// 请求的路径与查询串（含 PathBase），如 /app/home/index?id=1
        /// </summary>
        public static string UsK_GetURL_PathAndQuery(this HttpRequest request)
        {
            // QueryString already includes its leading '?', or is empty, so the three parts join
            // with nothing between them.
            return request.PathBase.ToString() + request.Path.ToString() + request.QueryString.ToString();
        }

        /// <summary>
        /// 用 /bin/bash -c 执行命令，最多等待 Timeout 毫秒（超时则结束它），返回标准输出；出错时记日志、返回 ""，不抛出
        /// </summary>
        public static string String_Linux_Bash(this string cmd, int Timeout)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("/bin/bash")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                };
                // ArgumentList passes cmd to bash as one argument, so .NET does not re-split it on
                // spaces or quotes; bash then runs it as a script.
                psi.ArgumentList.Add("-c");
                psi.ArgumentList.Add(cmd);
                using (Process p = Process.Start(psi))
                {
                    // Output is read asynchronously before waiting, so a process that fills the
                    // pipe buffer can still run to exit.
                    Task<string> output = p.StandardOutput.ReadToEndAsync();
                    // Timeout is in milliseconds; -1 waits without limit.
                    if (!p.WaitForExit(Timeout))
                    {
                        // Kill(true) ends the whole process tree, including children the command
                        // started, and any partial output is dropped.
                        p.Kill(true);
                        return "";
                    }
                    // Result waits until the output stream closes after the process has exited.
                    return output.Result;
                }
            }
            catch (Exception ex)
            {
                UsKLogTools.E("String_Linux_Bash", ex);
                return "";
            }
        }
    }
}
