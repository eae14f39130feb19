namespace Us.Core.Entity
{
    /// <summary>
    /// 表 TB_SystemLog：操作日志
    /// </summary>
    public class TB_SystemLog
    {
        /// <summary>功能模块（FuncMVC 的数字）</summary>
        public string sLogModel { get; set; }
        /// <summary>操作类型（OprType 的数字）</summary>
        public string sLogType { get; set; }
        /// <summary>标题</summary>
        public string sLogTitle { get; set; }
        /// <summary>内容</summary>
        public string sLogInfo { get; set; }
        /// <summary>SQL</summary>
        public string sLogSQL { get; set; }
        /// <summary>组织ID</summary>
        public string sOID { get; set; }
        /// <summary>用户ID</summary>
        public string sUserID { get; set; }
    }
}
