namespace Us.Core.Entity
{
    /// <summary>
    /// 系统语言（文件夹名为枚举名中的 _ 换成 -，如 zh-CN）
    /// </summary>
    public enum KLanguage_Type
    {
        /// <summary>
        /// 简体中文
        /// </summary>
        zh_CN = 0,

        /// <summary>
        /// English (United States)
        /// </summary>
        en_US = 1,
    }
}
