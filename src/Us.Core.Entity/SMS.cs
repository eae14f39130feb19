namespace Us.Core.Entity
{
    /// <summary>
    /// 短信类型
    /// </summary>
    public enum UsSMSType
    {
        /// <summary>验证码</summary>
        Code = 1,
        /// <summary>模板信息</summary>
        Form = 2
    }

    /// <summary>
    /// 短信发送通道
    /// </summary>
    public enum Us_Core_SMS_ServerType
    {
        /// <summary>经云平台发送（KIMTAgentTools）</summary>
        Server_22_SMS = 22
    }

    /// <summary>
    /// 一条待发送的短信
    /// </summary>
    public class Us_Core_SMS_Send_V2
    {
        /// <summary>手机号</summary>
        public string phone { get; set; }
        /// <summary>短信类型</summary>
        public UsSMSType smstype { get; set; }
        /// <summary>模板码</summary>
        public string smstemplatecode { get; set; }
        /// <summary>模板参数（JSON）</summary>
        public string smspara { get; set; }
    }

    /// <summary>
    /// 验证码短信的模板参数
    /// </summary>
    public class Us_Core_SMS_Send_V2_Code
    {
        /// <summary>验证码</summary>
        public string code { get; set; }
    }

    /// <summary>
    /// 模板信息短信的模板参数：调用方继承本类，把模板的参数写成属性
    /// </summary>
    public class Us_Core_SMS_Send_V2_Form
    {
    }

    /// <summary>
    /// 短信验证码记录
    /// </summary>
    public class TB_SysSmsCheck
    {
        /// <summary>手机号</summary>
        public string sUserTel { get; set; }
        /// <summary>验证码</summary>
        public string sSmsCode { get; set; }
        /// <summary>是否可用</summary>
        public string sIsEnable { get; set; }
    }
}
