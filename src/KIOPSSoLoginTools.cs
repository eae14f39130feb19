/*
 * Builds the HTML for the single sign-on login buttons from the cached SSO configuration.
 * Login_GetLink keeps only enabled entries and returns result 1 with no data when none remain.
 * Otherwise it puts the enabled items in data and the joined button markup in msg. Desktop and
 * mobile (isH5) callers get different anchor and wrapper templates, and an optional post-login
 * target URL is URL-encoded and appended to each item's login URL.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Resources;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class KIOPSSoLoginTools
    {
        /// <summary>
        /// 创建登录专家
        /// </summary>
        /// <param name="isH5">是不是手机端，内含专门的URL）</param>
        /// <param name="_UrlGotoPara">登录了之后要跳转的URL</param>
        /// <returns></returns>
        public static APIResult Login_GetLink(bool isH5, string _UrlGotoPara)
        {
            APIResult apiResult = new APIResult();

            List<SSOConfig_Item> List = new List<SSOConfig_Item>();

            Dictionary<string, SSOConfig_Item> list2 = KIOPSSoConfigTools.GetCache();

            foreach (KeyValuePair<string, SSOConfig_Item> item in list2)
            {
                if (item.Value.isenable == true)
                {
                    List.Add(item.Value);
                }
            }

            // With no enabled entries, msg and data keep their APIResult defaults, so callers tell
            // this case apart by result.
            if (List.Count == 0)
            {
                apiResult.result = 1;
                return apiResult;
            }

            apiResult.data = List;

            //构造
            string sTemp1 = "<a class=\"btn {0} btn-default btn-block \"  onclick=\"linkGo('{0}', '{1}', '{2}', '{3}');return false\"  href=\"{0}\"><svg class=\"kialogo\">{2}</svg> {3} 登录 </a>";

            // Placeholders are filled as {0} the login URL, {1} SCShort, {2} the icon markup and
            // {3} the display name; the mobile template carries the last three as query parameters
            // on the link instead of passing them to linkGo.
            if (isH5 == true)
            {
                sTemp1 = "<a class=\"submit ah button-C-F mt-10\" href=\"{0}&pcode={1}&icon={2}&scname={3}\"><svg class=\"kialogo\">{2}</svg><span class=\"fmtxt20\">{3}登录</span></a>";
            }

            List<string> list6 = new List<string>();

            string urlTemp = "";

            foreach (SSOConfig_Item item in List)
            {
                urlTemp = item.url_login;
                if (!string.IsNullOrEmpty(_UrlGotoPara))
                {
                    // Appended with '&'; e.g. url_login 'a?x=1' with target '/home' gives
                    // 'a?x=1&_goToURL=' followed by the encoded '/home'.
                    urlTemp += "&_goToURL=" + UsURLTools.UsURLEncode(_UrlGotoPara);
                }

                string s2eash = string.Format(sTemp1, urlTemp, item.scshort, item.usicon, item.scname);

                list6.Add(s2eash);
            }

            //将父对象和前面子对象拼接起来
            string s3e = "<div class=\"row\">{0}</div>";

            if (isH5 == true)
            {
                s3e = "<p class=\"form-group\">\r\n{0}</p>";
            }

            // Joins the per-item anchors with ToKUString and places the result in the wrapper's
            // {0}.
            s3e = string.Format(s3e, Us.Standard.UsTools.UsKExten.ToKUString(list6));

            apiResult.msg = s3e;

            return apiResult;
        }
    }
}
