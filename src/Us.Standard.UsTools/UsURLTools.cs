using System;
using System.IO;
using Us.Core.FrameWork.ElmeLin;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 当前请求的URL参数
    /// </summary>
    public class UsURLTools
    {
        /// <summary>
        /// 读取URL参数；同 KSS_Basic_Tools.UsGetURLParaCore（去掉尖括号并去除前后空格，空时取默认值）
        /// </summary>
        /// <param name="sKey">参数名</param>
        /// <param name="sDefault">默认值</param>
        /// <param name="isCore">调用方沿用的旧参数，读取方式相同</param>
        public static string UsGetURLParaCore(string sKey, string sDefault = "", bool isCore = true)
        {
            return KSS_Basic_Tools.UsGetURLParaCore(sKey, sDefault);
        }

        /// <summary>
        /// URL 编码（用作参数值）
        /// </summary>
        public static string UsURLEncode(string s)
        {
            return Uri.EscapeDataString(s);
        }

        /// <summary>
        /// 检查 GSP 接口key：URL参数 gspkey 与 UsKGSP_Tools.gsp_key 文件内容一致时返回 true（调用方视 true 为通过）
        /// </summary>
        public static bool GSPGetKey_Error()
        {
            string sKey = UsGetURLParaCore("gspkey", "", true);
            string sFile = UsKMapPath.UsPath(UsKGSP_Tools.gsp_key);
            if (string.IsNullOrEmpty(sKey) || !File.Exists(sFile))
            {
                return false;
            }
            string sSaved = File.ReadAllText(sFile).Trim();
            return sSaved == sKey;
        }
    }
}
