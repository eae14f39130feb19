namespace Us.Core.Entity
{
    /// <summary>
    /// IUserInfoService.UsUserLoginInfo 的参数
    /// </summary>
    public class UserInfoPara
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }
    }
}
