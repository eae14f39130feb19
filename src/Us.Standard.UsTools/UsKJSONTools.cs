/*
 * Wraps Newtonsoft.Json. SerializeObject and SerializeObjectV3 both forward to SerializeObjectV2,
 * which builds new settings from its flags on each call. Lower-casing uses one shared resolver
 * instance, so the contracts Newtonsoft caches per resolver are built once.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// JSON 工具（Newtonsoft.Json）。各方法的开关含义一致：
    /// isDateFormat：日期写成 sDateFormat（默认 yyyy-MM-dd HH:mm:ss），否则为 ISO 8601；
    /// isIgnoreNull：不输出值为 null 的属性；isLowerCase：属性名全部小写。输出都不缩进。
    /// </summary>
    public class UsKJSONTools
    {
        /// <summary>默认的日期格式</summary>
        private const string DefaultDateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// JSON 文本转为 T
        /// </summary>
        public static T DeserializeObject<T>(string sJson)
        {
            return JsonConvert.DeserializeObject<T>(sJson);
        }

        /// <summary>
        /// 序列化；isDateFormat 见类说明
        /// </summary>
        public static string SerializeObject(object obj, bool isDateFormat = false)
        {
            // No null or case option here, so nulls are written and names keep their casing.
            return SerializeObjectV2(obj, isDateFormat);
        }

        /// <summary>
        /// 序列化；开关见类说明，sDateFormat 为 isDateFormat 时使用的日期格式
        /// </summary>
        public static string SerializeObjectV2(object obj, bool isDateFormat = false, bool isIgnoreNull = false, bool isLowerCase = false, string sDateFormat = DefaultDateFormat)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            if (isDateFormat)
            {
                // Applies to DateTime values; with the default format they are written as
                // "yyyy-MM-dd HH:mm:ss" text with no time zone.
                settings.DateFormatString = sDateFormat;
            }
            if (isIgnoreNull)
            {
                settings.NullValueHandling = NullValueHandling.Ignore;
            }
            if (isLowerCase)
            {
                settings.ContractResolver = LowerCase;
            }
            // Formatting.None writes everything on one line.
            return JsonConvert.SerializeObject(obj, Formatting.None, settings);
        }

        /// <summary>
        /// 序列化；开关见类说明
        /// </summary>
        public static string SerializeObjectV3(object obj, bool isDateFormat = false, bool isIgnoreNull = false, bool isLowerCase = false)
        {
            // Always uses the default date format when isDateFormat is true.
            return SerializeObjectV2(obj, isDateFormat, isIgnoreNull, isLowerCase);
        }

        /// <summary>
        /// DefaultContractResolver caches each type's contract, so sharing one instance avoids
        /// rebuilding contracts on every call.
        /// </summary>
        private static readonly LowerCaseContractResolver LowerCase = new LowerCaseContractResolver();

        private class LowerCaseContractResolver : DefaultContractResolver
        {
            protected override string ResolvePropertyName(string propertyName)
            {
                // "UserName" becomes "username"; by default dictionary keys also pass through this
                // method.
                return propertyName.ToLowerInvariant();
            }
        }
    }
}
