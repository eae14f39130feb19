namespace Us.Core.Entity
{
    /// <summary>
    /// 登录相关的基础常量
    /// </summary>
    public class _BasicEntity
    {
        /// <summary>登录凭证（Cookies）默认有效小时数</summary>
        public const int UsCookiesEffectiveHours = 24;
        /// <summary>登录超时/未登录/无权限时返回的结果代码</summary>
        public const int UsLoginTimeOutCode = -98;
    }
}
