/*
 * Copies values between an object's public instance properties and a string-keyed dictionary by
 * reflection. UsK_Get_EntityToDictionary_OneConfig reads the properties into a dictionary, and
 * UsK_DictionaryToEntity writes them back. It matches keys without regard to case and converts
 * each value through UsKObjTools.PropertyInfo_SetValue, so text values can be read back into typed
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 实体与字典之间的转换
    /// </summary>
    public class UsKReflectionTools
    {
        /// <summary>
        /// 实体的公共可读属性变成字典，键为属性名。
        /// isSimpleOnly：只取简单类型（字符串、数字、bool、日期、枚举及其可空类型）的属性，即 UsK_DictionaryToEntity 能从文本读回的；
        /// isLowerKey：键用小写；isRead：只要键，值都为 null（用于按键读取配置）。
        /// </summary>
        public static Dictionary<string, object> UsK_Get_EntityToDictionary_OneConfig(object entity, bool isSimpleOnly = false, bool isLowerKey = false, bool isRead = false)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (entity == null)
            {
                // A null entity gives an empty dictionary rather than null, so the result can
                // always be enumerated.
                return dict;
            }
            foreach (PropertyInfo p in entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because GetValue without index arguments would throw on
                // them.
                if (!p.CanRead || p.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (isSimpleOnly && !IsSimpleType(p.PropertyType))
                {
                    continue;
                }
                // ToLower uses the current culture; two properties that differ only in case map to
                // one key, and only one of their values survives.
                string sKey = isLowerKey ? p.Name.ToLower() : p.Name;
                dict[sKey] = isRead ? null : p.GetValue(entity);
            }
            return dict;
        }

        /// <summary>
        /// 字典的值赋给实体的同名属性（属性名不分大小写），值转换为属性的类型。
        /// isThrow：为 false 时不能转换的值被跳过，属性保留原值；为 true 时抛出异常。
        /// </summary>
        public static object UsK_DictionaryToEntity(Dictionary<string, object> dict, object entity, bool isThrow = false)
        {
            // If either argument is null, the entity comes back unchanged, which may be null.
            if (dict == null || entity == null)
            {
                return entity;
            }
            // Keys are folded to lower case first, so if the dictionary has both "Name" and
            // "name", only one of their values is kept.
            Dictionary<string, object> lower = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kv in dict)
            {
                lower[kv.Key.ToLower()] = kv.Value;
            }
            foreach (PropertyInfo p in entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                // A property with no key keeps its value; a key whose value is null still assigns,
                // giving null or the type's default, such as 0 for int.
                if (!lower.TryGetValue(p.Name.ToLower(), out object value))
                {
                    continue;
                }
                try
                {
                    UsKObjTools.PropertyInfo_SetValue(entity, p, value);
                }
                catch (Exception)
                {
                    // Without isThrow, a failed conversion leaves that property as it was and the
                    // loop continues; with it, the properties handled before the failure are
                    // already set.
                    if (isThrow)
                    {
                        throw;
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Nullable is unwrapped first, so int? counts as int; IsPrimitive covers char and the
        /// sized integer and floating types, while Guid and TimeSpan are not counted.
        /// </summary>
        private static bool IsSimpleType(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
        }
    }
}
