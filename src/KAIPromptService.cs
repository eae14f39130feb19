/*
 * Reads and writes AI prompt text in the tb_ai_prompt table, with KAIPromptCache in front of the
 * database. GetConfigString checks the cache, then queries by promptid and caches what it finds.
 * GetConfig<T> parses that text as JSON. SetConfig inserts or updates the row and refreshes the
 * cache only after a successful write.
 */
using System;
using Us.Standard.UsTools;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.Entity;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KAIPromptService : OBaseService, ISysConfig<tb_ai_prompt>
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

            // Missing or empty text yields default(T): null for a class, 0 for an int.
            return default(T);
        }

        public string GetConfigString(string sKey)
        {
            string sJson = KAIPromptCache.GetCacheByKey(sKey);

            // A cached null or empty string counts as a miss, so a prompt that is absent from the
            // table is looked up again on every call.
            if (!String.IsNullOrEmpty(sJson))
            {
                return sJson;
            }

            sSQL = @"select promptcontent from tb_ai_prompt where promptid=@promptid";

            // No matching row gives a null scalar, so sV is null and that null is what gets
            // cached.
            string sV = res_KDB.db.Ado.GetScalar(sSQL, new { promptid = sKey })?.ToString();

            KAIPromptCache.CacheUpdate(sKey, sV);

            return sV;
        }

        public int SetConfig(string sKey, object entity)
        {
            // A plain string (a text prompt) is stored raw, as given; objects stay JSON.
            string sJson = entity as string ?? Us.Core.FrameWork.UsTools.UsJSONTools.SerializeObject(entity);


            tb_ai_prompt cs = new tb_ai_prompt()
            {
                promptid = sKey,
                promptcontent = sJson
            };


            sSQL = @"select id from tb_ai_prompt where promptid=@promptid";
            string sNID = res_KDB.db.Ado.GetScalar(sSQL, new { promptid = sKey })?.ToString();

            // When no row exists the prompt is inserted, with the type 通用 and the key as its name;
            // otherwise the found id selects the row to update.
            if (String.IsNullOrEmpty(sNID))
            {
                cs.prompttype = "通用";
                cs.promptname = sKey;
                this.iReturn = DBSqlSugarTools.AddByEntity<tb_ai_prompt>(res_KDB.db, cs);
            }
            else
            {
                cs.id = sNID.Ext_ToInt();
                this.iReturn = DBSqlSugarTools.UpdateByEntity<tb_ai_prompt>(res_KDB.db, cs);
            }


            // The cache is updated only when the write succeeded.
            if (this.iReturn == 0)
            {
                KAIPromptCache.CacheUpdate(sKey, sJson);
            }


            return this.iReturn;
        }
    }
}
