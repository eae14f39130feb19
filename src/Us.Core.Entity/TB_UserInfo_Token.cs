namespace Us.Core.Entity
{
    /// <summary>
    /// 表 TB_UserInfo_Token：用户登录 Token
    /// </summary>
    public class TB_UserInfo_Token
    {
        /// <summary>Token</summary>
        public string sToken { get; set; }
        /// <summary>用户ID</summary>
        public string sUserID { get; set; }
        /// <summary>登录帐号</summary>
        public string sLoginID { get; set; }
        /// <summary>TokenSSOUserInfo 的 JSON</summary>
        public string sTokenInfo { get; set; }
        /// <summary>到期日期</summary>
        public string dEndDate { get; set; }
    }
}
