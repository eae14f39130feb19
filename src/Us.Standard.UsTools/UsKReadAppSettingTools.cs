/*
 * Deserializes appsettings.json from the program folder into UsAppSetting with Json.NET; a missing
 * file throws FileNotFoundException, and a file holding only null gives null.
 */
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
        public static UsAppSetting ReadSetting()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            return JsonConvert.DeserializeObject<UsAppSetting>(File.ReadAllText(path));
        }
    }
}
