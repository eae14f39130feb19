/*
 * Sends a text message through a remote messaging platform instead of a direct server connection.
 * KBasic_Send_PhoneMsg first checks the platform flag, then logs in with the configured account to
 * get a token. It then builds the send URL with KBasic_Send_UpURLCreate and posts the message as
 * JSON. Each step returns an APIResult, and a nonzero result stops the chain and goes back to the
 * caller.
 */
using System;
using Us.Standard.UsTools;
using Us.Core.Entity;
using Us.Core.FrameWork.ElmeLin;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// 云平台SDK封装类
    /// </summary>
    public class KIMTAgentTools
    {
        /// <summary>
        /// 调用平台接口发送短信，用于替代直连服务器实现发送
        /// </summary>
        /// <returns></returns>
        public static APIResult KBasic_Send_PhoneMsg(K_Web_Config_Basic kweb, Us_Core_SMS_Send_V2 send)
        {
            APIResult objR = new APIResult();
            // The enable check decides the result here: a disabled platform returns -1 with its
            // message before any network call is made.
            objR = KBasic_Send_Server_Enable(kweb);
            if (objR.result != 0) { return objR; }

            KServer_UserInfo user = new KServer_UserInfo()
            {
                baseurl = kweb.cdb_http_baseurl,
                userid = kweb.cdb_http_loginid,
                userpwd = kweb.cdb_http_userpwd
            };

            //基地址
            if (String.IsNullOrEmpty(user.baseurl)) { user.baseurl = "https://agent.example"; }


            //获取token
            objR = UsK_Block_Login(ref user);
            if (objR.result != 0) { return objR; }


      
            KServer_URL_Type type = KServer_URL_Type.message_api_KBSMSMsgAdd;

            APIResult objInfo = new APIResult();
            string sURL = KBasic_Send_UpURLCreate(user, type);
            string sJsonS = UsKJSONTools.SerializeObject(send);

            // Only the part before '?' is logged, so the userid and token in the query string stay
            // out of the log.
            UsKLogTools.D(Resources.KRF_Tools.OBasic_SendRequestInfo + sURL.Split('?')[0]);
            UsKLogTools.D(sJsonS);

            KAPIResult objRA = UsKHttpTools.UsHTTPSend_Post(sURL, sJsonS);
            // A transport success still carries the platform's own answer: the body is parsed as
            // an APIResult and returned as it is. A transport failure copies its code and message
            // instead.
            if (objRA.result == 0)
            {
                string sJsonR = objRA.msg;
                objInfo = UsKJSONTools.DeserializeObject<APIResult>(sJsonR);
            }
            else
            {
                objInfo.result = objRA.result;
                objInfo.msg = objRA.msg;
            }
            return objInfo;
   
        }

        /// <summary>
        /// 请求登录，获取token
        /// </summary>
        /// <returns></returns>
        public static APIResult UsK_Block_Login(ref KServer_UserInfo user)
        {

            APIResult objR = new APIResult();


            //组装URL地址
  
            KServer_URL_Type type = KServer_URL_Type.message_api_Login;
            string sURL = KBasic_Send_UpURLCreate(user, type);
            KServer_Login_Request req = new KServer_Login_Request()
            {
                userid = user.userid,
                userpwd = user.userpwd
            };
            string sJsonS = UsKJSONTools.SerializeObject(req);

            KAPIResult objRA = UsKHttpTools.UsHTTPSend_Post(sURL, sJsonS);
            if (objRA.result == 0)
            {
                string sJsonR = objRA.msg;

                KServer_Login_Response rep = UsKJSONTools.DeserializeObject<KServer_Login_Response>(sJsonR);
                // A zero result stores the token in user and leaves objR as it was created. Any
                // other result is copied into objR, and the token is left unchanged.
                if (rep.result == 0)
                {
                    user.token = rep.data.token;
                }
                else
                {
                    objR.result = rep.result;
                    objR.msg = rep.msg;
                }
            }
            else
            {
                objR.result = objRA.result;
                objR.msg = objRA.msg;
            }
            return objR;
        }

        /// <summary>
        /// 查验申请的平台发送短信服务是否开通
        /// </summary>
        /// <returns></returns>
        public static APIResult KBasic_Send_Server_Enable(K_Web_Config_Basic kweb)
        {
            APIResult objR = new APIResult();
            // Any value other than 1, including 0, counts as not enabled.
            if (kweb.imt_server_enable != 1)
            {
                objR.result = -1;
                objR.msg = Resources.KRF_Tools.OBasic_CloudAccountNotEnabled;//云平台账户未开通发送短信功能
            }

            return objR;
        }

        /// <summary>
        /// 短信接口地址根据实际值转换
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string KBasic_Send_UpURLCreate(KServer_UserInfo user, KServer_URL_Type type)
        {
            string sURL = "";

            // With baseurl B, login gives B/message/api/login and send gives
            // B/message/api/KBSMSMsgAdd?userid=U&token=T. Any other type leaves the empty string.
            switch (type)
            {
                case KServer_URL_Type.message_api_Login:
                    sURL = user.baseurl + "/message/api/login";
                    break;
                case KServer_URL_Type.message_api_KBSMSMsgAdd:

                    sURL = user.baseurl + "/message/api/KBSMSMsgAdd?userid=" + user.userid + "&token=" + user.token;
                    break;
            }


            return sURL;
        }




    }

    
}
