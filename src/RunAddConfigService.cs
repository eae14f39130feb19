/*
 * Stores arbitrary configuration values in TB_SysRunAddConfig, one row per sSACID key, with
 * RunAddConfigCache in front of the reads. GetConfigString returns cached text, or queries the
 * table and caches the result. GetConfig<T> parses that text as JSON. SetConfig serialises
 * non-string values, inserts or updates the row, and updates the cache only when the write reports
 * 0.
 */
using System;
using Us.Standard.UsTools;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.Entity;

namespace Us.Core.FrameWork.ElmeLin
{
    public class RunAddConfigService : OBaseService, ISysConfig<TB_SysRunAddConfig>
    {
        /// <summary>
        /// 系统参数配置设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public T GetConfig<T>(string sKey)
        {
            string sJson = this.GetConfigString(sKey);

            if (!String.IsNullOrEmpty(sJson))
            {
                return UsKJSONTools.DeserializeObject<T>(sJson);
            }

            return default(T);
        }

        public string GetConfigString(string sKey)
        {
            string sJson = RunAddConfigCache.GetCacheByKey(sKey);

            if (!String.IsNullOrEmpty(sJson))
            {
                return sJson;
            }

            #region 查询语句
            sSQL = @"select sSACValue from TB_SysRunAddConfig where sSACID='{0}'";

            #endregion
            // The key is placed into the SQL text, so single quotes are doubled: the key a'b
            // becomes sSACID='a''b'.
            sSQL = string.Format(sSQL, (sKey ?? "").Replace("'", "''"));
            string sV = res.ExecuteSQLScalar(sSQL);

            // The fetched value is cached even when it is empty or null. Such an entry still
            // counts as a miss on the next read, so the table is queried again.
            RunAddConfigCache.CacheUpdate(sKey, sV);

            return sV;
        }

        public int SetConfig(string sKey, object entity)
        {
            // A plain string is stored raw, as given; any other value as its JSON.
            string sJson = entity as string ?? Us.Core.FrameWork.UsTools.UsJSONTools.SerializeObject(entity);


            TB_SysRunAddConfig cs = new TB_SysRunAddConfig()
            {
                sIsEnable = "1",
                sSACID = sKey,
                sSACValue = sJson
            };

            #region 查询语句
            sSQL = @"select iID from TB_SysRunAddConfig where sSACID='{0}'";

            #endregion
            sSQL = string.Format(sSQL, (sKey ?? "").Replace("'", "''"));
            string sNID = this.res.ExecuteSQLScalar(sSQL);

            // When no row exists, the value is inserted under the group 自定义, with the key as both
            // name and info; otherwise the found iID selects the row to update. Both paths write
            // sIsEnable as 1.
            if (String.IsNullOrEmpty(sNID))
            {
                cs.sSACGroup = "自定义";
                cs.sSACName = sKey;
                cs.sSCInfo = sKey;
                this.iReturn = this.res.AddByEntity(cs);
            }
            else
            {
                cs.iID = sNID;
                this.iReturn = this.res.UpdateByEntity(cs);
            }

            // The cache is refreshed with the new text only when the write succeeded.
            if (this.iReturn == 0)
            {
                RunAddConfigCache.CacheUpdate(sKey, sJson);
            }
            return this.iReturn;
        }

    }
}
