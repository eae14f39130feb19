using Microsoft.Extensions.Caching.Memory;
using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 进程内的键值缓存（MemoryCache）
    /// </summary>
    public class UsKCacheTools
    {
        internal static readonly MemoryCache Cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// 保存对象，iMinutes 分钟后失效（iMinutes &lt;= 0 时不失效）
        /// </summary>
        public static void UsSetCache(string sKey, object obj, int iMinutes)
        {
            if (string.IsNullOrEmpty(sKey))
            {
                return;
            }
            if (iMinutes > 0)
            {
                Cache.Set(sKey, obj, TimeSpan.FromMinutes(iMinutes));
            }
            else
            {
                Cache.Set(sKey, obj);
            }
        }

        /// <summary>
        /// 读取对象，没有或已失效时得 null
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
        private readonly string _key = "UsKICacheTools_" + typeof(T).FullName + "_" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// 读取缓存的对象，没有或类型不符时得 default
        /// </summary>
        public TR GetCache<TR>()
        {
            if (UsKCacheTools.Cache.TryGetValue(_key, out object obj) && obj is TR)
            {
                return (TR)obj;
            }
            return default(TR);
        }

        /// <summary>保存对象</summary>
        public void SetCache(T obj)
        {
            UsKCacheTools.Cache.Set(_key, (object)obj);
        }

        /// <summary>移除缓存的对象</summary>
        public void RemoveCache()
        {
            UsKCacheTools.Cache.Remove(_key);
        }
    }
}
