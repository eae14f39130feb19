/*
 * Converts a loosely typed value, such as text, DBNull or a Json.NET token, to a property's
 * declared type and assigns it through reflection. PropertyInfo_SetValue relies on ChangeType,
 * which tries its cases in a fixed order and lets any parse or cast error escape to the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Reflection;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 对象赋值工具
    /// </summary>
    public class UsKObjTools
    {
        /// <summary>
        /// 把 value 转成属性的类型后赋给 entity 的属性；不能转换时抛出异常
        /// </summary>
        public static void PropertyInfo_SetValue(object entity, PropertyInfo p, object value)
        {
            p.SetValue(entity, ChangeType(value, p.PropertyType));
        }

        /// <summary>
        /// 转换为 t 类型：null/DBNull 得 default；空文本对非字符串的可空类型得 null；
        /// 枚举接受名称或数字；bool 接受 1/0/true/false；JToken（JSON 对象/数组）按 t 整体转换。
        /// 不能转换时抛出异常。
        /// </summary>
        private static object ChangeType(object value, Type t)
        {
            Type u = Nullable.GetUnderlyingType(t);
            // Reference types count as nullable here; for a non-nullable value type, null gives
            // its default, such as 0 for int.
            bool isNullable = u != null || !t.IsValueType;
            Type target = u ?? t;
            if (value == null || value is DBNull)
            {
                return isNullable ? null : Activator.CreateInstance(t);
            }
            // A value already of the target type passes through untouched, so text going to a
            // string property is neither trimmed nor turned into null.
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(string))
            {
                // A JToken becomes compact JSON text; anything else is formatted with the
                // invariant culture, so 1.5 gives "1.5" on every machine.
                return value is JToken jt ? jt.ToString(Formatting.None) : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is JToken token)
            {
                // The token is converted with t itself, not the underlying type, so Json.NET also
                // handles nullable wrappers, arrays and objects.
                return token.ToObject(t);
            }
            string s = value as string;
            if (s != null)
            {
                // Trimming applies to all later cases, so " 5 " still reads as 5; blank text for a
                // non-nullable target falls through to a parse that throws.
                s = s.Trim();
                if (s.Length == 0 && isNullable)
                {
                    return null;
                }
            }
            if (target.IsEnum)
            {
                if (s != null)
                {
                    // The match ignores case, and Enum.Parse also accepts digit text, so "2" and a
                    // member name both work.
                    return Enum.Parse(target, s, true);
                }
                // A non-text value, such as an int or long from a database, is taken as the enum's
                // numeric value.
                return Enum.ToObject(target, value);
            }
            if (target == typeof(bool) && s != null)
            {
                // "1" and "0" are checked first because bool.Parse accepts only true or false, in
                // any case, so "yes" throws.
                if (s == "1") return true;
                if (s == "0") return false;
                return bool.Parse(s);
            }
            if (target == typeof(DateTime) && s != null)
            {
                DateTime d;
                // The invariant parse runs only when the current culture fails, and it throws if
                // it fails too.
                if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                {
                    return d;
                }
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            }
            // All remaining cases use IConvertible with the invariant culture, so "1.5" becomes
            // 1.5m for decimal; a value that is not IConvertible throws InvalidCastException.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
