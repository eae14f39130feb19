/*
 * Tests the token tools, user-info cache, operation log, URL permission map, licence check and
 * administrator checks against the test databases built by TestDb. Most tests use the shared
 * SQLite database, and one uses a MariaDB database. Several library members are static and shared
 * by every test: the settings file, KTokenConfigTools.dbTools, UserInfoCacheTools.res and stored
 * config. Tests that change them put them back in finally blocks, and the assembly runs tests one
 * at a time so those changes do not overlap.
 */
using System;
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>Login tokens, user cache, operation log, URL permissions and the licence check (issue 5).</summary>
    public class TokenPowerTests
    {
        /// <summary>
        /// The log asserts below expect the object overloads to write each set property as
        /// name=value with the leading s dropped, and to leave out null properties such as
        /// sUpdateNameUserID in the add case.
        /// </summary>
        public class LogEntity { public string sAID { get; set; } public string sAddNameUserID { get; set; } public string sUpdateNameUserID { get; set; } public string sName { get; set; } }
        /// <summary>
        /// Has no sAID property; the test expects it logged with type 1 and only its Name pair.
        /// </summary>
        public class NoIdEntity { public string sName { get; set; } }

        /// <summary>
        /// Opens a new connection per call and returns null when the query yields no row, which the
        /// no-database log check relies on.
        /// </summary>
        static string Scalar(string sql)
        {
            using var c = new SqliteConnection(TestDb.SqliteConn);
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteScalar()?.ToString();
        }

        /// <summary>
        /// TestDb.Exec opens the connection itself; the using only disposes it.
        /// </summary>
        static void Exec(string sql) { using var c = new SqliteConnection(TestDb.SqliteConn); TestDb.Exec(c, sql); }

        /// <summary>SQLite, and the token tools' accessor (taken once, when the class is first used) pointed at it.</summary>
        static void UseSqlite()
        {
            // TestDb.UseSqlite disposes the cached accessors through DBCacheTools.DBDispose, so
            // the token tools' accessor has to be fetched again after it, not before.
            TestDb.UseSqlite();
            KTokenConfigTools.dbTools = DBCacheTools.GetInstance();
        }

        /// <summary>
        /// A negative hours value gives a token that is already expired, for example -1 gives one
        /// that ended an hour ago.
        /// </summary>
        static TokenSSOUserInfo Tok(string user, double hours) => new()
            { token = KTokenConfigTools.CreateUserTokenKey(user), userid = user, roleid = "ttok_role", oid = "ttok_oid", expires = UsKDateTools.Now().AddHours(hours) };

        [Fact]
        public void Tokens_AddCheckRemoveAndClearExpired()
        {
            UseSqlite();
            KTokenConfigTools.CacheInit();
            // Four tokens: live and old for the same user (old already expired), one for a second
            // user, and third, whose value is upper-cased to show that lookup ignores case.
            TokenSSOUserInfo live = Tok("ttok_u1", 1), old = Tok("ttok_u1", -1), other = Tok("ttok_u2", 1), third = Tok("ttok_u3", 1);
            // The token is the user id, then uuu, then 32 lower-case hex digits.
            Assert.Matches("^ttok_u1uuu[0-9a-f]{32}$", live.token);
            third.token = third.token.ToUpper();
            foreach (var t in new[] { live, old, other, third }) KTokenConfigTools.Token_Add(t);
            // Token_Add stores every token in the table, the expired one included, so three users
            // give four rows.
            Assert.Equal("4", Scalar("select count(*) from TB_UserInfo_Token where sUserID in ('ttok_u1','ttok_u2','ttok_u3')"));

            for (int pass = 0; pass < 2; pass++)
            {
                // First from the cache Token_Add filled, then from the table after a reload.
                UsTokenUserInfo u = KTokenConfigTools.Token_GetUserCheck(live.token);
                Assert.Equal((UsTokenState.OK, "ttok_u1", "ttok_role", "ttok_oid"), (u.tstate, u.userid, u.roleid, u.oid));
                Assert.Equal(UsTokenState.Expired, KTokenConfigTools.Token_GetUserCheck(old.token).tstate);
                Assert.Equal(UsTokenState.Fail, KTokenConfigTools.Token_GetUserCheck("ttok_u1uuunosuch").tstate);
                Assert.Equal(UsTokenState.OK, KTokenConfigTools.Token_GetUserCheck(third.token).tstate);
                // Clearing the cache here makes the second pass read the same tokens back from
                // TB_UserInfo_Token.
                KTokenConfigTools.CacheInit();
            }

            // After the expired-token sweep, old is reported as Fail rather than Expired, and
            // ttok_u1 keeps only its live row.
            KTokenConfigTools.Token_ExpiresClear();
            Assert.Equal(UsTokenState.Fail, KTokenConfigTools.Token_GetUserCheck(old.token).tstate);
            Assert.Equal("1", Scalar("select count(*) from TB_UserInfo_Token where sUserID='ttok_u1'"));

            // Takes a comma-separated list; the upper-cased token is removed as well.
            KTokenConfigTools.Token_RemoveToken(live.token + "," + third.token);
            Assert.Equal(UsTokenState.Fail, KTokenConfigTools.Token_GetUserCheck(third.token).tstate);
            // Removal by user id clears ttok_u2 from both cache and table, so all three tokens
            // fail and no rows remain.
            KTokenConfigTools.Cache_User_Token_Remove("ttok_u2");
            foreach (var t in new[] { live, other, third })
                Assert.Equal(UsTokenState.Fail, KTokenConfigTools.Token_GetUserCheck(t.token).tstate);
            Assert.Equal("0", Scalar("select count(*) from TB_UserInfo_Token where sUserID in ('ttok_u1','ttok_u2','ttok_u3')"));
        }

        [Fact]
        public void Login_FromUserRowWithConfiguredHours_AndMMUToken()
        {
            UseSqlite();
            Exec("insert into TB_UserInfo(sUserID,sLoginID,sUserName,sRoleID,sIsMMU) values ('ttok_mmu','ttok_mmu_l','MMU','r','1'),('ttok_plain','ttok_plain_l','Plain','r2','0')");
            string key = N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic_Setting;
            // orig keeps the stored basic settings; the JObject copy passed to SetConfig leaves it
            // unchanged so the finally block can write it back.
            JObject orig = JObject.FromObject(UsKSysConfigAddTools.GetConfig<K_Web_Config_Basic_Setting>(key));
            UsKSysConfigAddTools.SetConfig(key, new JObject(orig) { ["page_login_token_hours"] = 5 });
            try
            {
                var dt = new DataTable();
                DBCacheTools.GetInstance().ExecuteSQL("select * from TB_UserInfo where sUserID='ttok_plain'", ref dt);
                TokenSSOUserInfo info = KTokenConfigTools.KIOP_GetLoginInfo(dt.Rows[0]);
                Assert.Equal(("ttok_plain", "ttok_plain_l", "Plain", "r2"), (info.userid, info.loginid, info.username, info.roleid));
                Assert.StartsWith("ttok_plainuuu", info.token);
                // The expiry must fall within the last minute before five hours from now, matching
                // the configured page_login_token_hours.
                Assert.InRange(info.expires, DateTime.Now.AddHours(5).AddMinutes(-1), DateTime.Now.AddHours(5));

                // The user marked sIsMMU='1' gets a token starting with ROOTuuu, compared without
                // case, whose check resolves back to that user with a fixed far end time.
                string mmu = KTokenConfigTools.KIOP_Auto_GetMMUToken("ttok_mmu_l");
                Assert.StartsWith("ROOTuuu", mmu, StringComparison.OrdinalIgnoreCase);
                UsTokenUserInfo u = KTokenConfigTools.Token_GetUserCheck(mmu);
                Assert.Equal((UsTokenState.OK, "ttok_mmu", new DateTime(2099, 1, 1)), (u.tstate, u.userid, u.tendtime));
                Assert.Equal("", KTokenConfigTools.KIOP_Auto_GetMMUToken("ttok_plain_l"));
                // A quoted login id meant to widen the where clause still returns an empty string,
                // as does a user that is not marked.
                Assert.Equal("", KTokenConfigTools.KIOP_Auto_GetMMUToken("x' or sIsMMU='1' or '1'='1"));
            }
            finally
            {
                UsKSysConfigAddTools.SetConfig(key, orig);
            }
        }

        [Fact]
        public void UserCache_UsersAndRoomGroupsFromDbo_OnMariaDbInMssqlMode()
        {
            string cs = TestDb.NewMariaDb("dbo");
            string mode;
            using (var c = new MySqlConnection(cs))
            {
                // Four users cover the --ALL-- group, a group with a room row, an empty group and
                // a group with no row.
                TestDb.Exec(c, "insert into Us_E_USER values ('TTok_All','l1','All','--ALL--'),('TTok_G1','l2','G1','g1'),('ttok_none','l3','None',''),('ttok_lost','l4','Lost','gX');"
                    + "insert into Us_I_RoomGroup values ('g1','r1,r2')");
                // The global sql_mode is saved because SET GLOBAL lasts on the server after this
                // connection closes; the finally block restores it.
                using (var cmd = c.CreateCommand()) { cmd.CommandText = "select @@global.sql_mode"; mode = (string)cmd.ExecuteScalar(); }
                // As a server set up for this SQL Server syntax would be.
                TestDb.Exec(c, "SET GLOBAL sql_mode='MSSQL'");
            }
            // A global sql_mode change only reaches sessions opened after it, so pooled sessions
            // are dropped to make the library's connections use the new mode.
            MySqlConnection.ClearAllPools();
            // The cache's accessor is static; it is kept here and put back in finally so later
            // tests use their own database.
            IDbTools keep = UserInfoCacheTools.res;
            try
            {
                // The settings now point at MariaDB, and the accessor is taken after that so it is
                // built from them.
                TestDb.WriteSettings("2", "UsConnStringMySQL", cs);
                UserInfoCacheTools.res = DBCacheTools.GetInstance();
                UserInfoCacheTools.CacheReload();
                Assert.Equal(4, UserInfoCacheTools.GetCache().list.Count);
                Assert.True(UserInfoCacheTools.GetCacheByKey_List("TTok_All").isall);
                KCacheUserInfo_Item g1 = UserInfoCacheTools.GetCacheByKey("TTok_G1");
                Assert.Equal(("l2", "G1", false, "r1,r2"), (g1.loginid, g1.username, g1.roomlist.isall, g1.roomlist.roomidlist));
                Assert.Equal(new[] { "r1", "r2" }, g1.roomlist.lroomid);
                // No group, a group with no row, and an unknown user (an empty group rather than null).
                Assert.Equal((null, null, null), (UserInfoCacheTools.GetCacheByKey_List("ttok_none").lroomid, UserInfoCacheTools.GetCacheByKey_List("ttok_lost").lroomid, UserInfoCacheTools.GetCacheByKey("ttok_nosuch")));
                // For an unknown user the list form gives an empty room list, while GetCacheByKey
                // gives null.
                Assert.Empty(UserInfoCacheTools.GetCacheByKey_List("ttok_nosuch").lroomid);

                using (var c = new MySqlConnection(cs))
                    TestDb.Exec(c, "update Us_E_USER set UsRoomGroupID='--ALL--' where UsUserID='TTok_G1'; update Us_E_USER set UsUserName='x' where UsUserID='ttok_none';"
                        + "delete from Us_E_USER where UsUserID='ttok_lost'");
                // CacheUpdate refreshes only the named users: ttok_none was renamed in the table
                // but still reads None, and the deleted ttok_lost drops out.
                UserInfoCacheTools.CacheUpdate("TTok_G1");
                UserInfoCacheTools.CacheUpdate("ttok_lost");
                Assert.True(UserInfoCacheTools.GetCacheByKey_List("TTok_G1").isall);
                Assert.Equal("None", UserInfoCacheTools.GetCacheByKey("ttok_none").username);
                Assert.Null(UserInfoCacheTools.GetCacheByKey("ttok_lost"));
            }
            finally
            {
                // Restore order: server mode, then pooled sessions that carry the MSSQL mode, then
                // the accessor, then the settings file back on SQLite.
                using (var c = new MySqlConnection(cs)) TestDb.Exec(c, "SET GLOBAL sql_mode='" + mode + "'");
                MySqlConnection.ClearAllPools();
                UserInfoCacheTools.res = keep;
                TestDb.UseSqlite();
            }
        }

        [Fact]
        public void Log_WritesModuleTypeAndKeyValueInfo_ForEveryOverload()
        {
            UseSqlite();
            var page = new PaginationPage { sMVCUserID = "ttok_lu", sMVCOID = "ttok_lo" };
            DBLogTools.Log((FuncMVC)3, "ttok_log_add", new LogEntity { sAID = "7", sAddNameUserID = "u", sName = "n" }, page);
            DBLogTools.Log((FuncMVC)3, "ttok_log_amend", new LogEntity { sAID = "7", sUpdateNameUserID = "u" }, page);
            DBLogTools.Log((FuncMVC)3, "ttok_log_noid", new LogEntity { sAID = "" }, page);
            DBLogTools.Log((FuncMVC)3, "ttok_log_noidprop", new NoIdEntity { sName = "n" }, page);
            DBLogTools.Log((FuncMVC)3, "ttok_log_null", null, page);
            DBLogTools.Log((FuncMVC)2, OprType.Delete, "ttok_log_del", new LogEntity { sAID = "7" }, page, false);
            DBLogTools.Log((FuncMVC)2, OprType.Login, "ttok_log_text", "free text", page);
            DBLogTools.Log((FuncMVC)2, OprType.Login, "ttok_log_user", "by id", "ttok_u9");

            // module|type|info|oid|user
            string Row(string t) => Scalar("select sLogModel||'|'||sLogType||'|'||coalesce(sLogInfo,'')||'|'||sOID||'|'||sUserID from TB_SystemLog where sLogTitle='ttok_log_" + t + "'");
            // Expected module|type|info per title; the delete overload keeps the s prefix
            // (sAID=7), and a null entity leaves the info empty.
            foreach (var (t, want) in new[] { ("add", "3|1|AID=7<br>AddNameUserID=u<br>Name=n<br>"), ("amend", "3|2|AID=7<br>UpdateNameUserID=u<br>"),
                ("noid", "3|0|AID=<br>"), ("noidprop", "3|1|Name=n<br>"), ("null", "3|0|"), ("del", "2|3|sAID=7<br>"), ("text", "2|4|free text") })
                Assert.Equal(want + "|ttok_lo|ttok_lu", Row(t));
            // The overload taking a user id writes no OID and takes the user from its last
            // argument.
            Assert.Equal("2|4|by id||ttok_u9", Row("user"));

            // A database type the accessor factory does not build: the log is not written, the caller goes on.
            TestDb.WriteSettings("0", "ConnString_Sqlite", TestDb.SqliteConn);
            // Log must not throw here; the finally block restores the SQLite settings before the
            // row check.
            try { DBLogTools.Log((FuncMVC)2, OprType.Login, "ttok_log_nodb", "x", "u"); }
            finally { UseSqlite(); }
            Assert.Null(Scalar("select 1 from TB_SystemLog where sLogTitle='ttok_log_nodb'"));
        }

        [Fact]
        public void Power_RoleMenuUrlMap_ChecksAndReload()
        {
            UseSqlite();
            // ttok_m0 has an empty URL; ra is linked to M1 and rb only to M0.
            Exec("insert into K_Role(D2_ID,D2_Name) values ('ttok_ra','A'),('ttok_rb','B');"
                + "insert into K_Menu(D1_ID,D1_Name,D2_URL) values ('ttok_m1','M1','/TTok/M1?x=1'),('ttok_m2','M2','/TTok/M2'),('ttok_m0','M0','');"
                + "insert into K_Power(D1_ID,D2_ID) values ('ttok_m1','ttok_ra'),('ttok_m0','ttok_rb')");
            // Checks read the in-memory map loaded here, not the tables.
            UsKPowerTools.KPower_ReloadData();
            var web = new K_Web_Config_Basic { page_login_nocheckurl = "/Login,/TTok/M2,/TTok/M10" };
            // The query string is ignored when matching, so /TTok/M1?y=2 matches the M1 menu URL.
            Assert.True(UsKPowerTools.KPower_CheckURL("ttok_ra", "/TTok/M1?y=2", web));
            // The /TTok/M10 entry in the no-check list does not let /TTok/M1 through.
            Assert.False(UsKPowerTools.KPower_CheckURL("ttok_rb", "/TTok/M1", web));
            Assert.True(UsKPowerTools.KPower_CheckURL("ttok_rb", "/TTok/M2", web));
            // A URL held by no menu is allowed for a known role, an empty role passes everything,
            // and an unknown role is refused even there.
            Assert.True(UsKPowerTools.KPower_CheckURL("ttok_rb", "/TTok/Other", web));
            Assert.True(UsKPowerTools.KPower_CheckURL("", "/TTok/M1", web));
            Assert.False(UsKPowerTools.KPower_CheckURL("ttok_nosuch", "/TTok/Other", web));

            // The new link is not seen until KPower_ReloadData rebuilds the map.
            Exec("insert into K_Power(D1_ID,D2_ID) values ('ttok_m1','ttok_rb')");
            Assert.False(UsKPowerTools.KPower_CheckURL("ttok_rb", "/TTok/M1", web));
            UsKPowerTools.KPower_ReloadData();
            Assert.True(UsKPowerTools.KPower_CheckURL("ttok_rb", "/TTok/M1", web));
        }

        [Fact]
        public void Licence_AlwaysRefused_PowerCheckGivesTheErrorResult()
        {
            // With the licence refused, every power check fails and returns the General error
            // message.
            Assert.False(KLicTools.SoftIsCopyRight());
            Assert.Equal("", KLicTools.SoftLicKey());
            Assert.False(OPowerTools.Us_PowerCheck_IsHave((FuncMVC)1));
            string msg = UsKShowErrorTypeTools.GetErrorMsg(UsKShowErrorType.General);

            // The action form answers with JSON result 1, while the view form returns the
            // ErrorShow view carrying the same message.
            JObject j = JObject.Parse(Assert.IsType<ContentResult>(OPowerTools.Us_PowerCheck((FuncMVC)2)).Content);
            Assert.Equal((1, msg), ((int)j["result"], (string)j["msg"]));
            ViewResult v = Assert.IsType<ViewResult>(OPowerTools.Us_PowerCheckView((FuncMVC)2));
            Assert.Equal(("/Views/ErrorShow.cshtml", (object)msg), (v.ViewName, v.ViewData["ErrorMsg"]));
        }

        [Fact]
        public void Administrator_ByRoleId()
        {
            // UserAdministrator and UserYunAdmin both count as administrators, but only
            // UserAdministrator passes the super check.
            UsTokenUserInfo admin = new() { roleid = UserType.UserAdministrator }, yun = new() { roleid = UserType.UserYunAdmin }, user = new() { roleid = "ttok_ra" };
            Assert.Equal((true, true, false), (OPowerTools.UsK_Power_IsAdministrator(admin), OPowerTools.UsK_Power_IsAdministrator(yun), OPowerTools.UsK_Power_IsAdministrator(user)));
            Assert.False(OPowerTools.UsK_Power_IsAdministrator_Super(yun));

            // The view checks return null when the user passes; a failed super check returns JSON
            // result 3 with the NotAdministrator message.
            Assert.Null(OPowerTools.UsK_Power_IsAdministrator_View(yun));
            Assert.Null(OPowerTools.UsK_Power_IsAdministrator_View_Super(admin));
            JObject j = JObject.Parse(Assert.IsType<ContentResult>(OPowerTools.UsK_Power_IsAdministrator_View_Super(yun)).Content);
            Assert.Equal((3, UsKShowErrorTypeTools.GetErrorMsg(UsKShowErrorType.NotAdministrator)), ((int)j["result"], (string)j["msg"]));
            // With false as its second argument, UsK_ShowErrorInfo returns a view whose ErrorMsg
            // is the custom text passed in.
            Assert.Equal("ttok custom", Assert.IsType<ViewResult>(OPowerTools.UsK_ShowErrorInfo(UsKShowErrorType._403, false, "ttok custom")).ViewData["ErrorMsg"]);
        }
    }
}
