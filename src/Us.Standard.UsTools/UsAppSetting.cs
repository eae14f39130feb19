/*
 * Defines the shape of the application settings: the database choice with one connection string
 * per engine, and MQTT connections for the server process and for the browser, each with host,
 * account and client key details. These are plain properties with no logic, and nested sections
 * start as new instances, so a newly made UsAppSetting has no null sections.
 */
using System.Collections.Generic;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 设置文件 appsettings.json 的内容（UsKReadAppSettingTools.ReadSetting 读出）
    /// </summary>
    public class UsAppSetting
    {
        /// <summary>数据库设置</summary>
        public APP_DBConfig DBConfig { get; set; } = new APP_DBConfig();

        /// <summary>MQTT 设置：IBase 服务端、Web 浏览器端</summary>
        public KIOP_MQTTConfig MQTT_Config { get; set; } = new KIOP_MQTTConfig();
    }

    /// <summary>
    /// 数据库设置：DBType 为 UsDBType 的数值（文本），每种数据库一个连接串
    /// </summary>
    public class APP_DBConfig
    {
        /// <summary>
        /// Has no initializer, so it stays null when it is never set.
        /// </summary>
        public string DBType { get; set; }

        public string UsConnStringMsSQL { get; set; }

        public string UsConnStringMySQL { get; set; }

        public string ConnString_Sqlite { get; set; }

        public string ConnString_PostgreSQL { get; set; }

        public string ConnString_Oracle { get; set; }

        public string ConnString_Kdbndp { get; set; }

        public string ConnString_Dm { get; set; }

        public string ConnString_HG { get; set; }

        public string ConnString_Odbc { get; set; }
    }

    /// <summary>
    /// 一个 MQTT 连接的设置
    /// </summary>
    public class MQTTConfigItem
    {
        /// <summary>
        /// Both parts start as new objects, so a newly made item can be read without null checks on
        /// its sections.
        /// </summary>
        public MQTTConnectionItem connection { get; set; } = new MQTTConnectionItem();

        public MQTTKeyItem mqtt_key { get; set; } = new MQTTKeyItem();
    }

    /// <summary>
    /// MQTT 服务器地址与帐号
    /// </summary>
    public class MQTTConnectionItem
    {
        public string HostName { get; set; }

        /// <summary>端口（IBase 为 TCP 端口，Web 为 WebSocket 端口）</summary>
        public int Port { get; set; }

        public int PortHttps { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>1：浏览器直接使用 HostName:Port，不带帐号</summary>
        public int mqtt_server_run_type { get; set; }

        public string wsurl { get; set; }

        public string wsurl_self { get; set; }
    }

    /// <summary>
    /// MQTT 客户端标识与订阅主题；{UsKDate9Num_Ex} 在启动时换成本进程的编号
    /// </summary>
    public class MQTTKeyItem
    {
        public string MQConnName { get; set; }

        /// <summary>客户端标识</summary>
        public string MQueuesName { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<string> TopicList { get; set; } = new List<string>();
    }
}
