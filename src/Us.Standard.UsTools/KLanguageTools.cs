/*
 * Loads type T from a JSON language file in the folder of the current default language, reading
 * and deserializing it again on every call.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 读取语言文件
    /// </summary>
    public class KLanguageTools
    {
        /// <summary>
        /// 读取当前默认语言的 Language/&lt;语言&gt;/&lt;T 类名&gt;.json
        /// </summary>
        public static T KRead_Language<T>()
        {
            KLanguage_Type type = KLanguageSet.GetInstance().DefaultLanguage;
            // zh_CN maps to Language/zh-CN/<T's class name>.json under the application base
            // directory; a missing file makes File.ReadAllText throw.
            string path = Path.Combine(AppContext.BaseDirectory, "Language", type.ToString().Replace('_', '-'), typeof(T).Name + ".json");

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8));
        }
    }
}
