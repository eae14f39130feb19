/*
 * Tests the MQTT client cache against an MQTTnet broker started inside the test, the browser MQTT
 * connection built from settings and web config, language switching and the e-mail sender cache.
 * MQTT settings are kept in appsettings.json in the output folder. Each test that edits them does
 * so through EditMqtt and puts the old node back with RestoreMqtt in finally, since ReadConfig and
 * later tests read the same file. Ports come from FreePort, which asks the OS for an unused
 * loopback port.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MQTTnet.Server;
using Newtonsoft.Json.Linq;
using Us.Core.Entity;
using Us.Core.Ext.MQTT;
using Us.Core.FrameWork.ElmeLin;
using Us.Standard.UsTools;
using Xunit;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    public class MqttLanguageTests
    {
        /// <summary>Edits MQTT_Config in the settings file; returns the old node for RestoreMqtt.</summary>
        private static JToken EditMqtt(Action<JToken> edit)
        {
            // Edits the settings file beside the test binaries, the file whose content ReadConfig
            // returns in the tests below.
            string path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            JObject settings = JObject.Parse(File.ReadAllText(path));
            // DeepClone detaches the old node, so it keeps its content after the edit.
            JToken old = settings["MQTT_Config"].DeepClone();
            edit(settings["MQTT_Config"]);
            // Rewrites the whole file; the other sections are written back as they were parsed.
            File.WriteAllText(path, settings.ToString());
            return old;
        }

        /// <summary>
        /// Reparses the file and swaps the whole MQTT_Config node for the saved one; the clone this
        /// edit returns is not needed.
        /// </summary>
        private static void RestoreMqtt(JToken old) => EditMqtt(m => m.Replace(old));

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port; the listener stops at once so a broker can
            // take the port or it stays closed.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // KMQTTCacheTools is a process-wide singleton: this is the only test that calls GetInstance.
        [Fact]
        public async Task MqttCache_StartsOneClientThatSubscribesTheTopicsWithTheRunSuffix()
        {
            int port = FreePort();
            var factory = new MqttServerFactory();
            // IPAddress.None turns off the IPv6 endpoint, so the broker listens only on the IPv4
            // loopback the client is pointed at.
            var options = factory.CreateServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                .WithDefaultEndpointPort(port).Build();
            using MqttServer server = factory.CreateMqttServer(options);
            string clientId = null, user = null, pass = null;
            var subs = new ConcurrentQueue<(string client, string topic)>();
            // The handlers record the client id, the credentials and every subscription;
            // subscriptions can arrive on the broker's threads, hence the concurrent queue.
            server.ValidatingConnectionAsync += e => { clientId = e.ClientId; user = e.UserName; pass = e.Password; return Task.CompletedTask; };
            server.ClientSubscribedTopicAsync += e => { subs.Enqueue((e.ClientId, e.TopicFilter.Topic)); return Task.CompletedTask; };
            await server.StartAsync();
            JToken old = EditMqtt(m =>
            {
                m["IBase"]["connection"]["HostName"] = "127.0.0.1";
                m["IBase"]["connection"]["Port"] = port;
                m["IBase"]["connection"]["UserName"] = "mq_user";
                m["IBase"]["connection"]["Password"] = "mq_pwd";
                m["IBase"]["mqtt_key"]["MQueuesName"] = "kiop_ibase_{UsKDate9Num_Ex}";
                // one topic of the three fixed ones is already in the settings: it must not be subscribed twice
                m["IBase"]["mqtt_key"]["TopicList"] = new JArray("app/{UsKDate9Num_Ex}/cmd", K_Const_MQTT.MQTT_KAFKA);
            });
            try
            {
                // The first GetInstance starts the client, and later calls return that same
                // object.
                KMQTTTools client = KMQTTCacheTools.GetInstance();
                Assert.Same(client, KMQTTCacheTools.GetInstance());
                // Subscriptions arrive asynchronously, so the test waits up to 50 times 100 ms for
                // the four expected ones.
                for (int i = 0; i < 50 && subs.Count < 4; i++) await Task.Delay(100);

                // The placeholder becomes N_ followed by 17 digits, and that same run text appears
                // in every topic that uses the placeholder.
                Assert.Matches(@"^kiop_ibase_N_\d{17}$", clientId);
                string run = clientId.Substring("kiop_ibase_".Length);
                Assert.Equal(("mq_user", "mq_pwd"), (user, pass));
                // In ordinal order: the configured topic with the run text, then the three fixed
                // topics, one of which carries the run text. kiop/kafka appears once although it
                // is both listed and fixed.
                Assert.Equal(new[] { "app/" + run + "/cmd", "kiop/aiask/" + run, "kiop/kafka", "kiop/zztask" },
                    subs.Select(s => s.topic).OrderBy(t => t, StringComparer.Ordinal));
                Assert.All(subs, s => Assert.Equal(clientId, s.client));

                // ReadConfig gives the settings as stored, not the run's altered copy.
                KIOP_MQTTConfig cfg = KMQTTCacheTools.ReadConfig();
                Assert.Equal("kiop_ibase_{UsKDate9Num_Ex}", cfg.IBase.mqtt_key.MQueuesName);
                // Still only the two listed topics; the fixed topics are not written back into the
                // settings.
                Assert.Equal(2, cfg.IBase.mqtt_key.TopicList.Count);
            }
            finally
            {
                RestoreMqtt(old);
                await server.StopAsync();
            }
        }

        [Fact]
        public void MqttClient_StartReportsABrokerThatCannotBeReached()
        {
            var item = new MQTTConfigItem();
            item.connection.HostName = "127.0.0.1";
            // The port from FreePort has no listener, so the connection is refused.
            item.connection.Port = FreePort();
            item.mqtt_key.MQueuesName = "kiop_probe";
            item.mqtt_key.TopicList.Add("kiop/kafka");

            // Start reports the failed connection as result 1 with a message rather than throwing.
            APIResult r = new KMQTTTools().Start(item);
            Assert.Equal(1, r.result);
            Assert.False(string.IsNullOrEmpty(r.msg));
        }

        [Fact]
        public void UserConnMqtt_BuildsTheWebConnectionFromSettingsAndWebConfig()
        {
            // The web config below is stored in the SQLite test database.
            TestDb.UseSqlite();
            JToken old = EditMqtt(m =>
            {
                m["Web"]["connection"]["UserName"] = "web_user";
                m["Web"]["connection"]["Password"] = "web_pwd";
                m["Web"]["mqtt_key"]["MQueuesName"] = "kiop_web_q";
            });
            try
            {
                var web = new K_Web_Config_Basic { mqtt_serverip = "10.1.2.3", mqtt_server_port = 8083, mqtt_server_port_https = 8084 };
                Assert.Equal(0, UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic, web));
                MQTTConfigItem u = KControlTools.KC_UserConnMqtt_Para();
                // Host and ports come from the web config; run type stays 0 unless set.
                Assert.Equal(("10.1.2.3", 8083, 8084, 0), (u.connection.HostName, u.connection.Port, u.connection.PortHttps, u.connection.mqtt_server_run_type));
                // With run type 0 the browser URL uses wss with the HTTPS port, and wsurl_self
                // uses ws with the plain port.
                Assert.Equal(("wss://10.1.2.3:8084", "ws://10.1.2.3:8083"), (u.connection.wsurl, u.connection.wsurl_self));
                Assert.Equal(("web_user", "web_pwd", "kiop_web_q"), (u.connection.UserName, u.connection.Password, u.mqtt_key.MQueuesName));

                // run type 1: the browser uses host:port as given, without user and password
                web.mqtt_server_run_type = 1;
                Assert.Equal(0, UsKSysConfigAddTools.SetConfig(N_TFlow_Code.KSoft_SPKEY.K_Web_Config_Basic, web));
                u = KControlTools.KC_UserConnMqtt_Para();
                Assert.Equal(("10.1.2.3:8083", "10.1.2.3:8083"), (u.connection.wsurl, u.connection.wsurl_self));
                Assert.Equal(("", ""), (u.connection.UserName, u.connection.Password));
                // the settings themselves are not changed
                Assert.Equal("web_user", KMQTTCacheTools.ReadConfig().Web.connection.UserName);
            }
            finally
            {
                RestoreMqtt(old);
            }
        }

        [Fact]
        public void I18N_SystemInitCopiesLabels_AndASyncEventSwitchesLaterReads()
        {
            string setupFile = Path.Combine(UsKCoreConfig.ConfigFolder, "UsCore_Setup_Set_Parameter.json");
            string saved = File.Exists(setupFile) ? File.ReadAllText(setupFile) : null;
            try
            {
                // Copies the English labels into UsConst and sets the language that I18N() reads.
                K_I18N_BasicTools.SystemInit(KLanguage_Type.en_US);
                Assert.Equal(("Add", "Not implemented"), (UsConst.sHTMLAddstr, UsConst.sHTMLUnrealizedstr));
                Assert.Equal("Edit", K_I18N_BasicTools.I18N().common.HTML_Edit);

                // SystemInit() takes the language from the setup settings
                UsKCoreConfig.UsSaveConfig(new Us_Core_Setup_Set { soft_language = "zh_CN" }, "UsCore_Setup_Set_Parameter");
                K_I18N_BasicTools.SystemInit();
                Assert.Equal(("添加", "功能未实现"), (UsConst.sHTMLAddstr, UsConst.sHTMLUnrealizedstr));
                Assert.Equal("编辑", K_I18N_BasicTools.I18N().common.HTML_Edit);

                // a language change elsewhere reaches later reads; the copied labels stay
                KLanguageSet.GetInstance().SetDefalutLanguage(KLanguage_Type.en_US);
                Assert.Equal("Edit", K_I18N_BasicTools.I18N().common.HTML_Edit);
                Assert.Equal("添加", UsConst.sHTMLAddstr);

                // a setup language that names no KLanguage_Type is refused
                UsKCoreConfig.UsSaveConfig(new Us_Core_Setup_Set { soft_language = "fr_FR" }, "UsCore_Setup_Set_Parameter");
                // ThrowsAny also accepts exceptions derived from ArgumentException.
                Assert.ThrowsAny<ArgumentException>(() => K_I18N_BasicTools.SystemInit());
            }
            finally
            {
                // Puts the setup file back, or removes it if it did not exist, then resets to
                // zh_CN so later tests start from Chinese labels.
                if (saved == null) File.Delete(setupFile); else File.WriteAllText(setupFile, saved);
                K_I18N_BasicTools.SystemInit(KLanguage_Type.zh_CN);
            }
        }

        [Fact]
        public void EmailCache_SharesOneSenderUntilDisposed()
        {
            var a = EmailCacheTools.GetInstance();
            Assert.NotNull(a);
            Assert.Same(a, EmailCacheTools.GetInstance());
            // DisposeInstance drops the cached sender; the next GetInstance builds a new one.
            EmailCacheTools.DisposeInstance();
            var b = EmailCacheTools.GetInstance();
            Assert.NotNull(b);
            Assert.NotSame(a, b);
        }
    }
}
