/*
 * Per-key JSON settings stored as UsConfig/<key>.json under the application base directory. One
 * static lock covers existence checks, reads and writes, so a reader never meets a file this
 * process is halfway through writing; Newtonsoft.Json parsing and formatting run outside the lock.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 核心配置文件：每个键一个 JSON 文件，放在程序目录下的 UsConfig 文件夹
    /// </summary>
    public class UsKCoreConfig
    {
        private static readonly object lockobj = new object();

        /// <summary>
        /// 配置文件所在的文件夹
        /// </summary>
        public static string ConfigFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "UsConfig"); }
        }

        private static string ConfigFile(string sKey)
        {
            // sKey is used as the file name directly, e.g. "DBConfig" maps to
            // UsConfig/DBConfig.json.
            return Path.Combine(ConfigFolder, sKey + ".json");
        }

        /// <summary>
        /// 读取配置；文件不存在时返回 default(T)
        /// </summary>
        public static T UsGetConfig<T>(string sKey)
        {
            string sFile = ConfigFile(sKey);
            string sJson;
            lock (lockobj)
            {
                if (!File.Exists(sFile))
                {
                    return default(T);
                }
                sJson = File.ReadAllText(sFile, Encoding.UTF8);
            }
            // Malformed JSON throws here instead of giving default.
            return JsonConvert.DeserializeObject<T>(sJson);
        }

        /// <summary>
        /// 保存配置，返回 0 成功，-1 失败
        /// </summary>
        public static int UsSaveConfig(object obj, string sKey)
        {
            // Serialization is outside the try, so its exceptions reach the caller rather than
            // becoming -1.
            string sJson = JsonConvert.SerializeObject(obj, Formatting.Indented);
            try
            {
                lock (lockobj)
                {
                    // The folder is created on the first save; only IO and permission errors are
                    // turned into -1.
                    Directory.CreateDirectory(ConfigFolder);
                    // Written as UTF-8 without a byte order mark.
                    File.WriteAllText(ConfigFile(sKey), sJson, new UTF8Encoding(false));
                }
                return 0;
            }
            catch (IOException)
            {
                return -1;
            }
            catch (UnauthorizedAccessException)
            {
                return -1;
            }
        }
    }
}
