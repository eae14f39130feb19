namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 日志操作类型（以数字写入 TB_SystemLog.sLogType）
    /// </summary>
    public enum OprType
    {
        /// <summary>未知</summary>
        Unknown = 0,
        /// <summary>新增</summary>
        Adding = 1,
        /// <summary>修改</summary>
        Amend = 2,
        /// <summary>删除</summary>
        Delete = 3,
        /// <summary>登录</summary>
        Login = 4
    }
}
