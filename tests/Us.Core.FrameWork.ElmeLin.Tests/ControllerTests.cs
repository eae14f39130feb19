/*
 * Runs the library's MVC controller pipeline in an in-process test server on SQLite, through
 * TWebController, whose two actions return whatever the static Probe delegate builds. The
 * ControllerTests constructor starts the host, points UsServiceLocator at its services and sets a
 * default Probe; Dispose puts the old locator back and shuts the host down. Tests log users in
 * with Login, which stores a token the pipeline accepts. They send requests with Send, optionally
 * adding the token cookie, the ajax header or a JSON body, and read results as JSON, headers or
 * rendered HTML. Stored settings are changed only inside WithConfig, which restores them
 * afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Xunit;
using K = Us.Core.Entity.N_TFlow_Code.KSoft_SPKEY;

namespace Us.Core.FrameWork.ElmeLin.Tests
{
    /// <summary>The host's controller: both actions run whatever the test puts in Probe.</summary>
    public class TWebController : OBaseController
    {
        /// <summary>
        /// Each test sets this before sending a request; both actions return its result for the
        /// controller instance handling the request.
        /// </summary>
        public static Func<TWebController, IActionResult> Probe;
        /// <summary>
        /// OPTIONS requests are answered by UsOPTIONS_Check and skip the base checks, so a
        /// preflight to Need gets a reply without a token.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext c)
        {
            if (new KControlTools().UsOPTIONS_Check(c)) return;
            base.OnActionExecuting(c);
        }
        /// <summary>
        /// The N attribute lets Open run without a login, while the unmarked Need requires one.
        /// </summary>
        [UsAttr(AttrType.N)]
        public IActionResult Open() => Probe(this);
        public IActionResult Need() => Probe(this);
    }

    /// <summary>Controller pipeline, web helpers and the error view (issue 6), in a test server on SQLite.</summary>
    public class ControllerTests : IDisposable
    {
        readonly WebApplication app;
        /// <summary>
        /// Captured before the constructor replaces it, so Dispose can restore it.
        /// </summary>
        readonly IServiceProvider oldLocator = UsServiceLocator.Instance;

        public ControllerTests()
        {
            TestDb.UseSqlite();
            var b = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, ApplicationName = GetType().Assembly.GetName().Name });
            b.WebHost.UseTestServer();
            b.Services.AddHttpContextAccessor();
            b.Services.AddDistributedMemoryCache().AddSession();
            b.Services.AddSingleton<IUserInfoService, UsUserInfoService>();
            // Adds the library's assembly as an application part, so its controllers and views,
            // including the error view, are found.
            b.Services.AddControllersWithViews().AddApplicationPart(typeof(OBaseController).Assembly);
            app = b.Build();
            // Library code resolves services through this locator, so it must point at this host
            // before any request is sent.
            UsServiceLocator.Instance = app.Services;
            app.UseSession();
            app.MapControllerRoute("default", "{controller}/{action}");
            app.StartAsync().Wait();
            // Default probe: returns the logged-in user's id, which the role test relies on.
            TWebController.Probe = c => KControlTools.KActionResultJson(new { c.LoginUserInfo.userid });
        }

        public void Dispose()
        {
            UsServiceLocator.Instance = oldLocator;
            app.DisposeAsync().AsTask().Wait();
        }

        (string body, HttpResponseMessage r) Send(string url, string token = null, bool ajax = false, string json = null, string method = "GET")
        {
            // The token travels as the UsKToken cookie, and the X-Requested-With header makes
            // refusals come back as JSON instead of a redirect or an HTML page; the tests read a
            // 302 from the response directly.
            var m = new HttpRequestMessage(new HttpMethod(method), url);
            if (token != null) m.Headers.Add("Cookie", "UsKToken=" + token);
            if (ajax) m.Headers.Add("X-Requested-With", "XMLHttpRequest");
            if (json != null) m.Content = new StringContent(json, Encoding.UTF8, "application/json");
            HttpResponseMessage r = app.GetTestClient().SendAsync(m).Result;
            return (r.Content.ReadAsStringAsync().Result, r);
        }

        /// <summary>Logs a user in as the login code does: a token of the library's making, stored by Token_Add.</summary>
        static string Login(string userid, string roleid, int hours = 1)
        {
            // Negative hours give a token that has already expired.
            var u = new TokenSSOUserInfo { userid = userid, loginid = userid, roleid = roleid, oid = "O-" + userid, username = "N-" + userid,
                token = KTokenConfigTools.CreateUserTokenKey(userid), expires = DateTime.Now.AddHours(hours) };
            KTokenConfigTools.Token_Add(u);
            return u.token;
        }

        static string Scalar(string sql)
        {
            // Also used to run several statements at once, in which case the scalar result is
            // ignored.
            using (var c = new SqliteConnection(TestDb.SqliteConn)) { c.Open(); var cmd = c.CreateCommand(); cmd.CommandText = sql; return cmd.ExecuteScalar()?.ToString(); }
        }

        /// <summary>Stores a setting as the admin pages do, runs the body, then puts the old value (or an empty one) back.</summary>
        static void WithConfig(string key, object value, Action body)
        {
            // The previous value is read as text and written back as a parsed object, with {} used
            // when nothing was stored.
            string orig = UsKSysConfigAddTools.GetConfigString(key);
            UsKSysConfigAddTools.SetConfig(key, value);
            try { body(); }
            finally { UsKSysConfigAddTools.SetConfig(key, Newtonsoft.Json.Linq.JObject.Parse(string.IsNullOrEmpty(orig) ? "{}" : orig)); }
        }

        [Fact]
        public void Pipeline_OpenActionGetsBody_LoginActionRefusesWithoutTokenAndRunsWithOne()
        {
            // USDictGetJson reads body keys regardless of case (NAME finds Name, n finds N), keeps
            // 5 as a number and returns an empty string for a missing key; UserIsLogin is false
            // because no token was sent.
            TWebController.Probe = c => KControlTools.KActionResultJson(new { name = c.USDictGetJson("NAME"), n = c.USDictGetJson("n"), none = c.USDictGetJson("none"), c.UserIsLogin });
            var open = Send("/TWeb/Open", json: "{\"Name\":\"ann\",\"N\":5}", method: "POST");
            Assert.Equal("{\"name\":\"ann\",\"n\":5,\"none\":\"\",\"UserIsLogin\":false}", open.body);

            // Without a token, an ajax call gets -98, while a page request is redirected to /Login
            // with its path and query encoded as goto_url.
            Assert.Equal((-98, "登录票据验证失败："), Result(Send("/TWeb/Need?a=1", ajax: true).body));
            var page = Send("/TWeb/Need?a=1");
            Assert.Equal(HttpStatusCode.Redirect, page.r.StatusCode);
            Assert.Equal("/Login?goto_url=%2FTWeb%2FNeed%3Fa%3D1", page.r.Headers.Location.OriginalString);

            string token = Login("tweb_u1", "");
            TWebController.Probe = c => KControlTools.KActionResultJson(new { c.LoginUserInfo.userid, c.UserIsLogin });
            Assert.Equal("{\"userid\":\"tweb_u1\",\"UserIsLogin\":true}", Send("/TWeb/Need", token).body);
        }

        [Fact]
        public void Pipeline_ExpiredTokenAndRoleWithoutTheUrlAreRefused()
        {
            // An expired token is refused with -98, with the token text appended to the message.
            string expired = Login("tweb_u2", "", hours: -1);
            Assert.Equal((-98, "登录票据已过期：" + expired), Result(Send("/TWeb/Need", expired, ajax: true).body));

            // The menu and power rows let role A open /TWeb/Need, and role B gets no such row; the
            // power cache must be reloaded before the new rows take effect.
            Scalar("insert into K_Role (D2_ID) values ('TWebRoleA'); insert into K_Role (D2_ID) values ('TWebRoleB');"
                + "insert into K_Menu (D1_ID, D2_URL) values ('TWebMenu', '/TWeb/Need'); insert into K_Power (D1_ID, D2_ID) values ('TWebMenu', 'TWebRoleA');");
            UsKPowerTools.KPower_ReloadData();
            WithConfig(K.K_Web_Config_Basic, new K_Web_Config_Basic { page_auto_login_url = "/Acct/In?x=1" }, () =>
            {
                Assert.Equal("{\"userid\":\"tweb_a\"}", Send("/TWeb/Need", Login("tweb_a", "TWebRoleA")).body);
                string tb = Login("tweb_b", "TWebRoleB");
                // The ajax refusal comes back as JSON, and the page refusal renders the same
                // message in HTML.
                Assert.Equal((-98, "无权限访问该页面"), Result(Send("/TWeb/Need", tb, ajax: true).body));
                Assert.Contains("<p>无权限访问该页面</p>", WebUtility.HtmlDecode(Send("/TWeb/Need", tb).body));
                // The same role may still open an URL no menu names; a page refused for want of a token goes to the configured login page.
                Assert.Equal(HttpStatusCode.OK, Send("/TWeb/Open", tb).r.StatusCode);
                // A configured login URL that already has a query gets goto_url appended with &.
                Assert.Equal("/Acct/In?x=1&goto_url=%2FTWeb%2FNeed", Send("/TWeb/Need").r.Headers.Location.OriginalString);
            });
        }

        [Fact]
        public void OBase_SetsViewDataFromConfig_AndLogsWriteTheTokenUser()
        {
            string token = Login("tweb_u3", "");
            TWebController.Probe = c =>
            {
                // The expected log rows show Log writing an entity's properties as name=value
                // lines without the leading s, LogKss keeping the names whole and LogV2 writing
                // JSON; every row carries the token user's id and OID.
                c.Log((FuncMVC)2, "TWebLog1", new TWebEntity { sAID = "7", sUpdateNameUserID = "x" });
                c.LogKss((FuncMVC)2, "TWebLog2", new TWebEntity { sAID = "" });
                c.LogV2((FuncMVC)3, "TWebLog3", new { a = 1 });
                var v = c.ViewData;
                return KControlTools.KActionResultJson(new { h = v["web_add_html"], i = v["web_add_index_html"], g = v["gotourl"], d = v["NowDay"], w = v["winscripts"] });
            };
            JObject j = null;
            WithConfig(K.K_Web_Config_Basic, new K_Web_Config_Basic { web_add_html = "<b>h</b>", web_jsdate_mode = 1 }, () =>
                j = JObject.Parse(Send("/TWeb/Need?goto_url=" + Uri.EscapeDataString("/x?a='1'"), token).body));
            // web_add_html is copied into ViewData, the index HTML defaults to an empty string,
            // quotes are removed from goto_url, and NowDay is 32 characters long.
            Assert.Equal(("<b>h</b>", "", "/x?a=1", 32), ((string)j["h"], (string)j["i"], (string)j["g"], ((string)j["d"]).Length));
            // winscripts declares a userInfo object holding a 32-character guid and the logged-in
            // user's fields, then assigns it to window.
            Assert.Matches("^\nconst userInfo = {\"guid\":\"\\w{32}\",\"userid\":\"tweb_u3\",\"uloginid\":\"tweb_u3\",\"uname\":\"N-tweb_u3\",.*};\n\nwindow.userInfo = userInfo;\n$", (string)j["w"]);

            Assert.Equal("2|2|AID=7<br>UpdateNameUserID=x<br>|tweb_u3|O-tweb_u3;2|0|sAID=<br>|tweb_u3|O-tweb_u3;3|4|{\"a\":1}|tweb_u3|O-tweb_u3",
                Scalar("select group_concat(sLogModel||'|'||sLogType||'|'||sLogInfo||'|'||sUserID||'|'||sOID, ';') from (select * from TB_SystemLog where sLogTitle like 'TWebLog_' order by sLogTitle)"));
        }

        public class TWebEntity { public string sAID { get; set; } public string sUpdateNameUserID { get; set; } }
        public class TWebQuery { public string sname { get; set; } public int n { get; set; } }

        [Fact]
        public void ControlTools_ReadTheUrlAndMakeResults()
        {
            string got = null;
            TWebController.Probe = c =>
            {
                string baseUrl = "/Login", withQuery = "/Login?x=1";
                // UsK_Get_GotoURL appends the request's goto_url, with its quotes removed and
                // encoded, using ? or & as the base needs; a second argument replaces the request
                // value.
                KControlTools.UsK_Get_GotoURL(ref baseUrl);
                KControlTools.UsK_Get_GotoURL(ref withQuery, "/a b");
                // The tree parameters drop the semicolon from okey, raise max 1 to the min of 3
                // and turn ut x into 1, and are then written to winscripts as a jQuery data call.
                KControlTools.UsURLTreeSelectPara(c);
                var tree = (UsTreeSelectPara)c.ViewData["uropara"];
                var page = new KSS_Page();
                // UsURLToObject fills sname and n from the query. The sort key a;drop is not used,
                // so the clause falls back to t.iID asc, while page and pagesize are taken as
                // given.
                var q = (TWebQuery)KSS_Basic_Tools.UsURLToObject(new TWebQuery(), ref page);
                KSS_Basic_Tools.UsSearchOrderBy(ref page, "t");
                // UsGetURLParaCore trims values and removes angle brackets (" <b>x " gives bx) and
                // returns the default for a missing parameter; UsK_ViewBagJSONCreate escapes < in
                // the JSON it declares as a const.
                got = string.Join("|", KControlTools.UsK_Get_GotoURL_Encode(), baseUrl, withQuery, tree.okey, tree.min + tree.max + tree.ut,
                    (string)c.ViewData["winscripts"], q.sname, q.n, KSS_Basic_Tools.UsGetURLParaCore("t"), page.orderbysql, page.apidata.page, page.apidata.pagesize,
                    KSS_Basic_Tools.UsGetURLParaCore("none", "dflt"), KControlTools.UsK_ViewBagJSONCreate("v", new { a = "</script>" }));
                return KSControlTools.Ok(new { ok = 1 });
            };
            var r = Send("/TWeb/Open?goto_url=" + Uri.EscapeDataString("/p?q='1'") + "&okey=o%3B&min=3&max=1&ut=x&sname=ann&n=4&t=+%3Cb%3Ex+&orderkey=a%3Bdrop&order=ASC&page=3&pagesize=5");
            Assert.Equal(("application/json", "{\"ok\":1}"), (r.r.Content.Headers.ContentType.MediaType, r.body));
            Assert.Equal("%2Fp%3Fq%3D1|/Login?goto_url=%2Fp%3Fq%3D1|/Login?x=1&goto_url=%2Fa%20b|o|331"
                + "|$('#MWindow').data('uropara',\"ttype\":\"\",\"okey\":\"o\",\"min\":\"3\",\"max\":\"3\",\"kmsg\":\"\",\"ut\":\"1\");"
                + "|ann|4|bx|t.iID asc|3|5|dflt|\nconst v = {\"a\":\"\\u003c/script>\"};\n", got);

            // An OPTIONS request to the login-only action still gets an answer, with OPTIONS as
            // the message and POST among the allowed methods.
            var opt = Send("/TWeb/Need", method: "OPTIONS");
            Assert.Equal("OPTIONS", (string)JObject.Parse(opt.body)["msg"]);
            Assert.Contains("POST", opt.r.Content.Headers.Allow);

            // The attribute lookup gives N for Open, and Null both for an unmarked action and for
            // a missing one.
            Func<string, AttrType> attr = a => KControlTools.UsGetAttrInfo(typeof(TWebController), a);
            Assert.Equal((AttrType.N, AttrType.Null, AttrType.Null), (attr("Open"), attr("Need"), attr("Gone")));
            // Result 0 appends the success text to the title, -101 and -102 get fixed notes after
            // the failure text, and any other code appends the result's own message.
            Func<int, string> ret = n => KSControlTools.UsReturnAPIResult(new APIResult { result = n, msg = "m" }, "A").msg;
            string f = "A" + UsConst.sHTMLFailstr;
            Assert.Equal(("A" + UsConst.sHTMLSuccessstr, f + "（主键已存在）", f + "（无操作权限）", f + "m"), (ret(0), ret(-101), ret(-102), ret(-1)));
        }

        [Fact]
        public void ControlTools_UserInfoLanguageQuitUrlAndGsp()
        {
            Login("tweb_u4", "R4");
            bool isOK = false;
            // An unknown user gives null and false; a logged-in user comes back as the same object
            // the user-info cache holds.
            Assert.Equal((null, false), (KControlTools.GetLoginUserInfo("tweb_nobody", ref isOK), isOK));
            TokenSSOUserInfo u = KControlTools.GetLoginUserInfo("tweb_u4", ref isOK);
            Assert.Equal((true, "R4"), (isOK, u.roleid));
            Assert.Same(u, UsUserInfoTools.UserInfoGet("tweb_u4"));

            // The quit URL is /Quit by default, and becomes the lock page once lock_state_goto is
            // set.
            Assert.Equal("/Quit", KControlTools.UsK_Get_Quit_URL());
            WithConfig(K.K_Web_Config_Basic_Setting, new K_Web_Config_Basic_Setting { page_login_check_count = 3, iop_language_enable = 1, lock_state_goto = "1", lock_state_goto_url = "/Lock" }, () =>
            {
                Assert.Equal("/Lock", KControlTools.UsK_Get_Quit_URL());
                TWebController.Probe = c => { KControlTools.KC_ViewBag_Language(c); return KControlTools.KActionResult((string)c.ViewData["WebKIOP_Config_NoLogin"]); };
                // The no-login script carries only three settings, with the check type defaulting
                // to 0.
                Assert.Equal("\nconst WebKIOP_Config_NoLogin = {\"page_login_check_count\":3,\"page_login_check_type\":0,\"iop_language_enable\":1};\n", Send("/TWeb/Open").body);
            });

            // The GSP key is read from gsp/gsp_key under the base directory, trimmed and compared
            // with the gspkey parameter; with no file, the key is reported invalid.
            string keyFile = Path.Combine(AppContext.BaseDirectory, "gsp", "gsp_key"), noCfg = Path.Combine(AppContext.BaseDirectory, "gsp", "no_config");
            Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
            File.Delete(keyFile);
            TWebController.Probe = c => KControlTools.KActionResultJson(KControlTools.GSP_Check_Info());
            Assert.Equal((-1, "无效的GSP密钥"), Result(Send("/TWeb/Open?gspkey=k1").body));
            File.WriteAllText(keyFile, " k1\n");
            Assert.Equal((0, ""), Result(Send("/TWeb/Open?gspkey=k1").body));
            Assert.Equal(-1, Result(Send("/TWeb/Open?gspkey=k2").body).Item1);

            // The un-run flag decides whether no_config is written with 1 or deleted.
            UsKGSP_Status.un_run_config = true;
            Assert.Equal(0, KControlTools.KIOP_GSP_UN_Config().result);
            Assert.Equal("1", File.ReadAllText(noCfg));
            UsKGSP_Status.un_run_config = false;
            KControlTools.KIOP_GSP_UN_Config();
            Assert.False(File.Exists(noCfg));
        }

        /// <summary>
        /// Reads result and msg from a JSON body.
        /// </summary>
        static (int, string) Result(string json) { var j = JObject.Parse(json); return ((int)j["result"], (string)j["msg"]); }

        [Fact]
        public void ShowErrorInfo_RendersTheLibraryViewOrJson()
        {
            // Without the JSON flag, the library's error view is rendered, with custom text
            // HTML-encoded; with the flag, a login error comes back as result 2.
            TWebController.Probe = c => OPowerTools.UsK_ShowErrorInfo(UsKShowErrorType.NotAdministrator);
            var page = Send("/TWeb/Open");
            Assert.Contains("<title>需要系统管理员权限</title>", WebUtility.HtmlDecode(page.body));
            TWebController.Probe = c => OPowerTools.UsK_ShowErrorInfo(UsKShowErrorType.Login, false, "a<b");
            Assert.Contains("<p>a&lt;b</p>", Send("/TWeb/Open").body);
            TWebController.Probe = c => OPowerTools.UsK_ShowErrorInfo(UsKShowErrorType.Login, true);
            Assert.Equal((2, "请先登录"), Result(Send("/TWeb/Open").body));
        }
    }
}
