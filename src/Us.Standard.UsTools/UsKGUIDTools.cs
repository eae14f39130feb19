using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// GUID 工具
    /// </summary>
    public class UsKGUIDTools
    {
        /// <summary>
        /// 新的 GUID 文本：大写十六进制、不含连字符，取前 iLength 位（最多 32）
        /// </summary>
        public static string UsGetGUID(int iLength = 32)
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant().Substring(0, iLength);
        }
    }
}
