/*
 * Sends SMS messages, either through a shared SMS service instance or, for one configured server
 * type, through a separate messaging agent. The caller's payload object is turned into a property
 * dictionary and serialized to JSON; for the service path, the template code matching the message
 * type is looked up in the service's configuration. The shared instance is created lazily by
 * GetInstance and cleared by DisposeInstance, and the template lookup depends on it already
 * existing. Sends made through UsK_SendMsg_IMT also write an event-log row recording the outcome.
 */
using Us.Core.Entity;
using Us.Core.Ext.Phone;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Us.Standard.UsTools.UsFile;

namespace Us.Core.FrameWork.ElmeLin
{
    public class SMSCacheTools
    {
        //短信模块接口
        static SMSInTools _Smsserver;
        /// <summary>
        /// Creates the shared service on first call and returns the same object afterwards; the
        /// send paths use this to read its configuration.
        /// </summary>
        public static SMSInTools GetInstance()
        {
            if (_Smsserver == null)
            {
                _Smsserver = new Ext.Phone.SMSInTools();
            }
            return _Smsserver;
        }

        /// <summary>
        /// Clears the shared reference, so the next GetInstance call builds a fresh service.
        /// </summary>
        public static void DisposeInstance()
        {
            _Smsserver = null;
        }

        /// <summary>
        /// 获取短信配置码
        /// </summary>
        /// <param name="usSMSType"></param>
        /// <returns></returns>
        public static APIResult GetSmstemplateCode(UsSMSType usSMSType)
        {
            var k = new APIResult();
            k.result = 0;
            // Reads the field directly instead of calling GetInstance, so it returns -2 before any
            // GetInstance call or after DisposeInstance.
            if (_Smsserver == null)
            {
                k.result = -2;
                k.msg = Resources.KRF_Tools.OBasic_AssignDataFirst;
                return k;
            }
            var s = _Smsserver._config;
            // Only Code and Form map to a template; any other type leaves msg null, and the check
            // below turns that into -3.
            switch (usSMSType)
            {
                case UsSMSType.Code: k.msg = s.smsparacode; break;
                case UsSMSType.Form: k.msg = s.smsparaform; break;
            }
            if (string.IsNullOrEmpty(k.msg))
            {
                k.result = -3;
                k.msg = Resources.KRF_Tools.OBasic_NoSMSTemplate;
            }
            return k;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="sUserTel"></param>
        /// <param name="usSMSType"></param>
        /// <param name="sCode"></param>
        /// <returns></returns>
        public static APIResult UsK_SendMsg_Code(string sUserTel, UsSMSType usSMSType, string sCode)
        {
            // Wraps the code in the Code payload type so it is serialized as a named property in
            // the JSON parameters.
            var o = new Us_Core_SMS_Send_V2_Code { code = sCode };
            return UsK_SendMsg(sUserTel, usSMSType, o);
        }

        /// <summary>
        /// 发送模板信息
        /// </summary>
        /// <param name="sUserTel"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public static APIResult UsK_SendMsg_Form(string sUserTel, Us_Core_SMS_Send_V2_Form form)
        {
            return UsK_SendMsg(sUserTel, UsSMSType.Form, form);
        }

        static APIResult UsK_SendMsg_CodeServer(Us_Core_SMS_Send_V2 k)
        {
            return GetInstance().SendSMS(k);
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="sUserTel"></param>
        /// <param name="usSMSType"></param>
        /// <param name="DSend"></param>
        /// <returns></returns>
        public static APIResult UsK_SendMsg(string sUserTel, UsSMSType usSMSType, object DSend)
        {
            // The payload's properties become a dictionary, which is serialized to JSON as the
            // message parameters, so any object shape is accepted.
            var dDSend = UsKReflectionTools.UsK_Get_EntityToDictionary_OneConfig(DSend);
            var send = new Us_Core_SMS_Send_V2
            {
                phone = sUserTel,
                smspara = UsJSONTools.SerializeObject(dDSend),
                smstype = usSMSType
            };
            //是IM 转为IM
            var config = GetInstance()._config;
            APIResult c1;
            // For this server type the message goes to the agent with the web configuration, and
            // the template lookup is skipped.
            if (config.servertype == Us_Core_SMS_ServerType.Server_22_SMS)
            {
                var b = KBasicConfigTools.KIOP_K_Web_Config_Config();
                return KIMTAgentTools.KBasic_Send_PhoneMsg(b, send);
            }
            c1 = GetSmstemplateCode(usSMSType);

            // A -2 or -3 from the lookup is passed back unchanged and nothing is sent.
            if (c1.result != 0)
                return c1;
            send.smstemplatecode = c1.msg;

            return UsK_SendMsg_CodeServer(send);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="send"></param>
        /// <param name="LoginUserInfo"></param>
        /// <returns></returns>
        public static APIResult UsK_SendMsg_IMT(Us_Core_SMS_Send_V2 send, UsTokenUserInfo LoginUserInfo)
        {
            // Unlike UsK_SendMsg, this path does not check the server type and always sends
            // through the SMS service.
            var re = GetSmstemplateCode(send.smstype);
            if (re.result != 0)
                return re;
            send.smstemplatecode = re.msg;
            re = UsK_SendMsg_CodeServer(send);
            // The log is written whether the send succeeds or fails: the title is a prefix
            // followed by the phone number, and the note is the JSON of the request. No log is
            // written when the template lookup fails.
            EventLog(re, Resources.KRF_Tools.OBasic_SendSMSTo + send.phone, UsKJSONTools.SerializeObjectV2(send, true, true, false, ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(unchecked(-1048028175 + 1818555719) ^ 770529756)));
            return re;
        }
        /// <summary>
        /// Builds one log row from a send result: r and t are stored as the model and method
        /// strings, so the defaults give "3" and "2". The row is added through the shared database
        /// tool, and that call's result is not checked.
        /// </summary>
        private static void EventLog(APIResult c, string o, string p, int r = 3, int t = 2)
        {

            var k = new TB_SysU_EventLog();
            k.sAModelID = r.ToString();
            k.sAMethod = t.ToString();
            k.sAStatus = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(1049785312 ^ 1049785886);
            // Any non-zero result replaces the status set just above with the failure value.
            if (c.result != 0)
            {
                k.sAStatus = ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(894102481 ^ 894102259);
            }
            k.sANote = p;
            k.sATitle = o;
            // The owner id is read from a request URL parameter, with an empty string as the
            // fallback.
            k.sOID = UsURLTools.UsGetURLParaCore(ysgovvwmNO5R8wL1PP3.WIOBajw0l0jIrL2C18r.k26cecZwC6(1165073587 ^ 1165081817), "", true);
            // A newly created row has no GUID, so one is always generated here.
            if (string.IsNullOrEmpty(k.sGUID))
            {
                k.sGUID = UsKGUIDTools.UsGetGUID();
            }

            DBCacheTools.GetInstance().AddByEntity(k);
        }

        /// <summary>
        /// 短信日志
        /// </summary>
        public class TB_SysU_EventLog
        {
            /// <summary>
            /// Every column is held as a string; EventLog fills only some of them and leaves the
            /// rest null.
            /// </summary>
            public string iID { get; set; }
            public string sOID { get; set; }
            public string sAModelID { get; set; }
            public string sAMethod { get; set; }
            public string sATitle { get; set; }
            public string sAStatus { get; set; }
            public string sANote { get; set; }
            public string dCreateDate { get; set; }
            public string sCreateBy { get; set; }
            public string dUpdateDate { get; set; }
            public string sUpdateBy { get; set; }
            public string sIsDel { get; set; }
            public string sGUID { get; set; }
        }
    }
}
