using System;
using System.IO;
using Newtonsoft.Json;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 读取设置文件：程序目录（AppContext.BaseDirectory）下的 appsettings.json，每次调用都重新读取
    /// </summary>
    public class UsKReadAppSettingTools
    {
        public const string SettingFileName = "appsettings.json";

        /// <summary>
        /// 读取设置；没有设置文件时返回空设置（DBType 为空即 Unknown）
        /// </summary>
        public static UsAppSetting ReadSetting()
        {
            string path = Path.Combine(AppContext.BaseDirectory, SettingFileName);
            if (!File.Exists(path))
            {
                return new UsAppSetting();
            }
            UsAppSetting setting = JsonConvert.DeserializeObject<UsAppSetting>(File.ReadAllText(path)) ?? new UsAppSetting();
            setting.DBConfig = setting.DBConfig ?? new APP_DBConfig();
            setting.MQTT_Config = setting.MQTT_Config ?? new KIOP_MQTTConfig();
            return setting;
        }
    }
}
