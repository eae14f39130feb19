/*
 * Holds the software license in a cache, loading it from UsKLicenseTools on the first miss, and
 * answers license questions from that cached copy. CacheUpdate overwrites the cached copy, so
 * later checks see the new license.
 */
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;

namespace Us.Core.FrameWork.ElmeLin
{

    public class KLicTools
    {
        private static UsKICacheTools<Usk_Soft_License_Web> cache = new UsKICacheTools<Usk_Soft_License_Web>();

        /// <summary>
        /// 强制更新缓存
        /// </summary>
        /// <param name="lic"></param>
        public static void CacheUpdate(Usk_Soft_License_Web lic)
        {
            cache.SetCache(lic);
        }

        /// <summary>
        /// 获取缓存
        /// </summary>
        public static Usk_Soft_License_Web GetCache()
        {
            Usk_Soft_License_Web kc = cache.GetCache<Usk_Soft_License_Web>();
            if (kc != null) { return kc; }


            kc = UsKLicenseTools.UsK_GetLicense();

            cache.SetCache(kc);

            return kc;
        }

        /// <summary>
        /// 软件是否为开发者版
        /// </summary>
        /// <returns></returns>
        public static bool SoftIsCopyRight()
        {
            Usk_Soft_License_Web kwl = GetCache();

            // The developer edition is recognised only by an exact, case-sensitive match of
            // WebRegtype against this fixed value.
            if (kwl.WebRegtype == "IXVATRA_CORS_2023")
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// 获取当前版本的有效授权码
        /// </summary>
        /// <returns></returns>
        public static string SoftLicKey()
        {
            Usk_Soft_License_Web kwl = GetCache();
            string skey = "";
            // The key is returned only for this registration type; any other type yields an empty
            // string.
            if (kwl.WebRegtype == "CORS_MODEL")
            {
                skey = kwl.WebModelLic;
            }

            return skey;
        }
    }
}
