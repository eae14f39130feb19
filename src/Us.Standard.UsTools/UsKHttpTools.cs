/*
 * Synchronous JSON POST over one shared HttpClient, reporting the outcome in a KAPIResult instead
 * of throwing.
 */
using System;
using System.Net.Http;
using System.Text;
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// HTTP 调用
    /// </summary>
    public class UsKHttpTools
    {
        /// <summary>
        /// One client for the whole process reuses connections, and its default timeout applies to
        /// every call.
        /// </summary>
        static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// 以 JSON 正文 POST 到 sURL。成功（2xx）时 result 为 0、msg 为应答正文；
        /// 否则 result 为 HTTP 状态码（连接等失败为 -1），msg 为错误信息
        /// </summary>
        public static KAPIResult UsHTTPSend_Post(string sURL, string sJson)
        {
            KAPIResult k = new KAPIResult();
            try
            {
                // Content-Type is sent as application/json with charset utf-8.
                using (StringContent content = new StringContent(sJson, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage rep = _client.PostAsync(sURL, content).GetAwaiter().GetResult())
                {
                    // The body is read for both success and error replies; the thread blocks until
                    // the reply is complete.
                    string body = rep.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (rep.IsSuccessStatusCode)
                    {
                        k.result = 0;
                        k.msg = body;
                    }
                    else
                    {
                        k.result = (int)rep.StatusCode;
                        // An empty error body falls back to the reason phrase, e.g. result 404
                        // with msg "Not Found".
                        k.msg = string.IsNullOrEmpty(body) ? rep.ReasonPhrase : body;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network failures, timeouts and invalid URLs all end here with -1.
                k.result = -1;
                k.msg = ex.Message;
            }
            return k;
        }
    }
}
