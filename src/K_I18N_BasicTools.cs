/*
 * Holds one shared set of basic interface text for the current language and keeps it current. One
 * instance is created on first use and subscribes to the language-sync event. It reads its text
 * body on first request, and each event reads the body again. SystemInit sets the default
 * language, then copies the common strings into UsConst, using either a given language or the one
 * named in the core setup config.
 */
using Us.Standard.UsTools;
using Us.Standard.UsTools.Basic;
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    public class K_I18N_BasicTools : KLanguageSet_Basic
    {
        public K_I18N_BasicTools() { }

        /// <summary>
        /// Shared instance; it is written only inside the lock in GetInstance.
        /// </summary>
        static private K_I18N_BasicTools g_instance = null;
        static private object g_lockobj = new object();

        public static K_I18N_BasicTools GetInstance()
        {
            // Fast path that skips locking once the instance exists.
            if (g_instance != null)
            {
                return g_instance;
            }

            lock(g_lockobj)
            {
                // Checked again under the lock, so two threads that both pass the first check
                // create only one instance.
                if (g_instance == null)
                {
                    var instance = new K_I18N_BasicTools();

                    // Subscribes before the instance is published, so no caller gets an instance
                    // that misses change events.
                    instance.OnLanguageChanged();

                    g_instance = instance;
                }

                return g_instance;
            }
        }

        private K_I18N_Basic_Body m_kI18N_Basic_Body = null;

        /// <summary>
        /// Reads the body on the first call and caches it. Later calls return the cached body until
        /// a sync event replaces it.
        /// </summary>
        public K_I18N_Basic_Body GetLanguage()
        {
            if (m_kI18N_Basic_Body == null)
            {
                m_kI18N_Basic_Body = KLanguageTools.KRead_Language<K_I18N_Basic_Body>();
            }

            return m_kI18N_Basic_Body;
        }

        public static K_I18N_Basic_Body I18N()
        {
            var s = GetInstance();
            var s2 = s.GetLanguage();
            var s3 = UsKJSONTools.SerializeObject(s2, true);

            return s2;
        }

        UsKEvent_Listener m_kEvent_Listener = new UsKEvent_Listener(KLanguageSet_Basic.key_system_languanesync);
        protected void OnLanguageChanged()
        {
            m_kEvent_Listener.OnReceive += OnReceive;
        }
        /// <summary>
        /// Replaces the cached body as a whole. The UsConst strings set by SystemInit are not
        /// updated here.
        /// </summary>
        private void OnReceive(object obj)
        {
            m_kI18N_Basic_Body = KLanguageTools.KRead_Language<K_I18N_Basic_Body>();
        }

        public static void SystemInit(KLanguage_Type type)
        {
            // Runs before GetLanguage below. If a body is already cached, GetLanguage returns it
            // as it is.
            KLanguageSet.GetInstance().SetDefalutLanguage(type);

            var o = K_I18N_BasicTools.GetInstance();
            var o2 = o.GetLanguage();

            var o3 = o2.common;

            // These strings are copied once. Later language changes leave them unchanged unless
            // SystemInit runs again.
            UsConst.sHTMLAddstr = o3.HTML_Add;
            UsConst.sHTMLEditstr = o3.HTML_Edit;
            UsConst.sHTMLDetelestr = o3.HTML_Delete;
            UsConst.sHTMLSavestr = o3.HTML_Save;
            UsConst.sHTMLSuccessstr = o3.HTML_Success;
            UsConst.sHTMLFailstr = o3.HTML_Fail;
            UsConst.sHTMLSaveSuccessstr = o3.HTML_Save_Success;
            UsConst.sHTMLSaveFailstr = o3.HTML_Save_Fail;
            UsConst.sHTMLImportstr = o3.HTML_Import;
            UsConst.sHTMLExportstr = o3.HTML_Export;
            UsConst.sHTMLUploadstr = o3.HTML_Upload;
            UsConst.sHTMLDownLoadstr = o3.HTML_DownLoad;
            UsConst.sHTMLErrorstr = o3.HTML_Error;
            UsConst.sHTMLUnrealizedstr = o3.HTMLUnrealized;
        }
        public static void SystemInit()
        {
            // The language name comes from the soft_language setting and is converted to
            // KLanguage_Type.
            var s = KBasicConfigTools.Us_Core_Setup_Set_Config();
            var s2 = s.soft_language;
            var s3 = UsKEnumTools.StringToEnum<KLanguage_Type>(s2);

            SystemInit(s3);
        }
    }
}
