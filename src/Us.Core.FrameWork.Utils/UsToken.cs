using System;

namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 登录凭证状态：0 无凭证 1 失效 2 过期 3 有效
    /// OK、Passed、RefreshT140 是同一个“有效”值；Fail、Failure 是同一个“失效”值。
    /// </summary>
    public enum UsTokenState
    {
        /// <summary>无凭证（未检查）</summary>
        None = 0,
        /// <summary>失效</summary>
        Fail = 1,
        /// <summary>失效（同 Fail）</summary>
        Failure = 1,
        /// <summary>过期</summary>
        Expired = 2,
        /// <summary>有效</summary>
        OK = 3,
        /// <summary>有效（同 OK）</summary>
        Passed = 3,
        /// <summary>有效（同 OK）</summary>
        RefreshT140 = 3
    }

    /// <summary>
    /// 当前请求的登录凭证信息
    /// </summary>
    public class UsTokenUserInfo
    {
        /// <summary>Token</summary>
        public string token { get; set; }
        /// <summary>凭证状态</summary>
        public UsTokenState tstate { get; set; }
        /// <summary>用户ID</summary>
        public string userid { get; set; }
        /// <summary>组织ID</summary>
        public string oid { get; set; }
        /// <summary>角色ID</summary>
        public string roleid { get; set; }
        /// <summary>Token 到期时间</summary>
        public DateTime tendtime { get; set; }
    }
}
