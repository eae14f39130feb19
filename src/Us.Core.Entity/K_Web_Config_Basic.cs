namespace Us.Core.Entity
{
    /// <summary>
    /// 网站基础配置（TB_SysRunAddConfig 中 sSACID = "K_Web_Config_Basic" 的 JSON）
    /// </summary>
    public class K_Web_Config_Basic
    {
        /// <summary>
        /// 未登录时跳转的登录页
        /// </summary>
        public string page_auto_login_url { get; set; } = "/Login";
        /// <summary>
        /// 不检查权限的URL（逗号分隔）
        /// </summary>
        public string page_login_nocheckurl { get; set; }
        /// <summary>
        /// 页面附加的HTML/脚本
        /// </summary>
        public string web_add_html { get; set; }
        /// <summary>
        /// 首页附加的HTML/脚本
        /// </summary>
        public string web_add_index_html { get; set; }
        /// <summary>
        /// 脚本版本号模式：1 用新GUID，其他用当前日期
        /// </summary>
        public int web_jsdate_mode { get; set; }
        /// <summary>
        /// 徽标
        /// </summary>
        public string web_logo { get; set; }
        /// <summary>
        /// 白色徽标
        /// </summary>
        public string web_logo_white { get; set; }
        /// <summary>
        /// 帮助页开关：1 开启
        /// </summary>
        public int web_kb_open { get; set; }
        /// <summary>
        /// 帮助页内容
        /// </summary>
        public string web_kb_html { get; set; }
        /// <summary>
        /// MQTT 服务器地址
        /// </summary>
        public string mqtt_serverip { get; set; }
        /// <summary>
        /// MQTT 端口
        /// </summary>
        public int mqtt_server_port { get; set; }
        /// <summary>
        /// MQTT HTTPS 端口
        /// </summary>
        public int mqtt_server_port_https { get; set; }
        /// <summary>
        /// MQTT 运行方式：1 不用账户
        /// </summary>
        public int mqtt_server_run_type { get; set; }
        /// <summary>
        /// 云平台短信服务开通：1 开通
        /// </summary>
        public int imt_server_enable { get; set; }
        /// <summary>
        /// 云平台基地址
        /// </summary>
        public string cdb_http_baseurl { get; set; }
        /// <summary>
        /// 云平台账户
        /// </summary>
        public string cdb_http_loginid { get; set; }
        /// <summary>
        /// 云平台密码
        /// </summary>
        public string cdb_http_userpwd { get; set; }
    }
}
