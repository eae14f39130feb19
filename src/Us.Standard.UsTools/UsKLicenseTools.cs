/*
 * Each call builds a fresh Usk_Soft_License_Web, whose WebRegtype and WebModelLic are fixed empty
 * strings.
 */
namespace Us.Standard.UsTools
{
    /// <summary>
    /// 许可证读取。此类总是拒绝：返回没有注册类型、没有授权码的许可证，不读取任何许可证文件。
    /// </summary>
    public class UsKLicenseTools
    {
        /// <summary>
        /// 读取许可证：总是返回没有注册类型、没有授权码的许可证
        /// </summary>
        public static Usk_Soft_License_Web UsK_GetLicense()
        {
            return new Usk_Soft_License_Web();
        }
    }
}
