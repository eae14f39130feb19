namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 功能模块（以数字写入 TB_SystemLog.sLogModel；数字 n 对应授权码第 n 位）
    /// </summary>
    public enum FuncMVC
    {
        /// <summary>系统管理</summary>
        System = 1,
        /// <summary>用户管理</summary>
        User = 2,
        /// <summary>角色管理</summary>
        Role = 3,
        /// <summary>菜单管理</summary>
        Menu = 4,
        /// <summary>权限管理</summary>
        Power = 5,
        /// <summary>组织管理</summary>
        Org = 6,
        /// <summary>字典管理</summary>
        Dict = 7,
        /// <summary>系统配置</summary>
        Config = 8,
        /// <summary>系统日志</summary>
        Log = 9,
        /// <summary>导入导出</summary>
        ImportExport = 10,
        /// <summary>短信</summary>
        SMS = 11,
        /// <summary>邮件</summary>
        EMail = 12,
        /// <summary>消息（MQTT）</summary>
        MQTT = 13,
        /// <summary>统计分析</summary>
        Dashboard = 14,
        /// <summary>AI 提示词</summary>
        AIPrompt = 15
    }
}
