using System;

namespace Us.Core.Entity
{
    /// <summary>
    /// 登录成功后的用户凭证（以 JSON 存于 TB_UserInfo_Token.sTokenInfo）
    /// </summary>
    public class TokenSSOUserInfo
    {
        /// <summary>Token</summary>
        public string token { get; set; }
        /// <summary>到期时间</summary>
        public DateTime expires { get; set; }
        /// <summary>登录时间</summary>
        public string logindate { get; set; }
        /// <summary>登录帐号</summary>
        public string loginid { get; set; }
        /// <summary>用户ID</summary>
        public string userid { get; set; }
        /// <summary>用户名</summary>
        public string username { get; set; }
        /// <summary>组织ID</summary>
        public string oid { get; set; }
        /// <summary>组织名</summary>
        public string oname { get; set; }
        /// <summary>角色ID</summary>
        public string roleid { get; set; }
        /// <summary>邮箱</summary>
        public string useremail { get; set; }
        /// <summary>头像</summary>
        public string userpic { get; set; }
        /// <summary>性别</summary>
        public string usersex { get; set; }
        /// <summary>电话</summary>
        public string usertel { get; set; }
    }
}
