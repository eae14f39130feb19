/*
 * Stores and reads per-key configuration values in TB_SysConfig, given either a list of key/value
 * items or an object whose properties become the keys. Saving fetches the existing rows for the
 * given keys in one IN query, inserts keys with no row and updates only those whose stored value
 * differs. Reading fetches rows the same way and returns one item for each requested key that has
 * a row. SysConfig_Get<T> then copies those values onto the passed object through reflection. Keys
 * with no row are left out, so the matching properties keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// Sys_OneConfig（系统单个配置信息）工具
    /// </summary>
    /// <remarks>2022-09-05 新增加这个类型，支持配置参数的本土化</remarks>
    public class UsKSysOneConfigTools
    {
        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static APIResult SysConfig_Save(List<UsKSysConfigItem> list)
        {
            return UsConfig_Save(list);
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static APIResult SysConfig_Save(object obj)
        {
            // The object's property names and values become the items, built by the reflection
            // helper with isRead false.
            List<UsKSysConfigItem> list = UsConfig_GetList(obj);

            return UsConfig_Save(list);
        }


        /// <summary>
        /// 读取配置信息，填充到传入的对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static T SysConfig_Get<T>(T t)
        {
            // Passes isRead true to the reflection helper, unlike the save path; UsConfig_Get uses
            // only the keys of this list, not its values.
            List<UsKSysConfigItem> list = UsConfig_GetList(t, true);

            List<UsKSysConfigItem> dict1 = UsConfig_Get(list);

            return U1_UsConfig_GetEntity(t, dict1);
        }

        public static List<UsKSysConfigItem> SysConfig_Get(List<UsKSysConfigItem> list)
        {
            return UsConfig_Get(list);
        }


        #region 配置参数保存相关方法-------------------------------------
        //----------------配置模块的方法定义-----开始--------
        /// <summary>
        /// 保存配置信息，新的添加，已存在且值变化的修改
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static APIResult UsConfig_Save(List<UsKSysConfigItem> list)
        {
            APIResult res = new APIResult();

            // An empty list returns -1 with a no-data message before any query is built.
            if (list.Count == 0)
            {
                res.result = -1;
                res.msg = KRF_Tools.OBasic_NoDataToSave;
                return res;
            }


            //1、读取已知的数据
            string spTemp2 = @"select sCKey,sCValue,iID  from  TB_SysConfig where ";
            List<string> list2 = new List<string>();

            foreach (UsKSysConfigItem item in list)
            {
                // Single quotes are doubled so each key stays one SQL literal; e.g. a'b becomes
                // a''b.
                list2.Add(item.CKey?.Replace("'", "''"));
            }

            // Joined with "','", so keys a and b give a','b; UsSQLSearchJoin then builds the sCKey
            // IN condition from that text.
            string spTemp3 = String.Join("','", list2);

            spTemp3 = UsSQLCharTools.UsSQLSearchJoin("sCKey", spTemp3, UsSQLCharOType.In);

            spTemp2 += spTemp3;

            DataTable dt1 = new DataTable();

            IDbTools dbNow = DBCacheTools.GetInstance();

            dbNow.ExecuteSQL(spTemp2, ref dt1);

            //2、分出来两类数据
            //2.1、已存在的

            List<TB_SysConfig> listOld = new List<TB_SysConfig>();
            List<TB_SysConfig> listNO = new List<TB_SysConfig>();

            foreach (UsKSysConfigItem item in list)
            {
                TB_SysConfig sysTemp = new TB_SysConfig()
                {
                    sCKey = item.CKey,
                    sCValue = item.CValue
                };

                // The DataTable filter uses the same quote doubling; a key listed twice is
                // processed twice.
                DataRow[] datarows = dt1.Select("sCKey='" + item.CKey?.Replace("'", "''") + "'");

                // No row means the key is new, so it goes to the insert list.
                if (datarows.Length == 0)
                {
                    listNO.Add(sysTemp);
                }
                else
                {
                    //数据库里的
                    DataRow dr = datarows[0];
                    // Compares the stored value, as returned by Ext_IsDBNull, with the new value;
                    // e.g. stored '5' and new '5' is skipped, stored '5' and new '6' is updated.
                    if (dr["sCValue"].Ext_IsDBNull() != sysTemp.sCValue)
                    {
                        // The existing row's iID is carried over so that UpdateByEntity targets
                        // that row.
                        sysTemp.iID = dr["iID"].Ext_IsDBNull();
                        listOld.Add(sysTemp);
                    }
                }
            }

            //3、稍后执行添加操作
            foreach (TB_SysConfig item in listNO)
            {
                // All inserts run before any update, each as its own call.
                dbNow.AddByEntity(item);
            }

            //4、稍后执行修改操作
            foreach (TB_SysConfig item in listOld)
            {
                dbNow.UpdateByEntity(item);
            }

            //5、返回结果
            res.result = 0;
            // Any non-empty list that reaches this point returns 0 with the success message, even
            // when nothing changed.
            res.msg = KRF_Tools.OBasic_SaveConfigSuccess;
            return res;
        }


        /// <summary>
        /// 取出对象相关的值
        /// </summary>
        /// <param name="list"></param>
        private static List<UsKSysConfigItem> UsConfig_Get(List<UsKSysConfigItem> list)
        {
            List<UsKSysConfigItem> list2 = new List<UsKSysConfigItem>();

            string spTemp2 = @"select sCKey,sCValue,iID  from  TB_SysConfig where ";

            List<string> list3 = new List<string>();

            foreach (UsKSysConfigItem item in list)
            {
                list3.Add(item.CKey?.Replace("'", "''"));
            }

            string spTemp3 = String.Join("','", list3);

            spTemp3 = UsSQLCharTools.UsSQLSearchJoin("sCKey", spTemp3, UsSQLCharOType.In);

            spTemp2 += spTemp3;

            DataTable dt1 = new DataTable();

            IDbTools dbNow = DBCacheTools.GetInstance();

            dbNow.ExecuteSQL(spTemp2, ref dt1);


            foreach (UsKSysConfigItem item in list)
            {
                // When several rows share a key, only the first is used.
                DataRow[] datarows = dt1.Select("sCKey='" + item.CKey?.Replace("'", "''") + "'");

                if (datarows.Length != 0)
                {
                    var value1 = datarows[0]["sCValue"].Ext_IsDBNull();

                    // The requested key spelling is kept rather than the stored one, so the item
                    // lines up with the caller's property name.
                    list2.Add(new UsKSysConfigItem() { CKey = item.CKey, CValue = value1 });
                }
            }

            return list2;
        }



        /// <summary>
        /// 根据对象的属性生成配置项列表
        /// </summary>
        /// <param name="c"></param>
        /// <param name="isRead"></param>
        /// <returns></returns>
        private static List<UsKSysConfigItem> UsConfig_GetList(object c, bool isRead = false)
        {
            //1、创建返回值
            List<UsKSysConfigItem> list = new List<UsKSysConfigItem>();

            Dictionary<string, object> dict = UsKReflectionTools.UsK_Get_EntityToDictionary_OneConfig(c, true, false, isRead);

            foreach (String item in dict.Keys)
            {
                list.Add(new UsKSysConfigItem()
                {
                    CKey = item,
                    CValue = dict[item].Ext_IsDBNull()
                });
            }


            return list;
        }


        /// <summary>
        /// 根据对象所属类型，向entity注入真实参数，返回的对象和entity相同
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private static T U1_UsConfig_GetEntity<T>(T entity, List<UsKSysConfigItem> list)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            foreach (UsKSysConfigItem item in list)
            {
                // Dictionary.Add throws on a repeated key; UsConfig_Get repeats a key only when
                // the requested list does.
                dict.Add(item.CKey, item.CValue);
            }

            // Writes the values onto entity, which is then returned as is.
            UsKReflectionTools.UsK_DictionaryToEntity(dict, entity, false);

            return entity;
        }


        //----------------配置模块的方法定义-----结束--------
        #endregion
    }
}
