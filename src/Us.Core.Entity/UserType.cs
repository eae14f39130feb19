namespace Us.Core.Entity
{
    /// <summary>
    /// 管理员角色ID（K_Role.D2_ID）
    /// </summary>
    public static class UserType
    {
        /// <summary>超级管理员角色ID</summary>
        public const string UserAdministrator = "Administrator";
        /// <summary>云管理员角色ID</summary>
        public const string UserYunAdmin = "YunAdmin";
    }
}
