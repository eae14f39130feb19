/*
 * Caches values of the extra configuration table by lower-cased key, in the same way as the prompt
 * cache but through its own static cache tool and lock. GetCache creates and stores an empty
 * KCacheObj on first use. Both reads and writes hold lock_obj while they touch its list.
 */
using System;
using System.Collections.Generic;
using Us.Standard.UsTools;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// 扩充配置表的缓存部分，减少对数据库的重复查询
    /// </summary>
    public class RunAddConfigCache
    {
        private static UsKICacheTools<KCacheObj> cache = new UsKICacheTools<KCacheObj>();

        private static object lock_obj = new object();

        /// <summary>
        /// 强制更新缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="svalue"></param>
        public static void CacheUpdate(string key, string svalue)
        {
            KCacheObj cacheObj = GetCache();
            string sLowKey = key.ToLower();

            lock (lock_obj)
            {
                // Remove then Add replaces an existing value, so updating the key "Mail"
                // overwrites the entry stored under "mail".
                if (cacheObj.list.ContainsKey(sLowKey))
                {
                    cacheObj.list.Remove(sLowKey);
                }

                cacheObj.list.Add(sLowKey, svalue);
            }
        }

        /// <summary>
        /// 按键读取缓存
        /// </summary>
        /// <param name="key"></param>
        public static string GetCacheByKey(string key)
        {
            KCacheObj cacheObj = GetCache();
            string sLowKey = key.ToLower();

            lock (lock_obj)
            {
                if (cacheObj.list.ContainsKey(sLowKey))
                {
                    return cacheObj.list[sLowKey];
                }
            }

            // Null means the key is not cached, and RunAddConfigService then queries the table.
            return null;
        }

        public static KCacheObj GetCache()
        {
            KCacheObj kc = cache.GetCache<KCacheObj>();
            if (kc != null) { return kc; }

            kc = new KCacheObj();

            cache.SetCache(kc);

            return kc;
        }
    }
}
