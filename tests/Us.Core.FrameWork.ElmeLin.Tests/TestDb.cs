using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Npgsql;
using Us.Core.FrameWork.ElmeLin;
using Xunit;

// Every test shares the process-wide settings file, accessor and caches of the library.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>
    /// Databases for the tests, made from the schema that ships with the library (Schema/&lt;engine&gt;/*.sql),
    /// and the settings file (appsettings.json beside the app) that points the library at one of them.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>The MariaDB and PostgreSQL servers that .ci/run starts on this machine.</summary>
        public const string MariaDbServer = "Server=127.0.0.1;Port=3306;User ID=elmelin;Password=elmelin";
        public const string PostgreSqlServer = "Host=127.0.0.1;Port=5432;Username=elmelin;Password=elmelin";

        private static readonly string _sqliteFile = Path.Combine(AppContext.BaseDirectory, "elmelin-test.db");
        private static bool _sqliteMade;

        public static string SqliteConn => "Data Source=" + _sqliteFile;

        /// <summary>Before any test: the pooled ORM clients are made once, from the settings of their first use.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PointSettingsAtTheTestDatabase()
        {
            UseSqlite();
        }

        /// <summary>One SQLite database for the run (the pooled ORM clients keep their first connection string);
        /// the settings are pointed at it again on every call.</summary>
        public static string UseSqlite()
        {
            if (!_sqliteMade)
            {
                SqliteConnection.ClearAllPools();
                File.Delete(_sqliteFile);
                using (var conn = new SqliteConnection(SqliteConn))
                    RunSchema(conn, "SQLite");
                _sqliteMade = true;
            }
            WriteSettings("7", "ConnString_Sqlite", SqliteConn);
            DBCacheTools.DBDispose();
            return SqliteConn;
        }

        /// <summary>A new MariaDB database of that name with the schema; returns its connection string.</summary>
        public static string NewMariaDb(string database)
        {
            using (var conn = new MySqlConnection(MariaDbServer))
            {
                Exec(conn, "DROP DATABASE IF EXISTS `" + database + "`; CREATE DATABASE `" + database + "`");
            }
            string cs = MariaDbServer + ";Database=" + database;
            using (var conn = new MySqlConnection(cs))
                RunSchema(conn, "MariaDB");
            return cs;
        }

        /// <summary>A new PostgreSQL database of that name with the schema; returns its connection string.</summary>
        public static string NewPostgreSql(string database)
        {
            NpgsqlConnection.ClearAllPools();
            using (var conn = new NpgsqlConnection(PostgreSqlServer + ";Database=postgres"))
            {
                Exec(conn, "DROP DATABASE IF EXISTS " + database + " WITH (FORCE)");
                Exec(conn, "CREATE DATABASE " + database);
            }
            string cs = PostgreSqlServer + ";Database=" + database;
            using (var conn = new NpgsqlConnection(cs))
                RunSchema(conn, "PostgreSQL");
            return cs;
        }

        /// <summary>Rewrites the settings file: DBType and one connection string.</summary>
        public static void WriteSettings(string dbType, string connKey, string connString)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            JObject settings = JObject.Parse(File.ReadAllText(path));
            settings["DBConfig"]["DBType"] = dbType;
            settings["DBConfig"][connKey] = connString;
            File.WriteAllText(path, settings.ToString());
        }

        public static void Exec(DbConnection conn, string sql)
        {
            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        private static void RunSchema(DbConnection conn, string engine)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Schema", engine), "*.sql").OrderBy(f => f))
                Exec(conn, File.ReadAllText(file));
        }
    }
}
