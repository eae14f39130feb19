using System;
using System.Text;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// GUID 工具
    /// </summary>
    public class UsKGUIDTools
    {
        /// <summary>
        /// 新的 GUID 文本：大写十六进制、不含连字符，长度为 iLength（默认 32）
        /// </summary>
        public static string UsGetGUID(int iLength = 32)
        {
            StringBuilder sb = new StringBuilder();
            while (sb.Length < iLength)
            {
                sb.Append(Guid.NewGuid().ToString("N").ToUpperInvariant());
            }
            return sb.ToString(0, Math.Max(iLength, 0));
        }
    }
}
