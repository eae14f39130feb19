/*
 * Tests SMS sending through the cloud message platform, the SMS cache that picks the template code
 * and the provider, and the phone number check. Cloud tests start CloudMessageApp in-process on a
 * free loopback port and inspect its CloudMessageStore for logins and stored messages. Cache tests
 * keep SMS and web settings in the SQLite test database. Each one saves the old values first and
 * puts them back with RestoreConfig in finally, then disposes the SMS cache so that no provider
 * built from test settings remains.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CloudMessage;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>SMS and cloud messages (issue 9): KIMTAgentTools, SMSCacheTools, SMSDBTools.UsK_SMS_UserTelCheck.</summary>
    public class SmsTests
    {
        /// <summary>
        /// Form parameter for a form SMS: its properties are serialised into smspara, so name Li
        /// gives {"name":"Li"}.
        /// </summary>
        public class WelcomeForm : Us_Core_SMS_Send_V2_Form
        {
            public string name { get; set; }
        }

        static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener stops right away so the platform
            // app can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The cloud platform stand-in on 127.0.0.1 with the one account demo / pw.</summary>
        static (WebApplication app, string url, CloudMessageStore store) StartCloud()
        {
            string url = "http://127.0.0.1:" + FreePort();
            WebApplication app = CloudMessageApp.Start(url, "demo", "pw");
            // The store comes from the app's own services, so tests see exactly what the platform
            // received.
            return (app, url, app.Services.GetRequiredService<CloudMessageStore>());
        }

        static void Stop(WebApplication app)
        {
            // Blocks until the app has stopped and been disposed, so a send after Stop finds
            // nothing listening.
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>
        /// enable defaults to 1, and 0 marks the cloud account as switched off.
        /// </summary>
        static K_Web_Config_Basic Kweb(string url, string pwd = "pw", int enable = 1) =>
            new K_Web_Config_Basic { imt_server_enable = enable, cdb_http_baseurl = url, cdb_http_loginid = "demo", cdb_http_userpwd = pwd };

        /// <summary>
        /// A code-type SMS with template T1 and a JSON parameter, the form the platform store is
        /// checked against.
        /// </summary>
        static Us_Core_SMS_Send_V2 Send(string phone) =>
            new Us_Core_SMS_Send_V2 { phone = phone, smstype = UsSMSType.Code, smstemplatecode = "T1", smspara = "{\"code\":\"1234\"}" };

        /// <summary>Puts a TB_SysRunAddConfig row (and its cache entry) back as it was before the test.</summary>
        static void RestoreConfig(string key, string oldValue)
        {
            using (SqliteConnection conn = new SqliteConnection(TestDb.SqliteConn))
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                // An empty or missing old value deletes the row, and any other value is written
                // back over the test's value.
                cmd.CommandText = string.IsNullOrEmpty(oldValue) ? "DELETE FROM TB_SysRunAddConfig WHERE sSACID=$k"
                    : "UPDATE TB_SysRunAddConfig SET sSACValue=$v WHERE sSACID=$k";
                cmd.Parameters.AddWithValue("$k", key);
                // $v is bound for both commands, with null passed as DBNull.Value because the
                // parameter needs a database null value.
                cmd.Parameters.AddWithValue("$v", (object)oldValue ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
            // The cached copy is reset too, otherwise later reads would keep the test's value.
            RunAddConfigCache.CacheUpdate(key, oldValue);
        }

        [Fact]
        public void CloudSend_RefusedUnlessEnabled_LogsInAndPostsToThePlatform()
        {
            var (app, url, store) = StartCloud();
            try
            {
                // A disabled account is refused before any login, so the platform issues no token.
                APIResult r = KIMTAgentTools.KBasic_Send_PhoneMsg(Kweb(url, enable: 0), Send("13800000001"));
                Assert.Equal((-1, KRF_Tools.OBasic_CloudAccountNotEnabled), (r.result, r.msg));
                Assert.Empty(store.Tokens);

                r = KIMTAgentTools.KBasic_Send_PhoneMsg(Kweb(url), Send("13800000001"));
                // The platform's reply text is passed back as msg, and the Code type arrives as
                // smstype 1.
                Assert.Equal((0, "短信已提交"), (r.result, r.msg));
                SmsMessage m = Assert.Single(store.Messages);
                Assert.Equal(("13800000001", 1, "T1", "{\"code\":\"1234\"}"), (m.phone, m.smstype, m.smstemplatecode, m.smspara));
            }
            finally { Stop(app); }
        }

        [Fact]
        public void CloudSend_PassesLoginRefusalHttpStatusAndTransportErrorBack()
        {
            var (app, url, store) = StartCloud();
            try
            {
                // A wrong password gives -1 with the platform's refusal text.
                APIResult r = KIMTAgentTools.KBasic_Send_PhoneMsg(Kweb(url, "wrong"), Send("13800000001"));
                Assert.Equal((-1, "用户名或密码错误"), (r.result, r.msg));

                // A wrong path gives the HTTP status code as result, and nothing is stored.
                r = KIMTAgentTools.KBasic_Send_PhoneMsg(Kweb(url + "/none"), Send("13800000001"));
                Assert.Equal(404, r.result);
                Assert.Empty(store.Messages);
            }
            finally { Stop(app); }

            // Once the app has stopped the connection fails, and the transport error comes back as
            // -1 with a message.
            APIResult down = KIMTAgentTools.KBasic_Send_PhoneMsg(Kweb(url), Send("13800000001"));
            Assert.Equal(-1, down.result);
            Assert.False(string.IsNullOrEmpty(down.msg));
        }

        [Fact]
        public void SmsCache_TemplateCode_NeedsInstanceAndTemplate()
        {
            TestDb.UseSqlite();
            string oldSms = UsKSysConfigAddTools.GetConfigString(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config);
            try
            {
                // With no instance the template lookup returns -2.
                SMSCacheTools.DisposeInstance();
                APIResult r = SMSCacheTools.GetSmstemplateCode(UsSMSType.Code);
                Assert.Equal((-2, KRF_Tools.OBasic_AssignDataFirst), (r.result, r.msg));

                KBasicConfigTools.Us_Core_SMS_Set_Config_Save(new Us_Core_SMS_Set { smsparacode = "TPL_CODE" });
                // GetInstance loads the saved settings; only the code template is set, so Code
                // gives TPL_CODE and Form gives -3.
                SMSCacheTools.GetInstance();
                r = SMSCacheTools.GetSmstemplateCode(UsSMSType.Code);
                Assert.Equal((0, "TPL_CODE"), (r.result, r.msg));
                r = SMSCacheTools.GetSmstemplateCode(UsSMSType.Form);
                Assert.Equal((-3, KRF_Tools.OBasic_NoSMSTemplate), (r.result, r.msg));
            }
            finally
            {
                RestoreConfig(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config, oldSms);
                SMSCacheTools.DisposeInstance();
            }
        }

        [Fact]
        public void SmsCache_SendCodeAndForm_ThroughProviderOrCloudPlatform()
        {
            TestDb.UseSqlite();
            string oldSms = UsKSysConfigAddTools.GetConfigString(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config);
            string oldWeb = UsKSysConfigAddTools.GetConfigString(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic);
            var (app, url, store) = StartCloud();
            try
            {
                KBasicConfigTools.Us_Core_SMS_Set_Config_Save(new Us_Core_SMS_Set { smsparacode = "TPL_CODE" });
                // Disposing makes the next send build a new provider from the settings just saved.
                SMSCacheTools.DisposeInstance();
                // The first send after a dispose makes the provider itself.
                APIResult r = SMSCacheTools.UsK_SendMsg_Code("13800000002", UsSMSType.Code, "4321");
                // Returns the provider that the send above created.
                var sms = SMSCacheTools.GetInstance();
                Assert.Equal(0, r.result);
                // SentList records what the provider sent; the code 4321 becomes {"code":"4321"}
                // and the template comes from smsparacode.
                Us_Core_SMS_Send_V2 s = Assert.Single(sms.SentList);
                Assert.Equal(("13800000002", UsSMSType.Code, "TPL_CODE", "{\"code\":\"4321\"}"), (s.phone, s.smstype, s.smstemplatecode, s.smspara));

                // No form template: refused before the provider.
                r = SMSCacheTools.UsK_SendMsg_Form("13800000002", new WelcomeForm { name = "Li" });
                Assert.Equal(-3, r.result);
                Assert.Single(sms.SentList);

                KBasicConfigTools.Us_Core_SMS_Set_Config_Save(new Us_Core_SMS_Set { smsparaform = "TPL_FORM" });
                // A new instance reads the form template and starts with an empty SentList, so
                // Single sees only the next send.
                SMSCacheTools.DisposeInstance();
                sms = SMSCacheTools.GetInstance();
                Assert.Equal(0, SMSCacheTools.UsK_SendMsg_Form("13800000003", new WelcomeForm { name = "Li" }).result);
                s = Assert.Single(sms.SentList);
                Assert.Equal(("13800000003", UsSMSType.Form, "TPL_FORM", "{\"name\":\"Li\"}"), (s.phone, s.smstype, s.smstemplatecode, s.smspara));

                // Server_22_SMS: the message goes to the cloud platform named in the web settings instead.
                UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic, Kweb(url));
                // Server_22_SMS makes the cache send through the cloud platform named by
                // cdb_http_baseurl in the web settings.
                KBasicConfigTools.Us_Core_SMS_Set_Config_Save(new Us_Core_SMS_Set { servertype = Us_Core_SMS_ServerType.Server_22_SMS });
                SMSCacheTools.DisposeInstance();
                sms = SMSCacheTools.GetInstance();
                r = SMSCacheTools.UsK_SendMsg_Code("13800000004", UsSMSType.Code, "9876");
                Assert.Equal((0, "短信已提交"), (r.result, r.msg));
                // Nothing goes through the provider: SentList stays empty and the platform stores
                // the message.
                Assert.Empty(sms.SentList);
                SmsMessage m = Assert.Single(store.Messages);
                Assert.Equal(("13800000004", 1, "{\"code\":\"9876\"}"), (m.phone, m.smstype, m.smspara));
            }
            finally
            {
                // The app stops before the settings are restored, and the cache is disposed last
                // so it does not keep a provider built from test settings.
                Stop(app);
                RestoreConfig(N_TFlow_Code.KSoft_SPKEY.UsCore_SMS_Set_Config, oldSms);
                RestoreConfig(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic, oldWeb);
                SMSCacheTools.DisposeInstance();
            }
        }

        [Fact]
        public void UserTelCheck_WantsElevenCharacters()
        {
            TestDb.UseSqlite();
            // The bad result is read only after a good call, which shows that each call returns
            // its own result object.
            APIResult bad = SMSDBTools.UsK_SMS_UserTelCheck("1380000000");
            Assert.Equal(0, SMSDBTools.UsK_SMS_UserTelCheck("13800000000").result);
            Assert.Equal(-1, bad.result); // each call has its own result
            // Ten and twelve digits, empty and null all fail with the same code and message.
            foreach (string tel in new[] { "1380000000", "138000000001", "", null })
            {
                APIResult r = SMSDBTools.UsK_SMS_UserTelCheck(tel);
                Assert.Equal((-1, KRF_Tools.OBasic_InvalidPhoneNumber), (r.result, r.msg));
            }
        }
    }
}
