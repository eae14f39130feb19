namespace Us.Core.Entity
{
    /// <summary>
    /// 错误提示类型（数字即返回给客户端的 result）
    /// </summary>
    public enum UsKShowErrorType
    {
        /// <summary>一般错误（无功能权限）</summary>
        General = 1,
        /// <summary>未登录</summary>
        Login = 2,
        /// <summary>需要系统管理员</summary>
        NotAdministrator = 3,
        /// <summary>无页面权限</summary>
        _403 = 403
    }
}
