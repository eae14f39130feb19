/*
 * Builds a permission map for each role, mapping menu URLs (parameters removed) to whether that
 * role is granted them, from the K_Role, K_Menu and K_Power tables, and answers URL access checks
 * from it. The map is kept in a static field guarded by one lock object. KPower_GetData builds it
 * on first use and KPower_ReloadData rebuilds it. KPower_CheckURL allows an empty role, any URL on
 * the configured no-check list, and any URL that no menu lists. It denies roles missing from
 * K_Role and otherwise returns the stored flag.
 */
using SqlSugar;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class UsKPowerTools
    {
        /// <summary>
        /// Lock object held while the cached map is built, replaced or read.
        /// </summary>
        static Object objG = new object();
        /// <summary>
        /// D2_ID,D2_URL,是否可执行
        /// </summary>
        static Dictionary<string, Dictionary<string, bool>> dicKPower = null;
        /// <summary>
        /// 获取数据库依赖对象
        /// </summary>
        /// <returns></returns>
        static IDbTools GetIDbTools()
        {
            return DBCacheTools.GetInstance();
        }
        /// <summary>
        /// 按需重载权限数据
        /// </summary>
        public static void KPower_ReloadData()
        {
            lock (objG)
            {
                dicKPower = null;
                dicKPower = KPower_FormData();

            }

        }

        /// <summary>
        /// 内部结构化执行
        /// </summary>
        /// <returns></returns>
        static Dictionary<string, Dictionary<string, bool>> KPower_FormData()
        {
            UsKFileLogTools.AddLog(System.Reflection.MethodBase.GetCurrentMethod().Name + KRF_Tools.OBasic_EnterDataForUsKPowerTools, LogType.Activity);
            var db = GetIDbTools();
            string sql = "";
            DataTable dt_role = new DataTable();
            DataTable dt_menu = new DataTable();
            DataTable dt_power = new DataTable();
            DataRow[] drs;
            string sURl;
            string sMenuID;

            sMenuID = "";

            #region 执行查询
            sql = "select * from K_Role ";
            db.ExecuteSQL(sql, ref dt_role);
            sql = "select * from K_Menu ";
            db.ExecuteSQL(sql, ref dt_menu);
            sql = "select * from K_Power ";
            db.ExecuteSQL(sql, ref dt_power);

            #endregion
            Dictionary<string, Dictionary<string, bool>> dic = new Dictionary<string, Dictionary<string, bool>>();

            Dictionary<string, string> dic_menuURL = new Dictionary<string, string>();
            List<KeyValuePair<string, string>> lis_MenuURL = new List<KeyValuePair<string, string>>();
            List<string> lis_URL = new List<string>();

            #region 角色表预整理
            for (int i = 0; i < dt_role.Rows.Count; i++)
            {
                // Although named sURl, this holds the role's D2_ID here, and duplicate role IDs
                // collapse into one entry.
                sURl = UsKExten.Ext_IsDBNull(dt_role.Rows[i]["D2_ID"]);
                if (!dic.ContainsKey(sURl))
                {
                    dic.Add(sURl, new Dictionary<string, bool>());
                }
            }
            #endregion

            #region 菜单表预处理
            for (int i = 0; i < dt_menu.Rows.Count; i++)
            {
                sURl = UsKExten.Ext_IsDBNull(dt_menu.Rows[i]["D2_URL"]);
                sMenuID = UsKExten.Ext_IsDBNull(dt_menu.Rows[i]["D1_ID"]);
                // Parameters are removed and the URL trimmed so stored keys match the form
                // KPower_CheckURL looks up, and menus whose URL ends up empty are left out
                // entirely.
                sURl = UsKRouterPageParaTools.RemoveParas(sURl).Trim();
                //以下条件处理是java不支持精确匹配，只有开放粗略匹配
                if (sURl == "")
                {
                    continue;
                }
                else
                {
                    // Only the first URL per menu ID goes into dic_menuURL, while lis_MenuURL
                    // keeps every menu/URL pair, including repeats.
                    if (!dic_menuURL.ContainsKey(sMenuID))
                    {
                        dic_menuURL.Add(sMenuID, sURl);
                    }

                    if (!lis_URL.Contains(sURl))
                    {
                        lis_URL.Add(sURl);
                    }

                    //收集中间结果
                    lis_MenuURL.Add(new KeyValuePair<string, string>(sMenuID, sURl));
                }

            }
            #endregion

            #region 外层大循环

            //外层循环预整理
            foreach (KeyValuePair<string, Dictionary<string, bool>> kvp in dic)
            {
                //URL表预开始
                foreach (string sURLItem in lis_URL)
                {
                    // Every role starts with every known URL set to false, so a role with no
                    // K_Power rows is denied all menu URLs rather than left unlisted.
                    if (!kvp.Value.ContainsKey(sURLItem))
                    {
                        kvp.Value.Add(sURLItem, false);
                    }
                }

                //检索权限表
                drs = dt_power.Select(" D2_ID = '" + kvp.Key.Replace("'", "''") + "'");

                //处理授权记录
                for (int j = 0; j < drs.Length; j++)
                {
                    //处理菜单ID:
                    sMenuID = UsKExten.Ext_IsDBNull(drs[j]["D1_ID"]);
                    // Power rows whose D1_ID has no menu with a non-empty URL grant nothing.
                    if (dic_menuURL.ContainsKey(sMenuID))
                    {
                        //找到AURL
                        sURl = dic_menuURL[sMenuID];

                        //赋值
                        if (kvp.Value.ContainsKey(sURl))
                        {
                            kvp.Value[sURl] = true;
                        }
                        //查找近似AURL
                        List<string> lisA = (from kvpItem in lis_MenuURL where kvpItem.Key == sMenuID select kvpItem.Value).ToList();
                        foreach (string sATemp in lisA)
                        {
                            sURl = sATemp;
                            //赋值
                            if (kvp.Value.ContainsKey(sURl))
                            {
                                kvp.Value[sURl] = true;
                            }
                        }
                    }
                }

            }
            #endregion

            return dic;

        }
        /// <summary>
        /// 获取方法权限表
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, bool>> KPower_GetData()
        {
            lock (objG)
            {
                // The map is built lazily on the first request and then reused until
                // KPower_ReloadData replaces it.
                if (dicKPower == null)
                {
                    dicKPower = KPower_FormData();
                }
                return dicKPower;
            }
        }
        /// <summary>
        /// 检查URL和角色是否有权限方法方法
        /// </summary>
        /// <param name="sRoleID"></param>
        /// <param name="sURL"></param>
        /// <returns></returns>
        public static bool KPower_CheckURL(string sRoleID, string sURL, K_Web_Config_Basic eweb)
        {
            // An empty or null role ID is allowed without any lookup.
            if (string.IsNullOrEmpty(sRoleID))
            {
                return true;
            }
            // Parameters are stripped to match the stored keys, but unlike the stored URLs, this
            // value is not trimmed.
            sURL = UsKRouterPageParaTools.RemoveParas(sURL);

            //特定检查
            var sURL_NoCheck = eweb.page_login_nocheckurl;
            // The no-check list is comma-separated, with entries trimmed and blanks dropped, and a
            // match must be exact and case-sensitive.
            if (sURL_NoCheck.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Contains(sURL))
            {
                return true;
            }

            //公共检查
            Dictionary<string, Dictionary<string, bool>> dic = KPower_GetData();

            // A role that is not in K_Role is denied every URL checked past the no-check list.
            if (!dic.ContainsKey(sRoleID)) { return false; }
            Dictionary<string, bool> dicURL = dic[sRoleID];
            // A URL that no menu lists is not gated and is allowed, so only menu URLs are
            // controlled by K_Power.
            if (!dicURL.ContainsKey(sURL)) { return true; }
            return dicURL[sURL];
        }


    }
}
