/*
 * Runs the same IDbTools calls against SQLite, MariaDB, PostgreSQL, and PostgreSQL through ODBC.
 * Each engine is chosen by rewriting the settings with TestDb, and the non-SQLite tests switch
 * back to SQLite in finally. AccessorJobs covers table creation, entity insert and update with
 * database-assigned ids, mapping rows back onto entities, and failure results. AutoIDJobs covers
 * the counter table behind KAutoIDTools. Further tests cover the pool of ten SqlSugar clients,
 * capture and export of the last SQL, underscore naming on PostgreSQL, and a column probe that
 * ignores letter case.
 */
using System;
using System.Data;
using System.Linq;
using SqlSugar;
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Xunit;
using Xunit.Abstractions;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>Row of the test table t_dbprobe, written through IDbTools.</summary>
    public class t_dbprobe
    {
        /// <summary>
        /// The database assigns this key: the row inserted with an empty iID reads back as "1".
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public string iID { get; set; }

        public string sName { get; set; }

        /// <summary>Text for an int column: the accessor converts it.</summary>
        public string iCount { get; set; }
    }

    /// <summary>A host's row with a plain iID (no identity attribute).</summary>
    public class t_dbplain
    {
        public int iID { get; set; }

        public string sName { get; set; }
    }

    /// <summary>Entity for the ORM clients: table TDbOrm, on PostgreSQL t_db_orm(s_name, d_date).</summary>
    public class TDbOrm
    {
        public string iID { get; set; }

        public string sName { get; set; }

        public DateTime? dDate { get; set; }
    }

    public class DatabaseTests
    {
        /// <summary>
        /// Each engine's read-back row and generated ids are written here so they show in the test
        /// output.
        /// </summary>
        private readonly ITestOutputHelper _out;

        public DatabaseTests(ITestOutputHelper output)
        {
            _out = output;
        }

        /// <summary>The IDbTools calls as callers make them, the same on every engine; returns the row read back.</summary>
        private static string AccessorJobs(IDbTools db, string idColumn)
        {
            // Dropping first recreates the table with this engine's id column definition, passed
            // in as idColumn, so ids restart at 1.
            Assert.Equal(0, db.ExecuteSQL("DROP TABLE IF EXISTS t_dbprobe"));
            Assert.Equal(0, db.ExecuteSQL("CREATE TABLE t_dbprobe (iID " + idColumn + ", sName varchar(50), iCount int)"));
            Assert.Equal(0, db.AddByEntity(new t_dbprobe { iID = "", sName = "a", iCount = "5" }));
            string id = db.ExecuteSQLScalar("SELECT MAX(iID) FROM t_dbprobe");
            Assert.Equal("1", id);
            // The update matches on the key, changes sName to "b" and leaves iCount at 5.
            Assert.Equal(0, db.UpdateByEntity(new t_dbprobe { iID = id, sName = "b" }));
            Assert.Equal(0, db.UpdateByEntity(new t_dbprobe { sName = "b", iCount = "7" }, "sName"));
            // Updating a row that does not exist returns -1, so zero affected rows counts as a
            // failure.
            Assert.Equal(-1, db.UpdateByEntity(new t_dbprobe { iID = "99", sName = "c" }));
            // A plain iID is left to the database too, as the ORM mapping leaves it out.
            Assert.Equal(0, db.ExecuteSQL("CREATE TABLE t_dbplain (iID " + idColumn + ", sName varchar(50))"));
            // Both entities carry the default iID 0, so two successful inserts into a primary-key
            // column show that value is not written.
            Assert.Equal((0, 0), (db.AddByEntity(new t_dbplain { sName = "x" }), db.AddByEntity(new t_dbplain { sName = "y" })));

            DataTable dt = null;
            // The aliased SCKey and iSEnable columns let the same row fill SSOConfig_Item as well.
            // Mapping ignores letter case, and the value 1 becomes true.
            Assert.Equal(0, db.ExecuteSQL("SELECT iID, sName, iCount, sName AS SCKey, 1 AS iSEnable FROM t_dbprobe", ref dt));
            var row = (t_dbprobe)db.DataRowToEntityV2(dt.Rows[0], new t_dbprobe(), false);
            var sso = (SSOConfig_Item)db.DataRowToEntityV2(dt.Rows[0], new SSOConfig_Item(), false);
            Assert.Equal((1, "1", "b", "7"), (dt.Rows.Count, row.iID, row.sName, row.iCount));
            Assert.Equal(("b", true), (sso.sckey, sso.isenable));
            string seen = string.Join("|", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "=" + dt.Rows[0][c]));

            // On failure, the ref overload returns -1 and leaves a table with no rows, not null.
            // The scalar call returns "".
            Assert.Equal(-1, db.ExecuteSQL("SELECT * FROM t_no_such_table", ref dt));
            Assert.Equal(0, dt.Rows.Count);
            Assert.Equal(-1, db.ExecuteSQL("UPDATE t_no_such_table SET x = 1"));
            Assert.Equal("", db.ExecuteSQLScalar("SELECT x FROM t_no_such_table"));
            return seen;
        }

        /// <summary>KAutoIDTools.UsGetAutoID on the engine in the settings: prefix + counter, stored; GUID for an unknown key.</summary>
        private static string AutoIDJobs(IDbTools db, string key)
        {
            // Resetting the key's row makes the counter start from 41 on every run. Each engine
            // test uses its own key.
            db.ExecuteSQL("DELETE FROM dbt_autoid WHERE sAutoID = '" + key + "'");
            Assert.Equal(0, db.ExecuteSQL("INSERT INTO dbt_autoid (sAutoID, sAID, iNowNO) VALUES ('" + key + "', 'PO', 41)"));
            // Each call adds one to iNowNO and puts sAID in front: 41 gives PO42, then PO43, and
            // 43 is stored.
            string first = KAutoIDTools.UsGetAutoID(key);
            Assert.Equal(("PO42", "PO43"), (first, KAutoIDTools.UsGetAutoID(key)));
            Assert.Equal("43", db.ExecuteSQLScalar("SELECT iNowNO FROM dbt_autoid WHERE sAutoID = '" + key + "'"));
            // A key with no counter row falls back to a 32-hex-digit GUID with no hyphens.
            string guid = KAutoIDTools.UsGetAutoID(key + "_unknown");
            Assert.Matches("^[0-9A-Fa-f]{32}$", guid);
            return first + ", " + guid;
        }

        [Fact]
        public void Sqlite_AccessorCalls_And_AutoIDCounter()
        {
            TestDb.UseSqlite();
            IDbTools db = DBCacheTools.GetInstance();
            _out.WriteLine("SQLite: " + AccessorJobs(db, "INTEGER PRIMARY KEY AUTOINCREMENT"));
            _out.WriteLine("SQLite auto IDs: " + AutoIDJobs(db, "TDB_SQ"));
        }

        [Fact]
        public void MariaDb_AccessorCalls_Procedure_And_RebuildOnNewConnString()
        {
            // The settings use engine code 2 with UsConnStringMySQL on a freshly made database.
            // The next check confirms this selects DBToolsMySql.
            string cs = TestDb.NewMariaDb("tdb_maria");
            TestDb.WriteSettings("2", "UsConnStringMySQL", cs);
            try
            {
                IDbTools db = DBCacheTools.GetInstance();
                Assert.IsType<DBToolsMySql>(db);
                _out.WriteLine("MariaDB: " + AccessorJobs(db, "int AUTO_INCREMENT PRIMARY KEY"));
                _out.WriteLine("MariaDB auto IDs: " + AutoIDJobs(db, "TDB_MY"));

                // The exported SQL reads a searched backslash and quote as MariaDB read the parameter.
                KSqlSugarClient c = KSqlSugarClientTools.GetInstance_New(new KDBToolsPara() { dbType = UsDBType.MySql, ConnString = cs });
                // The bound parameter holding a backslash, quote and comment text matches no row.
                // The client keeps this statement and its parameters as its last SQL.
                Assert.Equal(0, c.db.Ado.GetDataTable("SELECT sName FROM t_dbprobe WHERE sName = @n", new { n = "\\' or 1=1 -- " }).Rows.Count);
                var page = new KSS_Page();
                // KSS_GetList_Opr places the captured statement's token in page.apidata.msg.
                // KSS_Export_GetSQL turns the token back into SQL with the values written inline.
                KSS_Basic_Tools.KSS_GetList_Opr(c, ref page);
                DataTable dt = null;
                // The inlined SQL must run successfully and still find no row, the same result as
                // the bound query.
                Assert.Equal((0, 0), (db.ExecuteSQL(KSS_Basic_Tools.KSS_Export_GetSQL(page.apidata.msg), ref dt), dt.Rows.Count));

                var bad = new DBExecProcSet() { ProcName = "sp_no_such" };
                // An unknown procedure returns -1, and the message lands in errormsg of the set
                // passed by ref.
                Assert.Equal(-1, db.ExecuteProc(ref bad));
                Assert.NotEqual("", bad.errormsg);

                // Changing only the connection string is enough to make GetInstance build a new
                // accessor that carries the new string.
                TestDb.WriteSettings("2", "UsConnStringMySQL", cs + ";Connection Timeout=5");
                IDbTools rebuilt = DBCacheTools.GetInstance();
                Assert.NotSame(db, rebuilt);
                Assert.Equal(cs + ";Connection Timeout=5", rebuilt.GetConnString());
            }
            finally
            {
                TestDb.UseSqlite();
            }
        }

        [Fact]
        public void PostgreSql_AccessorCalls_Procedure_And_UnderscoreMapping()
        {
            string cs = TestDb.NewPostgreSql("tdb_pg");
            // Engine code 4 with ConnString_PostgreSQL selects the Npgsql accessor.
            TestDb.WriteSettings("4", "ConnString_PostgreSQL", cs);
            try
            {
                IDbTools db = DBCacheTools.GetInstance();
                Assert.IsType<DBToolsNpgSql>(db);
                _out.WriteLine("PostgreSQL: " + AccessorJobs(db, "serial PRIMARY KEY"));
                _out.WriteLine("PostgreSQL auto IDs: " + AutoIDJobs(db, "TDB_PG"));

                // ORM client on PostgreSQL: class and property names map to underscore form.
                db.ExecuteSQL("CREATE TABLE t_db_orm (s_name varchar(50), d_date timestamp)");
                KSqlSugarClient c = KSqlSugarClientTools.GetInstance_New(new KDBToolsPara() { dbType = UsDBType.PostgreSQL, ConnString = cs });
                Assert.Equal(0, DBSqlSugarTools.AddByEntity(c.db, new TDbOrm() { sName = "pg", dDate = new DateTime(2024, 1, 2) }));
                // The captured insert uses the lowercase underscore table and columns and leaves
                // out iID, because the table has no such column.
                Assert.StartsWith("INSERT INTO t_db_orm (s_name,d_date)", c.sql.sql);
                // Through the accessor, concatenation turns the timestamp into text, so midnight
                // shows as 00:00:00.
                Assert.Equal("pg|2024-01-02 00:00:00", db.ExecuteSQLScalar("SELECT s_name || '|' || d_date FROM t_db_orm"));
            }
            finally
            {
                TestDb.UseSqlite();
            }
        }

        [Fact]
        public void Odbc_AccessorCalls_AgainstPostgreSql()
        {
            TestDb.NewPostgreSql("tdb_odbc");
            // This is an ODBC driver string for the PostgreSQL database created just above.
            TestDb.WriteSettings("9", "ConnString_Odbc",
                "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=tdb_odbc;Uid=elmelin;Pwd=elmelin");
            try
            {
                IDbTools db = DBCacheTools.GetInstance();
                Assert.IsType<DBToolsOdbc>(db);
                _out.WriteLine("ODBC/PostgreSQL: " + AccessorJobs(db, "serial PRIMARY KEY"));
            }
            finally
            {
                TestDb.UseSqlite();
            }
        }

        [Fact]
        public void SqlSugarPool_HandsOutTenClientsRoundRobin()
        {
            TestDb.UseSqlite();
            // Ten calls return ten different clients, and the eleventh returns the first again, so
            // the pool of ten is handed out in turn.
            var ten = Enumerable.Range(0, 10).Select(_ => KSqlSugarClientTools.GetInstance()).ToList();
            Assert.Equal(10, ten.Distinct().Count());
            Assert.Same(ten[0], KSqlSugarClientTools.GetInstance());
        }

        [Fact]
        public void SqlSugarClient_KeepsLastSql_WritesSqliteDatesAsText_AndExportsIt()
        {
            TestDb.UseSqlite();
            KSqlSugarClient c = KSqlSugarClientTools.GetInstance();
            c.db.Ado.ExecuteCommand("DROP TABLE IF EXISTS TDbOrm");
            c.db.Ado.ExecuteCommand("CREATE TABLE TDbOrm (iID INTEGER PRIMARY KEY AUTOINCREMENT, sName varchar(50), dDate datetime)");
            // iID is left out of the insert, the values are bound as @p0 and @p1, and the success
            // result is 0.
            Assert.Equal(0, DBSqlSugarTools.AddByEntity(c.db, new TDbOrm() { sName = "o'k", dDate = new DateTime(2024, 1, 2, 3, 4, 5) }));
            Assert.Equal("INSERT INTO TDbOrm (sName,dDate) VALUES (@p0,@p1)", c.sql.sql);
            // On SQLite, the date is stored as text with milliseconds.
            Assert.Equal("text|2024-01-02 03:04:05.000", c.db.Ado.GetScalar("SELECT typeof(dDate) || '|' || dDate FROM TDbOrm"));

            c.db.Ado.GetDataTable("SELECT sName FROM TDbOrm WHERE sName = @n AND dDate > @d ORDER BY sName DESC",
                new { n = "o'k", d = new DateTime(2020, 1, 1) });
            // c.sql.pars keeps the bound values of the last statement, in order.
            Assert.Equal(new object[] { "o'k", new DateTime(2020, 1, 1) }, c.sql.pars.Select(p => p.Value));
            var page = new KSS_Page();
            KSS_Basic_Tools.KSS_GetList_Opr(c, ref page);
            // The token in msg is 32 characters long.
            Assert.Equal(32, page.apidata.msg.Length);
            c.db.Ado.GetScalar("SELECT 1"); // a later statement on the same pooled client
            // The export still returns the statement captured before the later SELECT 1, with the
            // quote doubled and the date written with milliseconds.
            Assert.Equal("SELECT sName FROM TDbOrm WHERE sName = 'o''k' AND dDate > '2020-01-01 00:00:00.000'",
                KSS_Basic_Tools.KSS_Export_GetSQL(page.apidata.msg));
        }

        [Fact]
        public void SchemaProbe_ColumnExists_AnyLetterCase()
        {
            // UseSqlite returns the connection string it set up, which the probe needs.
            string cs = TestDb.UseSqlite();
            // Table and column names match whatever their letter case, in both directions.
            Assert.True(KSchemaProbe.ColumnExists(cs, SqlSugar.DbType.Sqlite, "DBT_AUTOID", "inowno"));
            Assert.True(KSchemaProbe.ColumnExists(cs, SqlSugar.DbType.Sqlite, "dbt_autoid", "SAID"));
            Assert.False(KSchemaProbe.ColumnExists(cs, SqlSugar.DbType.Sqlite, "dbt_autoid", "sNoSuchColumn"));
        }
    }
}
