/*
 * Defines the basic language text. The body class extends K_I18N_Basic from the imported namespace
 * and adds a common group of button and message strings. That group starts as an empty instance,
 * so reading common needs no null check unless it is later set to null.
 */
using Us.Core.FrameWork.ElmeLin;

namespace Us.Core.Entity
{
    /// <summary>
    /// 基础语言文本（由 Language/&lt;语言&gt;/K_I18N_Basic_Body.json 读取）
    /// </summary>
    public class K_I18N_Basic_Body : K_I18N_Basic
    {
        /// <summary>
        /// 通用按钮与提示文字
        /// </summary>
        public K_I18N_Basic_Body_Common common { get; set; } = new K_I18N_Basic_Body_Common();
    }

    /// <summary>
    /// 通用按钮与提示文字
    /// </summary>
    public class K_I18N_Basic_Body_Common
    {
        /// <summary>
        /// Each property holds one display string for the current language; a property that is
        /// never assigned stays null.
        /// </summary>
        public string HTML_Add { get; set; }
        public string HTML_Edit { get; set; }
        public string HTML_Delete { get; set; }
        public string HTML_Save { get; set; }
        public string HTML_Success { get; set; }
        public string HTML_Fail { get; set; }
        public string HTML_Save_Success { get; set; }
        public string HTML_Save_Fail { get; set; }
        public string HTML_Import { get; set; }
        public string HTML_Export { get; set; }
        public string HTML_Upload { get; set; }
        public string HTML_DownLoad { get; set; }
        public string HTML_Error { get; set; }
        /// <summary>
        /// Unlike the other names, this one has no underscore after HTML, so any data or code that
        /// refers to it must use this spelling.
        /// </summary>
        public string HTMLUnrealized { get; set; }
    }
}
