/*
 * Loads single sign-on configuration rows from TB_SysSSO_config and keeps them in a shared cache
 * as a dictionary keyed by the lower-cased SCKey. GetCache returns the cached dictionary when one
 * is present. Otherwise, under a static lock, it runs the query, maps each row to an
 * SSOConfig_Item, stores the new dictionary and returns it. CacheUpdate drops the cached
 * dictionary, so the next GetCache call reloads from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Us.Core.Entity;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// 用于鉴别授权对象的核心方法
    /// </summary>
    public class KIOPSSoConfigTools
    {
        /// <summary>
        /// Static, so every caller of this class reads and replaces the same cached dictionary.
        /// </summary>
        private static UsKICacheTools<Dictionary<string, SSOConfig_Item>> _UsKCacheTools = new UsKICacheTools<Dictionary<string, SSOConfig_Item>>();
        private static Object _lock = new Object();

        /// <summary>
        /// 清空缓存数据
        /// </summary>
        public static void CacheUpdate()
        {
            _UsKCacheTools.RemoveCache();
        }


        /// <summary>
        /// 获取缓存的单点登录配置，无缓存时从数据库读取
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, SSOConfig_Item> GetCache()
        {
            Dictionary<string, SSOConfig_Item> tempList = _UsKCacheTools.GetCache<Dictionary<string, SSOConfig_Item>>();

            if (tempList != null)
            {
                return tempList;
            }

            // Serializes the database load and cache store among callers that found nothing
            // cached.
            lock (_lock)
            {
                tempList = GetCacheUpdateData();

                _UsKCacheTools.SetCache(tempList);
            }

            //最后返回
            return tempList;
        }


        private static Dictionary<string, SSOConfig_Item> GetCacheUpdateData()
        {
            Dictionary<string, SSOConfig_Item> itemList = new Dictionary<string, SSOConfig_Item>();

            DataTable result = _Get_DataTable();

            IDbTools _KDB = (IDbTools)DBCacheTools.GetInstance();

            for (int k = 0; k < result.Rows.Count; k++)
            {
                DataRow dr = result.Rows[k];

                SSOConfig_Item in1 = new SSOConfig_Item();

                // The object returned by the mapper replaces in1, so the mapped entity is what
                // goes into the dictionary.
                in1 = (SSOConfig_Item)_KDB.DataRowToEntityV2(dr, in1, false);

                // Keys are lower-cased, so keys that differ only in case collapse to one entry and
                // the first row read wins; e.g. rows 'QQ' then 'qq' keep the 'QQ' item under key
                // 'qq'.
                if (!itemList.ContainsKey(in1.sckey.ToLower()))
                {
                    itemList.Add(in1.sckey.ToLower(), in1);
                }
            }

            return itemList;
        }


        /// <summary>
        /// 从数据库获取数据
        /// </summary>
        /// <returns></returns>
        private static DataTable _Get_DataTable()
        {
            // Reads every row, enabled or not; Login_GetLink filters on iSEnable itself.
            string sql = "select SCKey,SCName,SCShort,URL_login,USIcon,iSEnable from TB_SysSSO_config ";

            DataTable result = new DataTable();
            var res = DBCacheTools.GetInstance();
            res.ExecuteSQL(sql, ref result);

            return result;
        }
    }
}
