/*
 * Two in-process caches: a MemoryCache shared by the whole process, keyed by string and with
 * absolute expiry, and a generic single-slot holder whose value stays until it is cleared.
 */
using Microsoft.Extensions.Caching.Memory;
using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 进程内的键值缓存（MemoryCache）
    /// </summary>
    public class UsKCacheTools
    {
        /// <summary>
        /// One static MemoryCache serves every caller in the process, so the same key used by two
        /// features overwrites the other's value.
        /// </summary>
        private static readonly MemoryCache Cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// 保存对象，iMinutes 分钟后失效
        /// </summary>
        public static void UsSetCache(string sKey, object obj, int iMinutes)
        {
            // The TimeSpan is an expiry counted from now and is not extended by reads; MemoryCache
            // requires it to be positive, so iMinutes of 0 or less throws.
            Cache.Set(sKey, obj, TimeSpan.FromMinutes(iMinutes));
        }

        /// <summary>
        /// 读取对象，没有或已失效时得 null（键来自请求，可能为空）
        /// </summary>
        public static object UsGetCacheObj(string sKey)
        {
            if (string.IsNullOrEmpty(sKey))
            {
                return null;
            }
            return Cache.Get(sKey);
        }
    }

    /// <summary>
    /// 保存一个 T 对象的进程内缓存；每个实例有自己的一格，不失效，直到 RemoveCache
    /// </summary>
    public class UsKICacheTools<T>
    {
        /// <summary>
        /// volatile makes a value written on one thread visible to reads on other threads without a
        /// lock.
        /// </summary>
        private volatile object _obj;

        /// <summary>
        /// 读取缓存的对象，没有时得 default
        /// </summary>
        public TR GetCache<TR>()
        {
            // Gives default both when nothing is stored and when the stored object is not a TR,
            // e.g. GetCache<string>() over a cached list gives null.
            return _obj is TR r ? r : default(TR);
        }

        /// <summary>保存对象</summary>
        public void SetCache(T obj)
        {
            _obj = obj;
        }

        /// <summary>移除缓存的对象</summary>
        public void RemoveCache()
        {
            _obj = null;
        }
    }
}
