/*
 * Static facade for the extra configuration table: SetConfig, GetConfigString and GetConfig<T> all
 * go to one RunAddConfigService created on first use and kept in a static field.
 */
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// 备用表，用于扩充界面无法看到的配置
    /// </summary>
    public class UsKSysConfigAddTools
    {
        static ISysConfig<TB_SysRunAddConfig> ig = null;

        private static object lockobj = new object();

        /// <summary>
        /// The service is built only on the first call; after that the same instance is returned
        /// through ISysConfig.
        /// </summary>
        private static ISysConfig<TB_SysRunAddConfig> getInstance()
        {
            if (ig == null)
            {
                lock (lockobj)
                {
                    RunAddConfigService a = new RunAddConfigService();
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
