/*
 * Checks that DBCacheTools.GetInstance returns an accessor that matches the engine named in the
 * current settings, and that it keeps returning that cached accessor until the settings change. It
 * also checks how engine enum values map to names. The first test switches the settings to
 * PostgreSQL and then calls TestDb.UseSqlite again, so later tests start on SQLite.
 */
using System.Data;
using Us.Core.FrameWork.ElmeLin;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    public class DBCacheToolsTests
    {
        [Fact]
        public void GetInstance_FollowsTheEngineNamedInTheSettings()
        {
            TestDb.UseSqlite();
            IDbTools db = DBCacheTools.GetInstance();
            Assert.IsType<DBToolsSQLite>(db);
            // The table is created only if missing and is then emptied, so a rerun against the
            // same SQLite file still reads exactly two rows.
            db.ExecuteSQL("CREATE TABLE IF NOT EXISTS t_cache_probe (sName varchar(20))");
            db.ExecuteSQL("DELETE FROM t_cache_probe");
            db.ExecuteSQL("INSERT INTO t_cache_probe VALUES ('a'), ('b')");
            DataTable dt = null;
            // The ref overload returns 0 on success and fills dt with the result rows.
            Assert.Equal(0, db.ExecuteSQL("SELECT sName FROM t_cache_probe ORDER BY sName", ref dt));
            Assert.Equal(new[] { "a", "b" }, new[] { dt.Rows[0][0], dt.Rows[1][0] });

            // Rewriting the settings makes the next GetInstance build an accessor for the new
            // engine. Here, engine code 4 with the PostgreSQL string yields DBToolsNpgSql.
            TestDb.WriteSettings("4", "ConnString_PostgreSQL", TestDb.PostgreSqlServer + ";Database=elmelin");
            IDbTools pg = DBCacheTools.GetInstance();
            Assert.IsType<DBToolsNpgSql>(pg);
            Assert.Equal(UsDBType.PostgreSQL, pg.GetDBType());
            // GetInstance_New builds a fresh accessor and leaves the cached one in place.
            Assert.NotSame(pg, DBCacheTools.GetInstance_New());
            Assert.Same(pg, DBCacheTools.GetInstance());
            TestDb.UseSqlite();
        }

        [Fact]
        public void GetDBTypeName_GivesOneNameForTheJoinedEngineNames()
        {
            Assert.Equal("MsSqlServer", DBCacheTools.GetDBTypeName(UsDBType.MSSQL));
            Assert.Equal("MySql", DBCacheTools.GetDBTypeName(UsDBType.MySQL));
            Assert.Equal("SQLite", DBCacheTools.GetDBTypeName(UsDBType.Sqlite));
            // HG has no name and gives an empty string.
            Assert.Equal("", DBCacheTools.GetDBTypeName(UsDBType.HG));
        }
    }
}
