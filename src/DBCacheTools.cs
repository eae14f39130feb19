/*
 * Keeps one process-wide database helper built from the application settings and rebuilds it when
 * those settings change. CreateDBTools turns the configured database type into a concrete IDbTools
 * and gives it the matching connection string. GetInstance rereads the settings on every call,
 * compares them with the cached helper and replaces it only when the type or a watched connection
 * string differs. GetInstance_New skips the cache, and DBDispose clears it so the next GetInstance
 * call builds a new helper.
 */
using System;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class DBCacheTools
    {
        /// <summary>
        /// Shared by every caller in the process; it stays null until GetInstance first succeeds or
        /// after DBDispose.
        /// </summary>
        private static IDbTools? _dbtools;

        /// <summary>
        /// Returns null for Unknown, Oracle, Access and any number that matches no case, so callers
        /// must handle a missing helper.
        /// </summary>
        private static IDbTools? CreateDBTools(UsAppSetting appSetting)
        {
            IDbTools? retDBTools = null;

            APP_DBConfig dbconfig = appSetting.DBConfig;
            string dbType = dbconfig.DBType;
            // DBType is stored as text and is converted to a number before being cast, so the
            // setting must hold the enum's numeric value, not its name.
            UsDBType dt = (UsDBType)dbType.Ext_ToInt();
            string usConnString = "";
            switch (dt)
            {
                case UsDBType.Unknown:
                    break;

                case UsDBType.MsSqlServer:
                    retDBTools = new DBToolsSqlServer();
                    usConnString = dbconfig.UsConnStringMsSQL;
                    // Each supported type reads its own connection-string field from the same
                    // config object, so switching DBType also switches which string is used.
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.MySql:
                    retDBTools = new DBToolsMySql();
                    usConnString = dbconfig.UsConnStringMySQL;
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.SQLite:
                    retDBTools = new DBToolsSQLite();
                    usConnString = dbconfig.ConnString_Sqlite;
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.Oracle:
                    break;

                case UsDBType.PostgreSQL:
                    retDBTools = new DBToolsNpgSql();
                    usConnString = dbconfig.ConnString_PostgreSQL;
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.Kdbndp:
                    retDBTools = new DBToolsKdbndp();
                    usConnString = dbconfig.ConnString_Kdbndp;
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.Access:
                    break;

                case UsDBType.Dm:
                    retDBTools = new DBToolsDm();
                    usConnString = dbconfig.ConnString_Dm;
                    retDBTools.SetConnString(usConnString);
                    break;

                case UsDBType.Odbc:
                    retDBTools = new DBToolsOdbc();
                    usConnString = dbconfig.ConnString_Odbc;
                    retDBTools.SetConnString(usConnString);
                    break;
            }
            return retDBTools;
        }

        public static void DBDispose()
        {
            _dbtools = null;
        }

        /// <summary>
        /// If creation returns null, the field stays null and the next call tries again with
        /// freshly read settings.
        /// </summary>
        public static IDbTools? GetInstance()
        {
            UsAppSetting appSetting = UsKReadAppSettingTools.ReadSetting();
            if (_dbtools == null)
            {
                _dbtools = CreateDBTools(appSetting);
                return _dbtools;
            }
            bool isChangeDB = false;
            APP_DBConfig dbconfig = appSetting.DBConfig;
            UsDBType appType = (UsDBType)dbconfig.DBType.Ext_ToInt();
            UsDBType nowType = _dbtools.GetDBType();
            if (appType != nowType)
            {
                isChangeDB = true;
            } else
            {
                // The connection string is compared only for MsSqlServer and MySql; for other
                // types only a change of type triggers a rebuild, so an edited SQLite or
                // PostgreSQL string keeps the old helper.
                if (nowType == UsDBType.MsSqlServer)
                {
                    if (_dbtools.GetConnString() != dbconfig.UsConnStringMsSQL)
                        isChangeDB = true;
                } else if (nowType == UsDBType.MySql)
                {
                    if (_dbtools.GetConnString() != dbconfig.UsConnStringMySQL)
                    {
                        isChangeDB = true;
                    }
                }
            }
            if (isChangeDB == true)
            {
                // The old helper is simply replaced and not disposed here.
                Console.WriteLine(Resources.KRF_Tools.OBasic_RegenerateConfigOnDBChange);
                _dbtools = CreateDBTools(appSetting);
            }
            return _dbtools;
        }

        /// <summary>
        /// Builds a separate helper on every call without touching the cached one, so changes to it
        /// never reach GetInstance users.
        /// </summary>
        public static IDbTools? GetInstance_New()
        {
            UsAppSetting appSetting = UsKReadAppSettingTools.ReadSetting();
            IDbTools? ret = CreateDBTools(appSetting);
            return ret;
        }

        /// <summary>
        /// Returns an empty string for any value that has no case below.
        /// </summary>
        public static string GetDBTypeName(UsDBType dbtype)
        {
            string ret = "";
            switch (dbtype)
            {
                case UsDBType.Unknown:
                    ret = "Unknown";
                    break;

                case UsDBType.MsSqlServer:
                    ret = "MsSqlServer";
                    break;

                case UsDBType.MySql:
                    ret = "MySql";
                    break;

                case UsDBType.Oracle:
                    ret = "Oracle";
                    break;

                case UsDBType.PostgreSQL:
                    ret = "PostgreSQL";
                    break;

                case UsDBType.Kdbndp:
                    ret = "Kdbndp";
                    break;

                case UsDBType.Access:
                    ret = "Access";
                    break;

                case UsDBType.SQLite:
                    ret = "SQLite";
                    break;

                case UsDBType.Dm:
                    ret = "Dm";
                    break;

                case UsDBType.Odbc:
                    ret = "Odbc";
                    break;
            }
            return ret;
        }
    }
}
