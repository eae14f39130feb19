/*
 * Keeps prompt text in memory, keyed by a lower-cased prompt id, so repeat reads skip the
 * database. GetCache fetches the shared KCacheObj from the cache tool and creates and stores an
 * empty one on first use. CacheUpdate and GetCacheByKey both go through it and guard its list with
 * one static lock.
 */
using System;
using System.Collections.Generic;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils.DBProp;
using Us.Standard.UsTools;
using System.Collections.Concurrent;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// AI模块的提示语缓存部分，创建该对象主要提升速度，数据库不常修改的提示语都可以在此
    /// </summary>
    public class KAIPromptCache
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
            KCacheObj constObj = GetCache();
            // Lower-casing here and in GetCacheByKey makes "Intro" and "INTRO" the same entry.
            key = key.ToLower();

            lock (lock_obj)
            {
                // Removing an existing entry first lets the Add below overwrite it instead of
                // meeting a duplicate key.
                if (constObj.list.ContainsKey(key))
                {
                    constObj.list.Remove(key);
                }

                constObj.list.Add(key, svalue);
            }
        }

        /// <summary>
        /// 按键读取缓存
        /// </summary>
        /// <param name="key"></param>
        public static string GetCacheByKey(string key)
        {
            KCacheObj constObj = GetCache();
            key = key.ToLower();
            lock (lock_obj)
            {
                if (constObj.list.ContainsKey(key))
                {
                    return constObj.list[key];
                }
            }

            // A miss returns null, which callers take as the signal to load from the database.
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
