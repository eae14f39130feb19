/*
 * Turns an incoming ASP.NET Core request into a dictionary with lowercase keys, then copies that
 * dictionary onto an entity's writable properties by name. UserMVCToolsGetJson reads either form
 * fields or a JSON body and also fills the paging sort fields; the two DictToEntity wrappers then
 * consume its output. They differ only in whether JSON objects and arrays are converted to the
 * property type or kept as raw text. Failures are logged and swallowed, so callers get a
 * dictionary or the entity back.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// MVC 请求报文（JSON）的读取与转换
    /// </summary>
    public class UsJSONTools
    {
        /// <summary>
        /// 序列化（同 UsKJSONTools.SerializeObject，不带开关）
        /// </summary>
        public static string SerializeObject(object obj)
        {
            return UsKJSONTools.SerializeObject(obj);
        }

        /// <summary>
        /// 读取请求的报文：JSON 对象正文（或表单字段）变成字典，键为小写的名称；
        /// 简单值为 .NET 值，对象/数组为 JToken。正文原文放入 USJsonStr。
        /// 字典中的 orderkey / order 写入 pPage.sKeyID / sOrder（只接受字母、数字、'_'、'.' 组成的字段名，asc / desc）。
        /// IsReceiveLog 为 true 时正文写入调试日志。不能解析时返回空字典，不抛出。
        /// </summary>
        public static Dictionary<string, object> UserMVCToolsGetJson(HttpRequest request, PaginationPage pPage, ref string USJsonStr, bool IsReceiveLog)
        {
            // Created before the try so that a parse failure still leaves an empty dictionary for
            // the order lookups and the return below.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            try
            {
                if (request.HasFormContentType)
                {
                    foreach (var kv in request.Form)
                    {
                        // Form values become strings; a field with several values is joined by
                        // StringValues.ToString into one comma-separated text.
                        dict[kv.Key.ToLower()] = kv.Value.ToString();
                    }
                    USJsonStr = UsKJSONTools.SerializeObject(dict);
                }
                else
                {
                    USJsonStr = ReadBody(request);
                    if (!string.IsNullOrWhiteSpace(USJsonStr))
                    {
                        // ISO 8601 日期文本保持为文本（JToken.Parse 会把它变成 DateTime，赋给字符串属性时格式就变了）
                        JToken root = JsonConvert.DeserializeObject<JToken>(USJsonStr, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                        if (root is JObject jo)
                        {
                            foreach (JProperty jp in jo.Properties())
                            {
                                // Keys are lowercased so DictToEntity can match property names
                                // without regard to case; if two JSON names differ only by case,
                                // the later one wins. Only a top-level object fills the
                                // dictionary; an array or scalar root leaves it empty.
                                dict[jp.Name.ToLower()] = jp.Value is JValue jv ? jv.Value : jp.Value;
                            }
                        }
                    }
                }
                if (IsReceiveLog && !string.IsNullOrEmpty(USJsonStr))
                {
                    UsKLogTools.D(request.Path.ToString() + " " + USJsonStr);
                }
            }
            catch (Exception ex)
            {
                UsKLogTools.E("UserMVCToolsGetJson " + request.Path.ToString(), ex);
            }
            // Runs after the try, so sort settings are still read from whatever was collected
            // before a failure.
            string sKey = GetString(dict, "orderkey");
            // The character check keeps the key a plain field name. For example, "t.sName" is
            // accepted, while "sName desc" fails on the space and leaves sKeyID unchanged.
            if (!string.IsNullOrEmpty(sKey) && IsOrderKeyName(sKey))
            {
                pPage.sKeyID = sKey;
            }
            // The value is trimmed and lowercased, so " DESC " becomes "desc"; anything other than
            // asc or desc leaves sOrder as it was.
            string sOrder = GetString(dict, "order").Trim().ToLower();
            if (sOrder == "asc" || sOrder == "desc")
            {
                pPage.sOrder = sOrder;
            }
            return dict;
        }

        /// <summary>
        /// 字典的简单值赋给实体同名属性（不分大小写），转换为属性类型；不能转换的值跳过；
        /// JSON 对象/数组只赋给字符串属性（JSON 原文）。
        /// isXss 为 true 时字符串值去掉 "&lt;" 和 "&gt;"。pPage 不被读取或修改。
        /// </summary>
        public static object UsUserMVCToolsDictToEntity(Dictionary<string, object> USDict, object entity, PaginationPage pPage, bool isXss = true)
        {
            return DictToEntity(USDict, entity, isXss, false);
        }

        /// <summary>
        /// 同 UsUserMVCToolsDictToEntity，另外 JSON 对象/数组按属性类型整体转换（如 List、嵌套实体）。
        /// </summary>
        public static object UsUserMVCToolsDictToEntityRTM(Dictionary<string, object> USDict, object entity, PaginationPage pPage, bool isXss = true)
        {
            return DictToEntity(USDict, entity, isXss, true);
        }

        private static object DictToEntity(Dictionary<string, object> USDict, object entity, bool isXss, bool isDeep)
        {
            if (USDict == null || entity == null)
            {
                return entity;
            }
            foreach (PropertyInfo p in entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Read-only and indexer properties are skipped because a single value cannot set
                // them.
                if (!p.CanWrite || p.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (!USDict.TryGetValue(p.Name.ToLower(), out object value))
                {
                    continue;
                }
                // In shallow mode a nested object or array reaches only string properties, as
                // compact JSON text such as {"a":1}; properties of other types keep their current
                // value.
                if (value is JToken jt && !isDeep)
                {
                    // JSON 对象/数组只给字符串属性（原文）
                    if (p.PropertyType != typeof(string))
                    {
                        continue;
                    }
                    value = jt.ToString(Formatting.None);
                }
                if (isXss)
                {
                    // Cleaning runs after the JSON-to-text step, so angle brackets inside that
                    // text are stripped too.
                    value = CleanXss(value);
                }
                try
                {
                    // A value that fails conversion is dropped silently, and the remaining
                    // properties are still set.
                    UsKObjTools.PropertyInfo_SetValue(entity, p, value);
                }
                catch (Exception)
                {
                }
            }
            return entity;
        }

        private static object CleanXss(object value)
        {
            if (value is string s)
            {
                return s.Replace("<", "").Replace(">", "");
            }
            if (value is JContainer jc)
            {
                // Cloning first keeps the JToken held in the caller's dictionary unchanged.
                jc = (JContainer)jc.DeepClone();
                foreach (JValue v in jc.Descendants().OfType<JValue>())
                {
                    if (v.Value is string vs)
                    {
                        v.Value = vs.Replace("<", "").Replace(">", "");
                    }
                }
                return jc;
            }
            return value;
        }

        private static string ReadBody(HttpRequest request)
        {
            if (request.Body.CanSeek)
            {
                // Rewinding before and after the read lets other readers of a seekable body start
                // from the beginning; a non-seekable body is read from wherever it currently
                // stands.
                request.Body.Position = 0;
            }
            // The last argument leaves the request stream open when the reader is disposed.
            using (StreamReader reader = new StreamReader(request.Body, Encoding.UTF8, true, 1024, true))
            {
                string s = reader.ReadToEndAsync().GetAwaiter().GetResult();
                if (request.Body.CanSeek)
                {
                    request.Body.Position = 0;
                }
                return s;
            }
        }

        private static string GetString(Dictionary<string, object> dict, string sKey)
        {
            return dict.TryGetValue(sKey, out object o) ? o.Ext_IsDBNull() : "";
        }

        /// <summary>
        /// An empty string passes this loop, which is why the caller checks for emptiness first.
        /// </summary>
        private static bool IsOrderKeyName(string s)
        {
            foreach (char ch in s)
            {
                if (!(char.IsLetterOrDigit(ch) || ch == '_' || ch == '.'))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
