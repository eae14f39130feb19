/*
 * Checks, on SQLite, three settings stores and the typed configs built on them. Named settings
 * live in TB_SysRunAddConfig and are read through a cache, one-key settings live in TB_SysConfig,
 * and AI prompts live in tb_ai_prompt; on top of these sit the email, SMS, upload, setup and web
 * configs. Scalar and Exec open their own connections and so bypass the library, which lets a test
 * inspect rows directly and change them behind the cache's back. Tests that write shared keys
 * capture the current value first and restore it in a finally block through Restore, so other
 * tests keep seeing the data they expect.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Us.Core.Entity;
using Us.Core.Resources;
using Us.Standard.UsTools;
using Xunit;
using K = Us.Core.Entity.N_TFlow_Code.KSoft_SPKEY;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>Stored settings, one-key settings and AI prompts (issue 4), on SQLite.</summary>
    public class ConfigTests
    {
        /// <summary>
        /// Plain object stored as JSON, used to show typed writes and reads.
        /// </summary>
        public class Item { public string name { get; set; } public int n { get; set; } }
        /// <summary>
        /// Property names double as TB_SysConfig keys; OneCfgRead adds a key that is never saved,
        /// to show that a read leaves such a property as it was.
        /// </summary>
        public class OneCfg { public string tcfg_one_name { get; set; } public int tcfg_one_count { get; set; } public string tcfg_one_note { get; set; } }
        public class OneCfgRead : OneCfg { public string tcfg_one_unset { get; set; } }

        /// <summary>
        /// Returns the first column of the first row as text, or null when the query yields no row.
        /// </summary>
        static string Scalar(string sql)
        {
            using (var c = new SqliteConnection(TestDb.SqliteConn))
            {
                c.Open();
                using (var cmd = c.CreateCommand()) { cmd.CommandText = sql; return cmd.ExecuteScalar()?.ToString(); }
            }
        }

        static void Exec(string sql)
        {
            using (var c = new SqliteConnection(TestDb.SqliteConn)) TestDb.Exec(c, sql);
        }

        /// <summary>Puts a stored setting back as it was before the test (row and cache).</summary>
        static void Restore(string key, JObject orig)
        {
            // A saved original is written back through SetConfig, which updates the row and the
            // cache together; with no original, the row is deleted directly, so the cache entry
            // must be cleared too or reads would keep returning the test's value.
            if (orig != null) { UsKSysConfigAddTools.SetConfig(key, orig); return; }
            Exec("delete from TB_SysRunAddConfig where sSACID='" + key + "'");
            RunAddConfigCache.CacheUpdate(key, null);
        }

        [Fact]
        public void AddConfig_InsertsUpdatesAndReadsThroughTheCache()
        {
            TestDb.UseSqlite();
            const string key = "TCfg_Add_Obj";
            // A key that was never stored reads as null, and as a null or empty string.
            Assert.Null(UsKSysConfigAddTools.GetConfig<Item>(key));
            Assert.True(string.IsNullOrEmpty(UsKSysConfigAddTools.GetConfigString(key)));

            // The first save inserts a row with a fixed group, the key as both name and info, and
            // the enabled flag set to 1.
            Assert.Equal(0, UsKSysConfigAddTools.SetConfig(key, new Item { name = "a", n = 1 }));
            Assert.Equal("自定义|TCfg_Add_Obj|TCfg_Add_Obj|1", Scalar("select sSACGroup||'|'||sSACName||'|'||sSCInfo||'|'||sIsEnable from TB_SysRunAddConfig where sSACID='TCfg_Add_Obj'"));
            string id = Scalar("select iID from TB_SysRunAddConfig where sSACID='TCfg_Add_Obj'");

            // A second save updates the same row: the count stays 1, the id is unchanged, and the
            // value becomes the object's compact JSON.
            Assert.Equal(0, UsKSysConfigAddTools.SetConfig(key, new Item { name = "b", n = 2 }));
            Assert.Equal("1|" + id, Scalar("select count(*)||'|'||max(iID) from TB_SysRunAddConfig where sSACID='TCfg_Add_Obj'"));
            Assert.Equal("{\"name\":\"b\",\"n\":2}", Scalar("select sSACValue from TB_SysRunAddConfig where iID=" + id));

            // A change behind the library's back is not seen: the read comes from the cache.
            Exec("update TB_SysRunAddConfig set sSACValue='{\"name\":\"z\"}' where iID=" + id);
            Item got = UsKSysConfigAddTools.GetConfig<Item>(key);
            Assert.Equal(("b", 2), (got.name, got.n));

            // A string is stored as it is, quotes and line breaks included, rather than wrapped as
            // a JSON string.
            Assert.Equal(0, UsKSysConfigAddTools.SetConfig("TCfg_Add_Text", "Line \"one\"\nLine two"));
            Assert.Equal("Line \"one\"\nLine two", Scalar("select sSACValue from TB_SysRunAddConfig where sSACID='TCfg_Add_Text'"));
            Assert.Equal("Line \"one\"\nLine two", UsKSysConfigAddTools.GetConfigString("TCfg_Add_Text"));
        }

        [Fact]
        public void AddConfig_MissingKeyIsNotCachedAndKeysIgnoreCase()
        {
            TestDb.UseSqlite();
            // Reading a missing key does not cache the miss, so a row inserted afterwards is found
            // on the next read.
            Assert.True(string.IsNullOrEmpty(UsKSysConfigAddTools.GetConfigString("TCfg_Add_Late")));
            Exec("insert into TB_SysRunAddConfig (sSACID, sSACValue) values ('TCfg_Add_Late', 'later')");
            Assert.Equal("later", UsKSysConfigAddTools.GetConfigString("TCfg_Add_Late"));

            // Keys match regardless of case: the lower-case save updates the row made by the
            // mixed-case one, and an upper-case read returns y.
            UsKSysConfigAddTools.SetConfig("TCfg_Add_Case", "x");
            UsKSysConfigAddTools.SetConfig("tcfg_add_case", "y");
            Assert.Equal("1|y", Scalar("select count(*)||'|'||max(sSACValue) from TB_SysRunAddConfig where lower(sSACID)='tcfg_add_case'"));
            Assert.Equal("y", UsKSysConfigAddTools.GetConfigString("TCFG_ADD_CASE"));
        }

        [Fact]
        public void BasicConfig_SavesAndReadsEachConfigUnderItsKey()
        {
            TestDb.UseSqlite();
            // Captures the three stored configs and the setup JSON file, so the finally block can
            // put both kinds back.
            string[] keys = { K.UsK_EMail_Send_Server, K.UsCore_SMS_Set_Config, K.UsCore_Upload_Set_Config };
            var orig = new List<JObject>();
            foreach (string k in keys) orig.Add(UsKSysConfigAddTools.GetConfig<JObject>(k));
            string setupFile = Path.Combine(UsKCoreConfig.ConfigFolder, "UsCore_Setup_Set_Parameter.json");
            string setupOrig = File.Exists(setupFile) ? File.ReadAllText(setupFile) : null;
            try
            {
                // A default email config is stored as {}.
                Assert.Equal(0, KBasicConfigTools.Us_Core_Email_Set_Config_Save(new Us_Core_Email_Set()));
                Assert.Equal(0, KBasicConfigTools.Us_Core_SMS_Set_Config_Save(new Us_Core_SMS_Set { servertype = Us_Core_SMS_ServerType.Server_22_SMS, smsparacode = "C1" }));
                Assert.Equal(0, KBasicConfigTools.Us_Core_Upload_Set_Config_Save(new Us_Core_Upload_Set { upload_max_size = 5, msg_error_ext = "stored" }));
                Assert.NotNull(KBasicConfigTools.Us_Core_Email_Set_Config());
                Us_Core_SMS_Set sms = KBasicConfigTools.Us_Core_SMS_Set_Config();
                Assert.Equal((Us_Core_SMS_ServerType.Server_22_SMS, "C1"), (sms.servertype, sms.smsparacode));
                // On read, the upload config gets the default path and the library's own error
                // message, even though "stored" was saved.
                Us_Core_Upload_Set up = KBasicConfigTools.Us_Core_Upload_Set_Config();
                Assert.Equal((5, "/UsFile/upload/", KRC_Basic.UsUpload_msg_error_ext), (up.upload_max_size, up.upload_path, up.msg_error_ext));
                Assert.Equal("{}", Scalar("select sSACValue from TB_SysRunAddConfig where sSACID='UsK_EMail_Send_Server'"));
                Assert.Contains("C1", Scalar("select sSACValue from TB_SysRunAddConfig where sSACID='UsCore_SMS_Set_Config'"));
                Assert.Contains("\"upload_max_size\":5", Scalar("select sSACValue from TB_SysRunAddConfig where sSACID='UsCore_Upload_Set_Config'"));

                // Deleting the setup file, if it exists, exposes the fallback language zh_CN;
                // saving writes the file again and also copies soft_setup_date into TB_SysConfig.
                if (setupOrig != null) File.Delete(setupFile);
                Assert.Equal("zh_CN", KBasicConfigTools.Us_Core_Setup_Set_Config().soft_language);
                Assert.Equal(0, KBasicConfigTools.Us_Core_Setup_Set_Config_Save(new Us_Core_Setup_Set { soft_language = "en_US", soft_setup_date = "2024-01-02" }));
                Assert.Equal("en_US", KBasicConfigTools.Us_Core_Setup_Set_Config().soft_language);
                Assert.Equal("2024-01-02", Scalar("select sCValue from TB_SysConfig where sCKey='soft_setup_date'"));
            }
            finally
            {
                // Restores each key, then either rewrites the original file or removes the one the
                // test created.
                for (int i = 0; i < keys.Length; i++) Restore(keys[i], orig[i]);
                if (setupOrig == null) File.Delete(setupFile); else File.WriteAllText(setupFile, setupOrig);
            }
        }

        [Fact]
        public void BasicConfig_WebConfigsFillTheirDefaults()
        {
            TestDb.UseSqlite();
            JObject basicOrig = UsKSysConfigAddTools.GetConfig<JObject>(K.K_Web_Config_Basic);
            JObject settingOrig = UsKSysConfigAddTools.GetConfig<JObject>(K.K_Web_Config_Basic_Setting);
            try
            {
                // With the knowledge base opened and no logos set, a read fills both default logo
                // paths and the default answer; once only web_logo is set, the given logo is kept
                // and the answer stays null.
                UsKSysConfigAddTools.SetConfig(K.K_Web_Config_Basic, new K_Web_Config_Basic { web_kb_open = 1 });
                K_Web_Config_Basic b = KBasicConfigTools.KIOP_K_Web_Config_Config();
                Assert.Equal(("/UsFile/images/logo.png", "/UsFile/images/logo_white.png", KRC_Basic.WEB_KB_Default_Answer), (b.web_logo, b.web_logo_white, b.web_kb_html));
                UsKSysConfigAddTools.SetConfig(K.K_Web_Config_Basic, new K_Web_Config_Basic { web_logo = "/l.png" });
                b = KBasicConfigTools.KIOP_K_Web_Config_Config();
                Assert.Equal(("/l.png", null), (b.web_logo, b.web_kb_html));

                // A missing setting and a token lifetime of 0 both fall back to the cookie
                // lifetime constant; a positive value such as 5 is kept.
                Restore(K.K_Web_Config_Basic_Setting, null);
                Assert.Equal(_BasicEntity.UsCookiesEffectiveHours, KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config().page_login_token_hours);
                UsKSysConfigAddTools.SetConfig(K.K_Web_Config_Basic_Setting, new K_Web_Config_Basic_Setting { page_login_token_hours = 0 });
                Assert.Equal(_BasicEntity.UsCookiesEffectiveHours, KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config().page_login_token_hours);
                UsKSysConfigAddTools.SetConfig(K.K_Web_Config_Basic_Setting, new K_Web_Config_Basic_Setting { page_login_token_hours = 5 });
                Assert.Equal(5, KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config().page_login_token_hours);
            }
            finally
            {
                Restore(K.K_Web_Config_Basic, basicOrig);
                Restore(K.K_Web_Config_Basic_Setting, settingOrig);
            }
        }

        [Fact]
        public void OneConfig_SavesNewAndChangedKeysAndFillsObjects()
        {
            TestDb.UseSqlite();
            // The trigger logs each key updated in TB_SysConfig, so the test can tell which rows a
            // save rewrote.
            Exec("create table if not exists tcfg_updlog (k varchar(100)); delete from tcfg_updlog;"
                + "create trigger if not exists tcfg_upd after update on TB_SysConfig begin insert into tcfg_updlog values (new.sCKey); end;");
            try
            {
                // Saving an object stores one row per property, three keys here.
                Assert.Equal(0, UsKSysOneConfigTools.SysConfig_Save(new OneCfg { tcfg_one_name = "a", tcfg_one_count = 3, tcfg_one_note = "n" }).result);
                var list = new List<UsKSysConfigItem> { new UsKSysConfigItem { CKey = "tcfg_one_name", CValue = "a" }, new UsKSysConfigItem { CKey = "tcfg_one_count", CValue = "4" } };
                // Saving a list rewrites only changed values: name is still a and count goes from
                // 3 to 4, so only tcfg_one_count appears in the log and the row count stays 3. An
                // empty list fails with -1.
                Assert.Equal(0, UsKSysOneConfigTools.SysConfig_Save(list).result);
                Assert.Equal("tcfg_one_count", Scalar("select group_concat(k) from tcfg_updlog"));
                Assert.Equal("3", Scalar("select count(*) from TB_SysConfig where sCKey like 'tcfg_one_%'"));
                Assert.Equal(-1, UsKSysOneConfigTools.SysConfig_Save(new List<UsKSysConfigItem>()).result);

                // Reading fills properties from stored keys: the text 4 becomes the int 4, and the
                // given note x is replaced by n. tcfg_one_unset, absent from the table, keeps
                // "keep".
                OneCfgRead r = UsKSysOneConfigTools.SysConfig_Get(new OneCfgRead { tcfg_one_note = "x", tcfg_one_unset = "keep" });
                Assert.Equal(("a", 4, "n", "keep"), (r.tcfg_one_name, r.tcfg_one_count, r.tcfg_one_note, r.tcfg_one_unset));
            }
            finally
            {
                // Drops the trigger and the log table even when an assertion fails, so later saves
                // are no longer logged.
                Exec("drop trigger if exists tcfg_upd; drop table if exists tcfg_updlog;");
            }
        }

        [Fact]
        public void AiPrompt_InsertsUpdatesAndReadsThroughTheCache()
        {
            TestDb.UseSqlite();
            const string key = "TCfg_Prompt_A";
            // A missing prompt reads as null, both as text and as an object.
            Assert.Null(KAIPromptConfig.GetConfigString(key));
            Assert.Null(KAIPromptConfig.GetConfig<Item>(key));

            // The first save inserts a row with a fixed prompt type, the key as its name and the
            // text unaltered.
            Assert.Equal(0, KAIPromptConfig.SetConfig(key, "你是\"助手\"\n第二行"));
            Assert.Equal("通用|TCfg_Prompt_A|你是\"助手\"\n第二行", Scalar("select prompttype||'|'||promptname||'|'||promptcontent from tb_ai_prompt where promptid='TCfg_Prompt_A'"));
            string id = Scalar("select id from tb_ai_prompt where promptid='TCfg_Prompt_A'");

            // A lower-case key updates the same row (count 1, same id) and stores the object as
            // JSON; the direct change that follows is not seen, because reads come from the cache.
            Assert.Equal(0, KAIPromptConfig.SetConfig("tcfg_prompt_a", new Item { name = "p", n = 7 }));
            Assert.Equal("1|" + id, Scalar("select count(*)||'|'||max(id) from tb_ai_prompt where lower(promptid)='tcfg_prompt_a'"));
            Exec("update tb_ai_prompt set promptcontent='changed' where id=" + id);
            Assert.Equal(("p", 7), (KAIPromptConfig.GetConfig<Item>(key).name, KAIPromptConfig.GetConfig<Item>(key).n));

            // A missing prompt is not cached as a hit: a row added later is read.
            Assert.Null(KAIPromptConfig.GetConfigString("TCfg_Prompt_Late"));
            Exec("insert into tb_ai_prompt (promptid, promptcontent) values ('TCfg_Prompt_Late', 'later')");
            Assert.Equal("later", KAIPromptConfig.GetConfigString("TCfg_Prompt_Late"));
        }
    }
}
