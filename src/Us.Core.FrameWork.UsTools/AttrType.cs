namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// 控制器方法的登录要求（UsAttr 特性的值）
    /// </summary>
    public enum AttrType
    {
        /// <summary>
        /// 未标记
        /// </summary>
        Null = 0,
        /// <summary>
        /// 无需登录
        /// </summary>
        N = 1,
        /// <summary>
        /// 需要登录
        /// </summary>
        Y = 2,
        /// <summary>
        /// 后台（管理）用户
        /// </summary>
        ADMIN = 3,
    }
}
