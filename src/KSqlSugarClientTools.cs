/*
 * Creates SqlSugar database clients wrapped in KSqlSugarClient and hands them out from a fixed
 * pool. The first GetInstance call fills the pool, under a lock, with ten clients built from the
 * application settings. Later calls rotate through those clients round-robin, so callers share
 * them. Each client gets a SqlSugarScope for the database type mapped from the app's UsDBType, set
 * up with PostgreSQL name conversion, optional ignoring of the pbl id property, a hook that
 * records each executed statement and Sqlite date formatting. GetInstance_New builds a standalone
 * client from the given parameters, outside the pool.
 */
using Microsoft.Extensions.Primitives;
using SqlSugar;
using System;
using System.Collections.Generic;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// Sql Sugar ORM 数据库实例化工具
    /// </summary>
    /// <remarks>2022-06-30 优化代码，尝试设置滑动循环机制，提升数据库访问速度</remarks>
    public class KSqlSugarClientTools
    {
        /// <summary>
        /// Filled once with sStartNum clients; nothing shown here removes entries afterwards.
        /// </summary>
        private static List<KSqlSugarClient> KSqlSugerClientList = new List<KSqlSugarClient>();
        private static object _lock = new object();
        /// <summary>
        /// Pool size; the rotation wraps at this value, so it has to equal the number of clients
        /// added.
        /// </summary>
        private static int sStartNum = 10;
        /// <summary>
        /// Index handed out last; it starts at -1, so the first call returns client 0.
        /// </summary>
        private static int nowV = -1;

        /// <summary>
        /// 获取一个数据库实例
        /// </summary>
        /// <returns></returns>
        /// <remarks>2022-06-30 优化，加入滑动循环机制</remarks>
        public static KSqlSugarClient GetInstance()
        {
            int index;

            lock (_lock)
            {
                // Checking inside the lock means the pool is filled once, even when several
                // threads make their first call together.
                if (KSqlSugerClientList.Count == 0)
                {
                    KDBToolsPara para = KSqlTool_ServerInit();

                    for (int k = 0; k < sStartNum; k++)
                    {
                        KSqlSugerClientList.Add(KSqlSugerClientNew(para));
                    }
                }

                nowV++;

                // With ten clients the indexes run 0 to 9 and then wrap, so the eleventh call gets
                // client 0 again.
                if (nowV >= sStartNum)
                {
                    nowV = 0;
                }

                index = nowV;
            }

            // The list is filled before any index is chosen, so the index read after the lock
            // always exists.
            return KSqlSugerClientList[index];
        }

        /// <summary>
        /// 获取新链接
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static KSqlSugarClient GetInstance_New(KDBToolsPara para)
        {
            return KSqlSugerClientNew(para);
        }


        private static KSqlSugarClient KSqlSugerClientNew(KDBToolsPara c)
        {
            // Captured by the lambdas below, so every hook of this client works with the same
            // mapped type.
            DbType DbType = ChangeDBTypeToNew(c.dbType);

            var mysqldatabase = new KSqlSugarClient()
            {
                para = new KU_SqlSugar_P_Item()
                {
                    conn = c.ConnString,
                    dbtype = c.dbType,
                    key = UsKGUIDTools.UsGetGUID(32),
                },
                sql = new KSqlSugarClient_Run_Export(),
            };

            ConfigureExternalServices config = new ConfigureExternalServices()
            {
                EntityService = (x, p) =>
                {
                    // For PostgreSQL, column and table names go through ToUnderLine, so entity
                    // names map to underscore-style database names.
                    if (DbType == DbType.PostgreSQL)
                    {
                        p.DbColumnName = UtilMethods.ToUnderLine(p.DbColumnName);
                    }

                    // When the global pbl flag is off, the property named by _pbl_id is ignored in
                    // entity mapping for this client.
                    if (p.PropertyName == KPblTools._pbl_id && KPblTools.pbl_isenable == false)
                    {
                        p.IsIgnore = true;
                    }
                },
                EntityNameService = (x, p) =>
                {
                    if (DbType == DbType.PostgreSQL)
                    {
                        p.DbTableName = UtilMethods.ToUnderLine(p.DbTableName);
                    }
                }
            };

            // IsAutoCloseConnection lets SqlSugar open and close the connection around each
            // operation.
            ConnectionConfig cn = new ConnectionConfig()
            {
                ConnectionString = c.ConnString,
                DbType = DbType,
                IsAutoCloseConnection = true,
                ConfigureExternalServices = config,
            };

            mysqldatabase.db = new SqlSugarScope(cn, (dbn) =>
             {
                 // Each run stores its SQL and parameters in a new export object, so one that an
                 // export key already holds keeps its statement when the pooled client runs more.
                 dbn.Aop.OnLogExecuting = (sql, pars) =>
                 {
                     mysqldatabase.sql = new KSqlSugarClient_Run_Export { DbType = DbType, sql = sql, pars = pars };
                 };

                 dbn.Aop.DataExecuting = (oldValue, entityInfo) =>
                 {

                     // For Sqlite, a DateTime or nullable DateTime value being written is replaced
                     // with a string in UsDateFormat23; a null value is not a DateTime and passes
                     // through unchanged.
                     if (DbType == SqlSugar.DbType.Sqlite)
                     {
                         //设置数据库为Sqlite的查询语句处理

                         var tp = entityInfo.EntityColumnInfo.PropertyInfo.PropertyType;

                         if (tp == typeof(DateTime) || tp == typeof(DateTime?))
                         {
                             if (oldValue is DateTime)
                             {
                                 DateTime oldValueTemp = (DateTime)oldValue;
                                 entityInfo.SetValue(oldValueTemp.ToString(UsKTimeTools.UsDateFormat23));
                             }
                         }
                     }
                 };
             });


            return mysqldatabase;
        }


        /// <summary>
        /// 根据工具包初始化数据库链接参数
        /// </summary>
        /// <returns></returns>
        public static KDBToolsPara KSqlTool_ServerInit(UsAppSetting uSetting)
        {
            APP_DBConfig sa2 = uSetting.DBConfig;

            var UsDBTypeTemp = sa2.DBType;
            var connstr = "";

            // The DBType setting is converted to int and cast to UsDBType, so the setting holds
            // the enum's numeric value.
            UsDBType dbType = (UsDBType)UsDBTypeTemp.Ext_ToInt();

            KDBToolsPara para = new KDBToolsPara()
            {
                dbType = dbType
            };

            switch (dbType)
            {
                // UsRepository and any unlisted type leave the connection string empty.
                case UsDBType.UsRepository:// 仓储模式，内部自动调用的，客户端默认获取第一个，这个不允许这样访问
                    break;
                case UsDBType.MSSQL:
                    connstr = sa2.UsConnStringMsSQL;
                    break;
                case UsDBType.MySQL:
                    connstr = sa2.UsConnStringMySQL;
                    break;
                case UsDBType.Oracle:
                    connstr = sa2.ConnString_Oracle;
                    break;
                case UsDBType.PostgreSQL:
                    connstr = sa2.ConnString_PostgreSQL;
                    break;
                case UsDBType.Sqlite:
                    connstr = sa2.ConnString_Sqlite;
                    break;
                case UsDBType.Kdbndp:
                    connstr = sa2.ConnString_Kdbndp;
                    break;
                case UsDBType.HG:
                    connstr = sa2.ConnString_HG;
                    break;
                case UsDBType.Dm:
                    connstr = sa2.ConnString_Dm;
                    break;
                default:
                    break;
            }

            para.ConnString = connstr;

            return para;
        }


        #region 私有方法----------------------------------

        /// <summary>
        /// 转换为SqlSugar使用的数据库类型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private static DbType ChangeDBTypeToNew(UsDBType c)
        {
            // MySql is the result for any value not listed below, and UsRepository maps to Access.
            DbType UsDBType_New = DbType.MySql;

            switch (c)
            {
                case UsDBType.UsRepository:
                    UsDBType_New = DbType.Access;
                    break;
                case UsDBType.MSSQL:
                    UsDBType_New = DbType.SqlServer;
                    break;
                case UsDBType.MySQL:
                    UsDBType_New = DbType.MySql;
                    break;
                case UsDBType.Oracle:
                    UsDBType_New = DbType.Oracle;
                    break;
                case UsDBType.PostgreSQL:
                    UsDBType_New = DbType.PostgreSQL;
                    break;
                case UsDBType.Sqlite:
                    UsDBType_New = DbType.Sqlite;
                    break;
                case UsDBType.Kdbndp:
                    UsDBType_New = DbType.Kdbndp;
                    break;
                case UsDBType.HG:
                    UsDBType_New = DbType.HG;
                    break;
                case UsDBType.Dm:
                    UsDBType_New = DbType.Dm;
                    break;
            }

            return UsDBType_New;
        }

        /// <summary>
        /// 根据配置文件创建一个新的数据库实例
        /// </summary>
        /// <returns></returns>
        private static KSqlSugarClient KSqlSugerClientNewBySetting()
        {
            // Reads the settings again on each call and builds a client outside the pool.
            UsAppSetting setting = UsKReadAppSettingTools.ReadSetting();
            return KSqlSugerClientNew(KSqlTool_ServerInit(setting));
        }

        /// <summary>
        /// 根据配置文件初始化数据库链接参数
        /// </summary>
        /// <returns></returns>
        private static KDBToolsPara KSqlTool_ServerInit()
        {
            // Called by GetInstance only while the pool is empty, so the pool reads the settings
            // once.
            UsAppSetting setting = UsKReadAppSettingTools.ReadSetting();
            return KSqlTool_ServerInit(setting);
        }
        #endregion

    }
}
