namespace Us.Core.Entity
{
    /// <summary>
    /// 系统代码
    /// </summary>
    public static class N_TFlow_Code
    {
        /// <summary>
        /// 软件配置在扩充配置表（TB_SysRunAddConfig.sSACID）中的键
        /// </summary>
        public static class KSoft_SPKEY
        {
            /// <summary>网站基础配置</summary>
            public const string K_Web_Config_Basic = "K_Web_Config_Basic";
            /// <summary>网站登录等设置</summary>
            public const string K_Web_Config_Basic_Setting = "K_Web_Config_Basic_Setting";
            /// <summary>自动发信服务器配置</summary>
            public const string UsK_EMail_Send_Server = "UsK_EMail_Send_Server";
            /// <summary>短信发送配置</summary>
            public const string UsCore_SMS_Set_Config = "UsCore_SMS_Set_Config";
            /// <summary>文件上传配置</summary>
            public const string UsCore_Upload_Set_Config = "UsCore_Upload_Set_Config";
        }
    }
}
