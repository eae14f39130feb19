/*
 * Turns query-string values into list-page state and keeps generated SQL for a later export.
 * UsURLToObject fills an entity and a KSS_Page from query parameters named after their lower-cased
 * properties, then sets the sort key, sort direction and paging. UsSearchOrderBy turns the sort
 * fields into an ORDER BY fragment and falls back to iID desc. KSS_GetList_Opr needs apidata set
 * first: it caches the client's last-run SQL under a new 32-character key placed in apidata.msg.
 * KSS_Export_GetSQL reads that entry back by key as SQL text with any trailing ORDER BY removed.
 */
using Microsoft.AspNetCore.Http;
using SqlSugar;
using System;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Resources;
using System.Reflection;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KSS_Basic_Tools
    {
        /// <summary>
        /// 冲URL获取并生成的排序
        /// </summary>
        /// <param name="pPage"></param>
        public static void UsSearchOrderBy(ref KSS_Page pPage, string tablename="")
        {
            // An orderbysql that is already set is kept untouched; only an empty one causes
            // orderkey and order to be normalized and combined.
            if (string.IsNullOrEmpty(pPage.orderbysql))
            {
                // A key containing anything other than letters, digits, '_' and '.' falls back to
                // iID; e.g. 'name desc' has a space, so iID is used.
                if (string.IsNullOrEmpty(pPage.orderkey) || !IsOrderKeyName(pPage.orderkey))
                {
                    pPage.orderkey = "iID";
                }

                if (string.IsNullOrEmpty(pPage.order))
                {
                    pPage.order = "desc";
                }
                else
                {
                    // Any value other than asc, ignoring case and surrounding spaces, becomes
                    // desc; e.g. ' ASC ' gives asc and 'up' gives desc.
                    string orderTemp = pPage.order.Trim();

                    if (string.Equals(orderTemp, "asc", StringComparison.OrdinalIgnoreCase))
                    {
                        pPage.order = "asc";
                    }
                    else
                    {
                        pPage.order = "desc";
                    }
                }


                if (string.IsNullOrEmpty(tablename))
                {
                    pPage.orderbysql = pPage.orderkey + " " + pPage.order;
                }
                else
                {
                    // With tablename 'a', orderkey 'sName' and order asc, the result is 'a.sName
                    // asc'.
                    pPage.orderbysql = tablename + "." + pPage.orderkey + " " + pPage.order;
                }
            }
        }

        /// <summary>
        /// Returns true for an empty string; UsSearchOrderBy checks for empty before calling.
        /// </summary>
        private static bool IsOrderKeyName(string s)
        {
            foreach (char ch in s)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 2020年调整的获取URL功能，准备迁移到.NET core里面，因此单独提出这个方法
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sDefault"></param>
        /// <returns></returns>
        [System.ComponentModel.Description("2020年调整的获取URL功能，准备迁移到.NET core里面，因此单独提出这个方法")]
        public static String UsGetURLParaCore(String sKey, String sDefault = "")
        {
            String sResult = "";

            // With no current request context the result is empty, even when sDefault is set.
            if (UsHttpContext.Current == null)
            {
                return "";
            }

            sResult = (string)UsHttpContext.Current.Request.Query[sKey];

            if (String.IsNullOrEmpty(sResult))
            {
                sResult = sDefault;
            }
            else
            {
                // Strips '<' and '>' and then trims; e.g. ' <b>x ' becomes 'bx'.
                sResult = sResult.Replace("<", "").Replace(">", "").Replace("-->", "");
                sResult = sResult.Trim();//去除前后空格
            }

            return sResult;
        }


        public static object UsURLToObject(object entity, ref KSS_Page pPage)
        {
            entity = UsURLToObjectOnly(entity);
            // Any KSS_Page property whose name matches a query key is filled first; orderkey and
            // order are then overwritten from UsGetURLParaCore, so they always go through its
            // stripping and trimming.
            pPage = (KSS_Page)UsURLToObjectOnly(pPage);

            pPage.orderkey = UsGetURLParaCore("orderkey", "");
            pPage.order = UsGetURLParaCore("order", "");

            // apidata is replaced with a fresh object holding page and pagesize, which default to
            // 1 and 10 when absent; KSS_GetList_Opr later writes its key into this object's msg.
            pPage.apidata = new APIResultKTSList()
            {
                page = UsGetURLParaCore("page", "1").Ext_ToInt(),
                pagesize = UsGetURLParaCore("pagesize", "10").Ext_ToInt(),
            };

            return entity;
        }

        /// <summary>
        /// 转换URL的参数到为实体类（主要处理的是Page相关的数据）
        ///  1、接收的时候，应当使用小写的类型接收即可
        ///  2、Entity实体类未必是小写，模化解析的时候考虑在内即可
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <remarks>2022-07-18 新加一种类型，用于处理page == null</remarks>
        /// <returns></returns>
        public static object UsURLToObjectOnly(object entity)
        {
            // Each property is looked up in the query by its lower-cased name; e.g. a property
            // PageSize reads the query key pagesize.
            Type T = entity.GetType();

            for (int k = 0; k < T.GetProperties().Length; k++)
            {
                var kItem1 = T.GetProperties()[k];
                string KName = kItem1.Name.ToLower();

                string VName = "";

                // Unlike UsGetURLParaCore, this reads the raw value with no context check and no
                // stripping or trimming.
                VName = (string)UsHttpContext.Current.Request.Query[KName];


                if (!String.IsNullOrEmpty(VName))
                {
                    // If assigning a value throws, the error is ignored and the property keeps its
                    // prior value.
                    try
                    {
                        UsKObjTools.PropertyInfo_SetValue(entity, kItem1, VName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return entity;
        }

        public static void KSS_GetList_Opr(KSqlSugarClient res_KDB, ref KSS_Page pPage)
        {
            // The new 32-character GUID becomes the export key that is returned to the client in
            // apidata.msg.
            pPage.apidata.msg = UsKGUIDTools.UsGetGUID(32);

            // Caches the client's current run object under that key; the client's OnLogExecuting
            // hook sets that object on each execution.
            UsKCacheTools.UsSetCache(pPage.apidata.msg, res_KDB.sql, 120);

        }




        /// <summary>
        /// 获取SQL字符串
        /// </summary>
        /// <param name="sGUID"></param>
        /// <returns></returns>
        public static String KSS_Export_GetSQL(String sGUID)
        {
            string sResult = "";

            var sqlTemp = UsKCacheTools.UsGetCacheObj(sGUID);

            if (sqlTemp != null)
            {
                // A run object is expanded by SqlSugar's GetSqlString into SQL text with its
                // parameters filled in; any other cached value is used through ToString.
                if (sqlTemp is KSqlSugarClient_Run_Export)
                {
                    var sqlDemo = sqlTemp as KSqlSugarClient_Run_Export;

                    sResult = UtilMethods.GetSqlString(sqlDemo.DbType, sqlDemo.sql, sqlDemo.pars);

                    // Cuts at the last ORDER BY, found case-insensitively through ToUpper; e.g.
                    // 'select * from t order by iID desc' becomes 'select * from t'.
                    var i2 = sResult.ToUpper().LastIndexOf("ORDER BY");

                    if (i2 != -1)
                    {
                        sResult = sResult.Substring(0, i2).Trim();
                    }
                }
                else
                {
                    sResult = sqlTemp.ToString();
                }
            }

            return sResult;
        }
    }
}
