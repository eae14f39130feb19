/*
 * Static entry point for prompt settings: each call goes to one lazily created KAIPromptService
 * held in a static field, so callers need no service instance of their own.
 */
using Us.Standard.UsTools;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.Entity;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KAIPromptConfig
    {
        static ISysConfig<tb_ai_prompt> ig = null;

        private static object lockobj = new object();

        /// <summary>
        /// The first call builds the service; later calls reuse the same instance through the
        /// ISysConfig interface.
        /// </summary>
        private static ISysConfig<tb_ai_prompt> getInstance()
        {
            if (ig == null)
            {
                lock (lockobj)
                {
                    KAIPromptService a = new KAIPromptService();
                    ig = a;
                }
            }

            return ig;
        }

        public static int SetConfig(string sKey, object entity)
        {
            return getInstance().SetConfig(sKey, entity);
        }

        public static string GetConfigString(string sKey)
        {
            return getInstance().GetConfigString(sKey);
        }

        public static T GetConfig<T>(string sKey)
        {
            return getInstance().GetConfig<T>(sKey);
        }
    }
}
