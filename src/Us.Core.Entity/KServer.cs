namespace Us.Core.Entity
{
    /// <summary>
    /// 云平台接口地址
    /// </summary>
    public enum KServer_URL_Type
    {
        /// <summary>/message/api/login</summary>
        message_api_Login = 1,
        /// <summary>/message/api/KBSMSMsgAdd</summary>
        message_api_KBSMSMsgAdd = 2
    }

    /// <summary>
    /// 云平台账户与登录后的 token
    /// </summary>
    public class KServer_UserInfo
    {
        /// <summary>平台基地址</summary>
        public string baseurl { get; set; }
        public string userid { get; set; }
        public string userpwd { get; set; }
        public string token { get; set; }
    }

    /// <summary>
    /// 登录请求
    /// </summary>
    public class KServer_Login_Request
    {
        public string userid { get; set; }
        public string userpwd { get; set; }
    }

    /// <summary>
    /// 登录应答：result 为 0 时 data.token 为令牌
    /// </summary>
    public class KServer_Login_Response
    {
        public int result { get; set; }
        public string msg { get; set; }
        public KServer_UserInfo data { get; set; }
    }

    /// <summary>
    /// HTTP 调用结果：result 为 0 时 msg 为应答正文，否则 result 为 HTTP 状态码（连接失败为 -1），msg 为错误信息
    /// </summary>
    public class KAPIResult
    {
        public int result { get; set; }
        public string msg { get; set; }
    }
}
