/*
 * Keeps one process-wide language setting and announces changes to it. KLanguageSet is a single
 * instance reached through GetInstance and starts at zh_CN; SetDefalutLanguage stores a new
 * language and sends key_system_languanesync with it through UsKEvent_Listener.
 */
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 语言设置的公共定义
    /// </summary>
    public class KLanguageSet_Basic
    {
        /// <summary>
        /// 语言同步事件的键：系统语言改变时发出
        /// </summary>
        public const string key_system_languanesync = "key_system_languanesync";
    }

    /// <summary>
    /// 当前系统语言（进程内唯一）
    /// </summary>
    public class KLanguageSet : KLanguageSet_Basic
    {
        private static readonly KLanguageSet g_instance = new KLanguageSet();

        public static KLanguageSet GetInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// 系统默认语言
        /// </summary>
        public KLanguage_Type DefaultLanguage { get; private set; } = KLanguage_Type.zh_CN;

        /// <summary>
        /// 设置系统默认语言；语言改变时发出语言同步事件
        /// </summary>
        public void SetDefalutLanguage(KLanguage_Type type)
        {
            // Setting the same language sends no event, so listeners react only to real changes.
            if (DefaultLanguage == type)
            {
                return;
            }
            // Stored before sending, so a listener that reads DefaultLanguage sees the new value.
            DefaultLanguage = type;
            UsKEvent_Listener.Send(key_system_languanesync, type);
        }
    }
}
