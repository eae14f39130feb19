// Stand-in for the SMS provider (SMSInTools, namespace Us.Core.Ext.Phone), which lives outside this
// code. It sends nothing: it takes its settings (_config) from the saved SMS settings, and SendSMS
// records the message in SentList and answers success. Compiled into
// the library by a <Compile Include> in src/Us.Core.FrameWork.ElmeLin.csproj.
using System.Collections.Generic;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.ElmeLin;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 短信服务商接口（替身）
    /// </summary>
    public class SMSInTools
    {
        /// <summary>设置：取已保存的短信发送配置（KBasicConfigTools.Us_Core_SMS_Set_Config），未保存时为空配置</summary>
        public Us_Core_SMS_Set _config = KBasicConfigTools.Us_Core_SMS_Set_Config() ?? new Us_Core_SMS_Set();

        /// <summary>已发送的短信</summary>
        public List<Us_Core_SMS_Send_V2> SentList = new List<Us_Core_SMS_Send_V2>();

        /// <summary>
        /// 发送短信：记录后回答成功
        /// </summary>
        public APIResult SendSMS(Us_Core_SMS_Send_V2 send)
        {
            lock (SentList)
            {
                SentList.Add(send);
            }
            APIResult k = new APIResult();
            k.result = 0;
            k.msg = "OK";
            return k;
        }
    }
}
