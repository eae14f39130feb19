namespace Us.Core.Entity
{
    /// <summary>
    /// 未登录页面可见的配置（取自 K_Web_Config_Basic_Setting）
    /// </summary>
    public class K_Web_Config_NoLogin
    {
        /// <summary>
        /// 登录校验次数
        /// </summary>
        public int page_login_check_count { get; set; }
        /// <summary>
        /// 登录校验方式
        /// </summary>
        public int page_login_check_type { get; set; }
        /// <summary>
        /// 多语言开关：1 开启
        /// </summary>
        public int iop_language_enable { get; set; }
    }
}
