namespace Us.Standard.UsTools
{
    /// <summary>
    /// 数据库类型。设置文件的 DBConfig.DBType 保存其数值。
    /// Two spellings name the same engine (MsSqlServer/MSSQL, MySql/MySQL, SQLite/Sqlite): DBCacheTools
    /// uses the first, KSqlSugarClientTools the second.
    /// </summary>
    public enum UsDBType
    {
        Unknown = 0,
        MsSqlServer = 1,
        MSSQL = 1,
        MySql = 2,
        MySQL = 2,
        Oracle = 3,
        PostgreSQL = 4,
        Kdbndp = 5,
        Access = 6,
        SQLite = 7,
        Sqlite = 7,
        Dm = 8,
        Odbc = 9,
        HG = 10,
        /// <summary>仓储模式：不带连接串</summary>
        UsRepository = 11,
    }
}
