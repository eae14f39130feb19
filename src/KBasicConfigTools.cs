/*
 * Loads and saves the application's named configuration objects, mostly through
 * UsKSysConfigAddTools keyed by KSoft_SPKEY values, and fills gaps with defaults on read. Setup
 * data goes through UsKCoreConfig instead. The web and settings readers always return a non-null
 * object. The email and SMS readers return whatever the store yields, including null when nothing
 * was saved.
 */
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;
using Us.Core.Ext;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KBasicConfigTools
    {
        public static Us_Core_Setup_Set Us_Core_Setup_Set_Config()
        {
            Us_Core_Setup_Set xx = UsKCoreConfig.UsGetConfig<Us_Core_Setup_Set>("UsCore_Setup_Set_Parameter");
            // The object returned by CheckNULL replaces the loaded one, so callers get its result
            // rather than the raw stored value.
            xx = Us_Core_Setup_Set.CheckNULL(xx);
            return xx;
        }

        /// <summary>
        /// 保存首次安装信息
        /// </summary>
        /// <param name="cnf"></param>
        /// <returns></returns>
        public static int Us_Core_Setup_Set_Config_Save(Us_Core_Setup_Set cnf)
        {
            //保存首次安装时间
            UsKSysOneConfigTools.SysConfig_Save(cnf);

            // The data is saved in two places: first the one-time system record above, then the
            // core config under the same key the reader uses.
            return UsKCoreConfig.UsSaveConfig(cnf, "UsCore_Setup_Set_Parameter");
        }

        /// <summary>
        /// 读取软件配置信息
        /// </summary>
        /// <returns></returns>
        public static K_Web_Config_Basic KIOP_K_Web_Config_Config()
        {
            K_Web_Config_Basic xx = UsKSysConfigAddTools.GetConfig<K_Web_Config_Basic>(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic);

            if (xx == null)
            {
                xx = new K_Web_Config_Basic();
            }

            // Empty logo paths fall back to the bundled images, so pages always have a logo path
            // to show.
            if (string.IsNullOrEmpty(xx.web_logo))
            {
                xx.web_logo = "/UsFile/images/logo.png";
            }
            if (string.IsNullOrEmpty(xx.web_logo_white))
            {
                xx.web_logo_white = "/UsFile/images/logo_white.png";
            }

            // The default knowledge-base answer is filled in only when web_kb_open equals 1;
            // otherwise web_kb_html is left as stored.
            if (xx.web_kb_open==1)
            {

                if (string.IsNullOrEmpty(xx.web_kb_html))
                {
                    xx.web_kb_html = Us.Core.Resources.KRC_Basic.WEB_KB_Default_Answer;
                }
            }

            return xx;
        }

        /// <summary>
        /// 读取软件配置信息
        /// </summary>
        /// <returns></returns>
        public static K_Web_Config_Basic_Setting KIOP_K_Web_Config_Basic_Setting_Config()
        {
            K_Web_Config_Basic_Setting xx = UsKSysConfigAddTools.GetConfig<K_Web_Config_Basic_Setting>(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic_Setting);

            // As with the basic config, a missing settings row yields an object with defaults.
            if (xx == null)
            {
                xx = new K_Web_Config_Basic_Setting();
            }

            // Zero hours counts as unset and is replaced by the standard cookie lifetime, so a
            // stored 0 becomes _BasicEntity.UsCookiesEffectiveHours.
            if (xx.page_login_token_hours == 0)
            {
                xx.page_login_token_hours = _BasicEntity.UsCookiesEffectiveHours;
            }

            return xx;
        }

        /// <summary>
        /// 获取自动发信配置参数
        /// </summary>
        /// <returns></returns>
        public static Us_Core_Email_Set Us_Core_Email_Set_Config()
        {
            Us_Core_Email_Set xx = UsKSysConfigAddTools.GetConfig<Us_Core_Email_Set>(N_TFlow_Code.KSoft_SPKEY.UsK_EMail_Send_Server);


            // No defaults are applied here, so a missing email setting comes back as null.
            return xx;
        }
        public static int Us_Core_Email_Set_Config_Save(Us_Core_Email_Set cnf)
        {
            return UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.UsK_EMail_Send_Server, cnf);
        }

        /// <summary>
        /// 获取短信发送配置参数
        /// </summary>
        /// <returns></returns>
        public static Us_Core_SMS_Set Us_Core_SMS_Set_Config()
        {
            Us_Core_SMS_Set xx = UsKSysConfigAddTools.GetConfig<Us_Core_SMS_Set>(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config);

            return xx;
        }

        public static int Us_Core_SMS_Set_Config_Save(Us_Core_SMS_Set cnf)
        {
            return UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config, cnf);
        }

        public static Us_Core_Upload_Set Us_Core_Upload_Set_Config()
        {
            Us_Core_Upload_Set xx = UsKSysConfigAddTools.GetConfig<Us_Core_Upload_Set>(N_TFlow_Code.KSoft_SPKEY.UsCore_Upload_Set_Config);

            xx = Us_Core_Upload_Set.CheckNULL(xx);

            // On every read these five message fields are overwritten from resources, so any
            // values stored for them are ignored.
            xx.msg_error_ext = Us.Core.Resources.KRC_Basic.UsUpload_msg_error_ext;
            xx.msg_error_size = Us.Core.Resources.KRC_Basic.UsUpload_msg_error_size;
            xx.msg_success_finish = Us.Core.Resources.KRC_Basic.UsUpload_msg_success_finish;
            xx.msg_error_noext = Us.Core.Resources.KRC_Basic.UsUpload_msg_error_noext;
            xx.upload_file_info = Us.Core.Resources.KRC_Basic.UsUpload_File_Info;

            string s = UsKJSONTools.SerializeObject(xx,true);

            return xx;
        }


        public static int Us_Core_Upload_Set_Config_Save(Us_Core_Upload_Set cnf)
        {
            return UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.UsCore_Upload_Set_Config, cnf);
        }


    }
    
}
