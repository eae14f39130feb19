namespace Us.Core.Entity
{
    /// <summary>
    /// 单点登录配置（表 TB_SysSSO_config 的一行）
    /// </summary>
    public class SSOConfig_Item
    {
        /// <summary>
        /// 配置键（SCKey）
        /// </summary>
        public string sckey { get; set; }

        /// <summary>
        /// 显示名称（SCName）
        /// </summary>
        public string scname { get; set; }

        /// <summary>
        /// 简称/编码（SCShort）
        /// </summary>
        public string scshort { get; set; }

        /// <summary>
        /// 登录地址（URL_login）
        /// </summary>
        public string url_login { get; set; }

        /// <summary>
        /// 图标（USIcon）
        /// </summary>
        public string usicon { get; set; }

        /// <summary>
        /// 是否启用（iSEnable）
        /// </summary>
        public bool isenable { get; set; }
    }
}
