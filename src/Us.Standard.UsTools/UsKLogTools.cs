/*
 * Appends one-line text entries to daily files in a Log folder under the program directory. Every
 * public method ends in Write, which names the file from the local date and a kind string. D, E
 * and SQL use Debug, Error and SQL, and AddLog uses the LogType name, so E and AddLog with
 * LogType.Error write to the same file.
 */
using System;
using System.IO;
using System.Text;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 文件日志的种类
    /// </summary>
    public enum LogType
    {
        /// <summary>运行</summary>
        Run = 0,
        /// <summary>操作/活动</summary>
        Activity = 1,
        /// <summary>错误</summary>
        Error = 2
    }

    /// <summary>
    /// 文本日志：写入程序目录下 Log 文件夹，文件名 yyyyMMdd_种类.log，一行一条；从不抛出异常
    /// </summary>
    public class UsKLogTools
    {
        /// <summary>
        /// Covers both the folder creation and the append, so writers in this process do not
        /// collide on one file; other processes are not held back by it.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>调试信息</summary>
        public static void D(string sMsg)
        {
            Write("Debug", sMsg);
        }

        /// <summary>错误信息</summary>
        public static void E(string sMsg, Exception ex)
        {
            Write("Error", sMsg + (ex == null ? "" : " " + ex.ToString()));
        }

        /// <summary>SQL 相关信息</summary>
        public static void SQL(string sMsg, Exception ex)
        {
            Write("SQL", sMsg + (ex == null ? "" : " " + ex.ToString()));
        }

        /// <summary>
        /// 写一行日志到 Log/yyyyMMdd_sKind.log（换行符写成空格）
        /// </summary>
        internal static void Write(string sKind, string sMsg)
        {
            // Any exception is caught and dropped, so a failed write never reaches the caller and
            // that entry is lost.
            try
            {
                // Now is read once, so the date in the file name and the line's timestamp agree
                // even when a write happens at midnight.
                DateTime now = DateTime.Now;
                string sDir = Path.Combine(AppContext.BaseDirectory, "Log");
                string sFile = Path.Combine(sDir, now.ToString("yyyyMMdd") + "_" + sKind + ".log");
                // CR and LF become spaces to keep one entry per line, so a CRLF gives two spaces;
                // a null message writes only the prefix.
                string sLine = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + sKind + "] "
                    + (sMsg ?? "").Replace("\r", " ").Replace("\n", " ") + Environment.NewLine;
                lock (_lock)
                {
                    Directory.CreateDirectory(sDir);
                    File.AppendAllText(sFile, sLine, new UTF8Encoding(false));
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// 按种类写文件日志（同 UsKLogTools 的文件与格式）
    /// </summary>
    public class UsKFileLogTools
    {
        /// <summary>写一条日志</summary>
        public static void AddLog(string sMsg, LogType type)
        {
            // An undefined value such as (LogType)7 gives the kind "7" and a file named after it.
            UsKLogTools.Write(type.ToString(), sMsg);
        }

        /// <summary>写一条带异常的日志</summary>
        public static void AddLog(string sMsg, Exception ex, LogType type)
        {
            UsKLogTools.Write(type.ToString(), sMsg + (ex == null ? "" : " " + ex.ToString()));
        }
    }
}
