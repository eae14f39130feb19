/*
 * Supplies one DBToolsBase subclass per database engine; each reports its UsDBType and creates a
 * connection of its own provider on the stored connection string, while all SQL, procedure and
 * entity work stays in the base class. PostgreSQL changes only how procedure parameters are named,
 * and ODBC changes both the parameter marks and the procedure call text. The KingbaseES and DM
 * classes inherit the whole ODBC behaviour and differ only in the type they report.
 */
using System.Data.Common;

namespace Us.Standard.UsTools
{
    /// <summary>SQLite（Microsoft.Data.Sqlite）。SQLite 没有存储过程。</summary>
    public class DBToolsSQLite : DBToolsBase
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.SQLite;
        }

        protected override DbConnection CreateConnection()
        {
            return new Microsoft.Data.Sqlite.SqliteConnection(sConnString);
        }
    }

    /// <summary>MySQL / MariaDB（MySqlConnector）</summary>
    public class DBToolsMySql : DBToolsBase
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.MySql;
        }

        protected override DbConnection CreateConnection()
        {
            return new MySqlConnector.MySqlConnection(sConnString);
        }
    }

    /// <summary>PostgreSQL（Npgsql）</summary>
    public class DBToolsNpgSql : DBToolsBase
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.PostgreSQL;
        }

        protected override DbConnection CreateConnection()
        {
            return new Npgsql.NpgsqlConnection(sConnString);
        }

        /// <summary>Procedure parameters go by position: PostgreSQL folds the procedure's parameter names to lower case.</summary>
        protected override string ProcParaName(string sName)
        {
            // Ordinary SQL is unaffected: ParaMark is not overridden, so AddByEntity and
            // UpdateByEntity still write @p0, @p1 and @pkey into the text.
            return "";
        }
    }

    /// <summary>SQL Server（Microsoft.Data.SqlClient）</summary>
    public class DBToolsSqlServer : DBToolsBase
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.MsSqlServer;
        }

        protected override DbConnection CreateConnection()
        {
            return new Microsoft.Data.SqlClient.SqlConnection(sConnString);
        }
    }

    /// <summary>ODBC（System.Data.Odbc）：参数按位置写作 ?，存储过程用 {call 名称(?,...)}</summary>
    public class DBToolsOdbc : DBToolsBase
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.Odbc;
        }

        protected override DbConnection CreateConnection()
        {
            return new System.Data.Odbc.OdbcConnection(sConnString);
        }

        protected override string ParaMark(string sName)
        {
            return "?";
        }

        protected override string ProcCommandText(DBExecProcSet dbset)
        {
            // One ? per entry of dbset.list, inputs and outputs alike: a procedure P with three
            // parameters becomes {call P(?,?,?)}, and an empty list gives {call P()}.
            return "{call " + dbset.ProcName + "(" + string.Join(",", dbset.list.ConvertAll(p => "?")) + ")}";
        }
    }

    /// <summary>人大金仓 KingbaseES：没有可用的驱动包，经 ODBC 访问（ConnString_Kdbndp 为 ODBC 连接串）</summary>
    public class DBToolsKdbndp : DBToolsOdbc
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.Kdbndp;
        }
    }

    /// <summary>达梦 DM：没有可用的驱动包，经 ODBC 访问（ConnString_Dm 为 ODBC 连接串）</summary>
    public class DBToolsDm : DBToolsOdbc
    {
        public override UsDBType GetDBType()
        {
            return UsDBType.Dm;
        }
    }
}
