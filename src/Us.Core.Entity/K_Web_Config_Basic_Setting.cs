namespace Us.Core.Entity
{
    /// <summary>
    /// 登录相关基本设置（TB_SysRunAddConfig 中 sSACID='K_Web_Config_Basic_Setting' 的 JSON）
    /// </summary>
    public class K_Web_Config_Basic_Setting
    {
        /// <summary>登录 Token 有效小时数（0 取默认值）</summary>
        public int page_login_token_hours { get; set; }
        /// <summary>登录校验次数</summary>
        public int page_login_check_count { get; set; }
        /// <summary>登录校验方式</summary>
        public int page_login_check_type { get; set; }
        /// <summary>是否启用多语言</summary>
        public int iop_language_enable { get; set; }
        /// <summary>退出后是否跳转（"1" 跳转）</summary>
        public string lock_state_goto { get; set; }
        /// <summary>退出后跳转地址</summary>
        public string lock_state_goto_url { get; set; }
    }
}
