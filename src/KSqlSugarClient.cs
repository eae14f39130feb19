/*
 * Data holders for database work. KSqlSugarClient groups a SqlSugarScope connection with its
 * parameter item. KSqlSugarClient_Run_Export records one SQL statement with its database type and
 * parameters.
 */
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Data;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsDBTools;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    /// 统一数据库数据操作对象
    /// </summary>
    public class KSqlSugarClient
    {
        public SqlSugarScope db { get; set; }

        public KU_SqlSugar_P_Item para { get; set; }

        public KSqlSugarClient_Run_Export sql { get; set; }
    }

    public class KSqlSugarClient_Run_Export
    {
        public SqlSugar.DbType DbType { get; set; }

        public string sql { get; set; }

        public SugarParameter[] pars { get; set; }
    }
}
