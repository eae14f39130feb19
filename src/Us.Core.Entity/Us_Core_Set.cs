/*
 * Configuration objects for first setup, email, SMS and file upload. The setup and upload types
 * each have a static CheckNULL that turns a possibly null instance into one with usable defaults,
 * so a freshly read value should pass through it before its fields are read.
 */
namespace Us.Core.Entity
{
    /// <summary>
    /// 首次安装信息（保存在配置文件 UsCore_Setup_Set_Parameter 与 TB_SysConfig）
    /// </summary>
    public class Us_Core_Setup_Set
    {
        /// <summary>默认界面语言（KLanguage_Type 的名称）</summary>
        private const string Default_Language = "zh_CN";

        /// <summary>界面语言（KLanguage_Type 的名称）</summary>
        public string soft_language { get; set; }
        /// <summary>首次安装时间</summary>
        public string soft_setup_date { get; set; }

        /// <summary>
        /// 为空时新建，未设置的语言取默认值
        /// </summary>
        public static Us_Core_Setup_Set CheckNULL(Us_Core_Setup_Set c)
        {
            // A null input yields a new instance, so the method never returns null and callers can
            // read fields from its result directly.
            if (c == null)
            {
                c = new Us_Core_Setup_Set();
            }
            // Both null and empty count as unset; a whitespace-only language is kept as it is.
            if (string.IsNullOrEmpty(c.soft_language))
            {
                c.soft_language = Default_Language;
            }
            // The object passed in is changed in place and returned, so the caller's own reference
            // also sees the defaults.
            return c;
        }
    }

    /// <summary>
    /// 自动发信（SMTP）配置
    /// </summary>
    public class Us_Core_Email_Set
    {
    }

    /// <summary>
    /// 短信发送配置
    /// </summary>
    public class Us_Core_SMS_Set
    {
        /// <summary>发送通道</summary>
        public Us_Core_SMS_ServerType servertype { get; set; }
        /// <summary>验证码短信的模板码</summary>
        public string smsparacode { get; set; }
        /// <summary>模板信息短信的模板码</summary>
        public string smsparaform { get; set; }
    }

    /// <summary>
    /// 文件上传配置
    /// </summary>
    public class Us_Core_Upload_Set
    {
        /// <summary>单个文件的最大大小（MB）</summary>
        public int upload_max_size { get; set; }
        /// <summary>上传保存的虚拟目录</summary>
        public string upload_path { get; set; }
        /// <summary>扩展名不允许时的提示</summary>
        public string msg_error_ext { get; set; }
        /// <summary>文件没有扩展名时的提示</summary>
        public string msg_error_noext { get; set; }
        /// <summary>文件过大时的提示</summary>
        public string msg_error_size { get; set; }
        /// <summary>上传完成的提示</summary>
        public string msg_success_finish { get; set; }
        /// <summary>上传说明</summary>
        public string upload_file_info { get; set; }

        /// <summary>
        /// 为空时新建，未设置的项取默认值
        /// </summary>
        public static Us_Core_Upload_Set CheckNULL(Us_Core_Upload_Set c)
        {
            if (c == null)
            {
                c = new Us_Core_Upload_Set();
            }
            // Zero and negative sizes both fall back to 10 MB; for example, upload_max_size = -5
            // becomes 10, while 3 stays 3.
            if (c.upload_max_size <= 0)
            {
                c.upload_max_size = 10;
            }
            // The message texts and upload_file_info get no default and may still be null after
            // this call.
            if (string.IsNullOrEmpty(c.upload_path))
            {
                c.upload_path = "/UsFile/upload/";
            }
            return c;
        }
    }
}
