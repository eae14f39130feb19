/*
 * Static helpers for MVC controllers and action filters. They wrap strings and serialized objects
 * in ContentResult or RedirectResult, and they read and append the goto_url query parameter. They
 * also decide, per request, whether an unauthenticated or unauthorized caller gets a JSON error or
 * a redirect or error page. Login state flows from a UsTokenUserInfo through GetLoginUserInfo
 * (local cache first, then IUserInfoService) into a KUserJSON, which UsK_ViewBagJSONCreate turns
 * into a script fragment on ViewBag. Other helpers build MQTT connection settings from app
 * settings overlaid with web configuration, and toggle a config flag file before queuing a delayed
 * background shell command.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Core;

namespace Us.Core.FrameWork.ElmeLin
{
	public class KControlTools
	{
		/// <summary>
		/// Result:Content
		/// </summary>
		/// <param name="obj">需要序列化的对象</param>
		public static ActionResult KActionResultJson(object obj)
		{
			// The serializer is called with its second flag set to true, and the result is sent
			// with an application/json content type.
			string str = UsKJSONTools.SerializeObject(obj, true);
			return new ContentResult() { Content = str, ContentType = "application/json" };
		}

		/// <summary>
		/// Result:Content
		/// </summary>
		/// <param name="obj">需要序列化的对象</param>
		public static ActionResult KActionResultJsonV2(object obj)
		{
			// Same output shape as KActionResultJson, but the body comes from SerializeObjectV3
			// with both flags set to true.
			string str = UsKJSONTools.SerializeObjectV3(obj, true, true);
			return new ContentResult() { Content = str, ContentType = "application/json" };
		}

		/// <summary>
		/// Result
		/// </summary>
		/// <param name="json">脚本内容</param>
		public static ActionResult KActionResultJavaScript(string json)
		{
			return new ContentResult() { Content = json, ContentType = "application/javascript" };
		}

		/// <summary>
		/// Result:Content
		/// </summary>
		/// <param name="str">输出内容</param>
		public static ActionResult KActionResult(string str)
		{
			// No ContentType is set, so ASP.NET Core writes the body as text/plain; callers that
			// send JSON text through here get that content type.
			return new ContentResult() { Content = str };
		}

		/// <summary>
		/// Result:Redirect
		/// </summary>
		/// <param name="str">跳转地址</param>
		public static ActionResult KRedirectResult(string str)
		{
			return new RedirectResult(str);
		}

		/// <summary>
		/// 获取基本设置
		/// </summary>
		public static UsAppSetting UsGetBasicConfig()
		{
			var cfg = UsKReadAppSettingTools.ReadSetting();
			return cfg;
		}
		/// <summary>
		/// 获取跳转URL
		/// 返回URL中的URL ，并**不做** encode转码
		/// </summary>
		public static string UsK_Get_GotoURL_NOEncode()
		{
			// The empty default means a missing parameter yields "", so the filter below runs only
			// on a real value.
			var goto_url = UsURLTools.UsGetURLParaCore("goto_url", "", true);
			//防止入侵
			//v4.1.74
			if (!string.IsNullOrEmpty(goto_url))
			{
				goto_url = goto_url.Ext_SQLBadChar_URL();
			}
			return goto_url;
		}
		
		/// <summary>
		/// 获取跳转URL
		/// 返回URL中的URL ，(会做encode转码)
		/// </summary>
		public static string UsK_Get_GotoURL_Encode()
		{
			// Builds on the filtered value, so encoding always happens after Ext_SQLBadChar_URL
			// and only when the value is non-empty.
			var goto_url = UsK_Get_GotoURL_NOEncode();
			if (!string.IsNullOrEmpty(goto_url))
			{
				goto_url = UsURLTools.UsURLEncode(goto_url);
			}
			return goto_url;
		}
		/// <summary>
		/// 追加URL
		/// </summary>
		/// <param name="baseurl">基础URL</param>
		/// <param name="urladd">追加的跳转URL</param>
		public static void UsK_Get_GotoURL(ref string baseurl, string urladd)
		{
			// An empty urladd leaves baseurl untouched. The value is encoded here, so callers must
			// pass it raw; an encoded value would be encoded twice.
			if (!string.IsNullOrEmpty(urladd))
			{
				urladd = UsURLTools.UsURLEncode(urladd);
				// Picks the separator from whether a query already exists: "/Login" becomes
				// "/Login?goto_url=…", while "/Login?x=1" becomes "/Login?x=1&goto_url=…".
				if (baseurl.IndexOf("?") == -1)
				{
					baseurl += "?goto_url=" + urladd;
				}
				else
				{
					baseurl += "&goto_url=" + urladd;
				}
			}
		}
		/// <summary>
		/// URL自动追加goto_url值
		/// </summary>
		/// <param name="baseurl">基础URL</param>
		public static void UsK_Get_GotoURL(ref string baseurl)
		{
			// Uses the NOEncode variant because the overload it calls encodes the value itself.
			string urladd = UsK_Get_GotoURL_NOEncode();
			UsK_Get_GotoURL(ref baseurl, urladd);
		}
		/// <summary>
		/// 退出URL
		/// </summary>
		public static string UsK_Get_Quit_URL()
		{
			string goto_url = "";
			var cfg = KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config();
			// The configured URL is used only when lock_state_goto is "1"; if that URL is empty or
			// the flag is off, the result falls back to "/Quit".
			if (cfg.lock_state_goto == "1")
			{
				goto_url = cfg.lock_state_goto_url;
			}
			if (string.IsNullOrEmpty(goto_url))
			{
				goto_url = "/Quit";
			}
			return goto_url;
		}
		/// <summary>
		/// 获取属性信息
		/// </summary>
		/// <param name="t">类型</param>
		/// <param name="action">方法名</param>
		public static AttrType UsGetAttrInfo(Type t, string action)
		{
			// Returns AttrType.Null when the method is not found, lacks UsAttrAttribute, or lookup
			// throws. For example, an overloaded public action name makes GetMethod throw
			// AmbiguousMatchException, which is logged and yields Null.
			AttrType attrtype = AttrType.Null;
			try
			{
				//通过反射获取action方法实例。
				MethodInfo method = t.GetMethod(action);
				//如果方法存在，则进入 
				if (method != null)
				{
					//声明Attribute类型的t1，对应特性UsAttrAttribute
					Type t1 = typeof(UsAttrAttribute);
					// 如果t类型有att属性 
					if (null != t1)
					{
						// 判断 method方法上面是否具有 UsAttrAttribute
						bool isDefined = method.IsDefined(t1, true);
						//如果具备
						if (isDefined)
						{
							// 获取该方法上面Attribute的自定义属性信息，返回UsAttrAttribute这个类型
							UsAttrAttribute att = (UsAttrAttribute)Attribute.GetCustomAttribute(method, typeof(UsAttrAttribute));
							attrtype = att._Attr;
						}
					}
				}
			}
			catch (Exception ex)
			{
				UsKLogTools.E("KerUserAuth/basic-default", ex);
			}
			return attrtype;
		}
		/// <summary>
		/// 判断接受到PPOTIONS
		/// </summary>
		/// <param name="context">请求上下文</param>
		public bool UsOPTIONS_Check(ActionExecutingContext context)
		{
			// The upper-cased comparison lets a lowercase method name match too. A true return
			// means context.Result is already set, and the caller should stop processing.
			string requestType = context.HttpContext.Request.Method.ToString().ToUpper();
			if (requestType == "OPTIONS")
			{
				APIResult APIResult = new APIResult();
				APIResult.result = 0;
				APIResult.msg = "OPTIONS";
				string result = UsJSONTools.SerializeObject(APIResult);
				context.HttpContext.Response.Headers.Add("Allow", "GET, POST");
				context.HttpContext.Response.Headers.Add("X-Frame-Options", "SAMEORIGIN");
				context.HttpContext.Response.Headers.Add("Access-Control-Allow-Headers", "Origin,X-Requested-With,Content-Type,Accept,Authorization,Cache-Control");
				context.HttpContext.Response.Headers.Add("Cache-Control", "no-cache");

				// The JSON text goes through KActionResult, so it is sent without an
				// application/json content type.
				context.Result = KControlTools.KActionResult(result);
				return true;
			}
			return false;
		}
		/// <summary>
		/// 没有权限用户处理对应过程
		/// </summary>
		/// <param name="context">请求上下文</param>
		/// <param name="uinfo">登录凭证信息</param>
		/// <param name="isLoginOK">是否已登录</param>
		public static void UserNoPower(ActionExecutingContext context, UsTokenUserInfo uinfo, AttrType attrtype, bool isLoginOK = false)
		{
			//没有登录
			APIResult apiResult = new APIResult();
			// The not-logged-in branch starts with -99 and a generic message. Token states None,
			// Failure and Expired replace these with UsLoginTimeOutCode and a state-specific
			// message that ends with the token; any other state keeps -99.
			if (!isLoginOK)
			{
				apiResult.result = -99;
				apiResult.msg = KRF_Tools.OBasic_NoLoginNoOperation;
				switch (uinfo.tstate)
				{
					case UsTokenState.None:
						apiResult.result = _BasicEntity.UsLoginTimeOutCode;
						apiResult.msg = KRF_Tools.OBasic_InvalidLoginTicket + uinfo.token;
						break;
					case UsTokenState.Failure:
						apiResult.result = _BasicEntity.UsLoginTimeOutCode;
						apiResult.msg = KRF_Tools.OBasic_LoginTicketVerificationFailed + uinfo.token;
						break;
					case UsTokenState.Expired:
						apiResult.result = _BasicEntity.UsLoginTimeOutCode;
						apiResult.msg = KRF_Tools.OBasic_LoginTicketExpired + uinfo.token;
						break;
					default:
						break;
				}
				// Ajax callers get the JSON result. Other callers are redirected to the auto-login
				// page, carrying the current path and query as goto_url.
				bool isajax = UsKBrowerTools.UsK_GetIsAjax(context.HttpContext.Request);
				if (isajax)
				{
					context.Result = KActionResultJson(apiResult);
				}
				else
				{
					string gotourl = UsK_GetSystem_GotoURL(context);

					context.Result = new RedirectResult(gotourl);
				}
			}
			else
			{
				//检测访问权限
				var o = KBasicConfigTools.KIOP_K_Web_Config_Config();

				// A null list is normalized before appending, so "/a,/b" becomes
				// "/a,/b,/check/UserReload.aspx" and a missing list becomes
				// ",/check/UserReload.aspx".
				if (string.IsNullOrEmpty(o.page_login_nocheckurl))
				{
					o.page_login_nocheckurl = "";
				}
				o.page_login_nocheckurl = o.page_login_nocheckurl + ",/check/UserReload.aspx";
				//判断URL权限
				var url= context.HttpContext.Request.Path;
				// The permission check uses the user's role, the request path and the extended
				// no-check list. When it passes, context.Result is left unset and the action runs.
				bool iscango = UsKPowerTools.KPower_CheckURL(uinfo.roleid, url, o);
				if (!iscango)
				{
					//无权限访问（无该页面的权限）
					bool isajax = UsKBrowerTools.UsK_GetIsAjax(context.HttpContext.Request);
					//无权限访问
					apiResult.result = _BasicEntity.UsLoginTimeOutCode;
					apiResult.msg = KRF_Tools.OBasic_NoPagePermission;

					if (isajax)
					{
						context.Result = KActionResultJson(apiResult);
					}
					else
					{
						string gotourl = UsK_GetSystem_GotoURL(context);
                        // Non-ajax callers without page permission get the 403 error result
                        // instead of a redirect.
                        context.Result = OPowerTools.UsK_ShowErrorInfo(UsKShowErrorType._403);
                    }
				}
			}
		}
		/// <summary>
		/// GOTOURL计算 @version v4.0.1
		/// </summary>
		public static string UsK_GetSystem_GotoURL(ActionExecutingContext context)
		{
			var o = KBasicConfigTools.KIOP_K_Web_Config_Config();
			//URL获取
			//URL处理 v4.29
			var tmp_url = context.HttpContext.Request.UsK_GetURL_PathAndQuery();
			// Example: a page_auto_login_url of "/Login" and a request for "/a?b=1" give
			// "/Login?goto_url=" followed by the encoded "/a?b=1".
			string gotourl = o.page_auto_login_url;
			UsK_Get_GotoURL(ref gotourl, tmp_url);
			return gotourl;
		}

		/// <summary>
		/// URL数据读取
		/// </summary>
		/// <param name="ctl">控制器</param>
		public static void UsURLTreeSelectPara(Controller ctl)
		{
			UsTreeSelectPara ut = new UsTreeSelectPara();
			// ttype, okey and kmsg pass through Ext_SQLBadChar_URL. The min, max and ut values
			// default to "1", "2" and "1" when absent.
			ut.ttype = UsURLTools.UsGetURLParaCore("ttype", "", true).Ext_SQLBadChar_URL();
			ut.okey = UsURLTools.UsGetURLParaCore("okey", "", true).Ext_SQLBadChar_URL();
			ut.min = UsURLTools.UsGetURLParaCore("min", "1", true);
			ut.max = UsURLTools.UsGetURLParaCore("max", "2", true);
			ut.kmsg = UsURLTools.UsGetURLParaCore("kmsg", "", true).Ext_SQLBadChar_URL();
			ut.ut = UsURLTools.UsGetURLParaCore("ut", "1", true);
			// TreeSetCheck receives the struct or object by ref, so the values stored on ViewBag
			// below are the ones after its checks.
			UsTreeSelectPara.TreeSetCheck(ref ut);

			ctl.ViewBag.uropara = ut;
			var o1 = UsJSONForScript(UsKJSONTools.SerializeObject(ut, true));
			var c = "$('#MWindow').data('uropara'," + o1.Trim("{}".ToCharArray()) + ");";
			// Assigning winscripts replaces any earlier value; _UserInfo writes the same ViewBag
			// key, so whichever runs last wins.
			ctl.ViewBag.winscripts = c;
		}
		public static UsTreeSelectPara UsURLTreeSelectParaGet()
		{
			// Reads the same parameters and defaults as UsURLTreeSelectPara, but without
			// Ext_SQLBadChar_URL filtering and without TreeSetCheck.
			UsTreeSelectPara ut = new UsTreeSelectPara();
			ut.ttype = UsURLTools.UsGetURLParaCore("ttype", "", true);
			ut.okey = UsURLTools.UsGetURLParaCore("okey", "", true);
			ut.min = UsURLTools.UsGetURLParaCore("min", "1", true);
			ut.max = UsURLTools.UsGetURLParaCore("max", "2", true);
			ut.kmsg = UsURLTools.UsGetURLParaCore("kmsg", "", true);
			ut.ut = UsURLTools.UsGetURLParaCore("ut", "1", true);
		
			return ut;
		}

		/// <summary>
		/// 用于创建新的ViewBag
		/// </summary>
		/// <param name="sname">变量名</param>
		/// <param name="obj">需要序列化的对象</param>
		public static string UsK_ViewBagJSONCreate(string sname, object obj)
		{
			string json = UsJSONForScript(UsJSONTools.SerializeObject(obj));
			// Example: sname "userInfo" produces "\nconst userInfo = {…};\n". Because it is a
			// const declaration, emitting the same name twice into one script scope is a script
			// error.
			string strjs = "\nconst " + sname + " = " + json.Ext_RemoveTRTN() + ";\n";
			return strjs;
		}
		/// <summary>
		/// JSON文本嵌入页面脚本时转义 "&lt;"（仅出现在字符串值中，语义不变）
		/// </summary>
		/// <param name="json">JSON文本</param>
		private static string UsJSONForScript(string json)
		{
			return json?.Replace("<", "\\u003c");
		}
		/// <summary>
		/// 获取登录用户信息
		/// 如果需要刷新，则主动刷新
		/// </summary>
		/// <param name="sUserID">用户ID</param>
		public static TokenSSOUserInfo GetLoginUserInfo(string sUserID, ref bool isOK)
		{
			// A cache hit sets isOK to true and skips the service call entirely.
			var v1 = UsUserInfoTools.UserInfoGet(sUserID);
			if (v1 != null)
			{
				isOK = true;
				return v1;
			}
			//如果没有，则从服务器端口中查询，如果查询到，则自动添加到查询缓存中，然后返回
			var svr = UsServiceLocator.Instance.GetService<IUserInfoService>();
			APIResult data = svr.UsUserLoginInfo(new UserInfoPara()
			{
				UserID = sUserID,
			   
			});
			// The service's data payload is cast directly to TokenSSOUserInfo.
			TokenSSOUserInfo u =(TokenSSOUserInfo)data.data;
			// When the result is null, isOK keeps whatever the caller passed in. A null token sets
			// isOK to false. A present token is lowercased and cached, so the next call for that
			// user hits the cache.
			if (u!=null) {
				if (u.token != null)
				{
					isOK = true;
					u.token = u.token.ToLower();
					UsUserInfoTools.UserInfoSet(u);
				}
				else {
					isOK = false;
				
				}
			}
			return u;
		}
		/// <summary>
		/// 用户中心帐户与密码从服务器中读取
		/// </summary>
		/// <param name="sUserID">用户ID</param>
		public static string GetLoginUserInfoPassWordViewBag(Controller ctl,IDbTools res, string sUserID)
		{
			//格式
			string sql = "select loginpassword from ippd_b_users_user where userid='{0}'";
			// Single quotes are doubled so the id stays inside the SQL literal, for example a'b
			// becomes a''b.
			sql = string.Format(sql, sUserID?.Replace("'", "''"));
			string passwordmd5 = res.ExecuteSQLScalar(sql);
			// The stored value is lowercased before it is put on ViewBag.kpm and returned.
			passwordmd5 = passwordmd5.ToLower();
			ctl.ViewBag.kpm = passwordmd5;
			return passwordmd5;
		}
		/// <summary>
		/// 载入用户相关数据
		/// </summary>
		/// <param name="CheckLogin">是否检测登录</param>
		/// <param name="LoginUserInfo">登录凭证信息</param>
		public static KUserJSON UsKIOPGetLoginUserInfo(bool CheckLogin, UsTokenUserInfo LoginUserInfo)
		{
			//相关信息处理 v1.0
			KUserJSON ku = new KUserJSON();
			// A fresh 32-character GUID is set on every call, including for anonymous users.
			ku.guid = UsKGUIDTools.UsGetGUID(32);
			//判断是否登录
			if (CheckLogin && LoginUserInfo.tstate == UsTokenState.Passed)
			{
				bool isOK = false;
				//获取用户信息
				var u = GetLoginUserInfo(LoginUserInfo.userid, ref isOK);
				if (isOK)
				{
					// coid and uoid are both filled from the user's oid.
					ku.coid = u.oid;
					ku.uoid = u.oid;
					ku.uroleid = u.roleid;
					ku.utel = u.usertel;
					ku.uname = u.username;
					ku.userid = u.userid;
					ku.uloginid = u.loginid;
				}
			}
			return ku;
		}

		/// <summary>
		///总体载入用户信息 （兼容旧写法）
		/// </summary>
		/// <param name="ctl">控制器</param>
		public static void _UserInfo(Controller ctl, bool CheckLogin, UsTokenUserInfo LoginUserInfo)
		{
			var ku = UsKIOPGetLoginUserInfo(CheckLogin, LoginUserInfo);
			// The script declares const userInfo and then exposes it as window.userInfo, so page
			// code can read it globally.
			string strjs = UsK_ViewBagJSONCreate("userInfo", ku);
			string totalwindjs = "\n" + "window.userInfo = userInfo;" + "\n";
			string win = strjs + totalwindjs;
			ctl.ViewBag.winscripts = win;
		}

		/// <summary>
		/// 重新启动服务
		/// 线程进入
		/// </summary>
		public static void KIOP_System_Reload_Thread_In()
		{
			// The command runs on the thread pool with an empty-string state, so this call returns
			// at once.
			UsKThreadPoolTools.QueueUserWorkItem(new WaitCallback(KIOP_System_Reload_Thread), "");
		}
		/// <summary>
		/// 检测GSP接口key
		/// </summary>
		public static APIResult GSP_Check_Info()
		{
			// The result starts as -1 with the invalid-key message and is cleared to 0 with an
			// empty message only when GSPGetKey_Error() returns true.
			APIResult result = new APIResult()
			{
				result = -1,
				msg = KRF_Tools.OBasic_InvalidGSPkey,
			};
			
			if (UsURLTools.GSPGetKey_Error())
			{
				result.result = 0;
				result.msg = "";
			}
			return result;
		}
		/// <summary>
		/// 重新启动服务 烧写脚本并线程启动命令
		/// </summary>
		/// <param name="c">线程参数</param>
		private static void KIOP_System_Reload_Thread(object c)
		{
			// The two-second wait means the command runs at least that long after queuing, after
			// KIOP_GSP_UN_Config has already returned. The shell call is given a 1500 timeout.
			System.Threading.Thread.Sleep(2000);
			string strcmd = "rm /home/nuser/gsp.config";
			UsKExten.String_Linux_Bash(strcmd, Timeout: 1500);
		}
		/// <summary>
		/// 配置
		/// </summary>
		public static APIResult KIOP_GSP_UN_Config()
		{
			APIResult result = new APIResult();
			try
			{
				// When un_run_config is set, "1" is written to the no_config virtual file;
				// otherwise that file is deleted. Either way, the delayed command is then queued.
				if (UsKGSP_Status.un_run_config)
				{
					UsKFileTools.UsFileWriteVirtual(UsKGSP_Tools.no_config, "1", false);
				}
				else
				{
					UsKFileTools.UsFileDeleteVirtual(UsKGSP_Tools.no_config);
				}
				KIOP_System_Reload_Thread_In();
			}
			catch (Exception ee)
			{
				// Only a thrown exception sets -1; on success the default APIResult is returned
				// unchanged.
				result.result = -1;
				result.msg = result.msg + "\n" + ee.Message;
			}
			return result;
		}
		/// <summary>
		/// 语言输出
		/// </summary>
		/// <param name="ctl">控制器</param>
		public static void KC_ViewBag_Language(Controller ctl)
		{
			var o = KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config();
			// Only these three settings are copied, so nothing else from the basic settings
			// reaches the page script.
			K_Web_Config_NoLogin k = new K_Web_Config_NoLogin()
			{
				page_login_check_count = o.page_login_check_count,
				page_login_check_type = o.page_login_check_type,
				iop_language_enable = o.iop_language_enable,
			};

			ctl.ViewBag.WebKIOP_Config_NoLogin = UsK_ViewBagJSONCreate("WebKIOP_Config_NoLogin", k);
		}

		/// <summary>
		/// IOP用户相关服务器端口与配置
		/// 声明用户
		/// </summary>
		public static MQTTConfigItem KC_UserConnMqtt_Para()
		{
			var cfg = UsKReadAppSettingTools.ReadSetting();
			var strjson = UsKJSONTools.SerializeObject(cfg.MQTT_Config.Web, true);
			// The serialize and deserialize round trip yields a separate MQTTConfigItem, so the
			// assignments below do not alter cfg.MQTT_Config.Web.
			MQTTConfigItem u = UsKJSONTools.DeserializeObject< MQTTConfigItem>(strjson);
			//从数据更新相关配置
			var web_config = KBasicConfigTools.KIOP_K_Web_Config_Config();
			u.connection.HostName = web_config.mqtt_serverip;
			u.connection.Port = web_config.mqtt_server_port;
			u.connection.PortHttps = web_config.mqtt_server_port_https;
			u.connection.mqtt_server_run_type = web_config.mqtt_server_run_type;
			u.connection.wsurl = "wss://" + u.connection.HostName + ":" + u.connection.PortHttps;
			u.connection.wsurl_self = "ws://" + u.connection.HostName + ":" + u.connection.Port;
			//注意数据为：http://127.0.0.1:8080
			if (u.connection.mqtt_server_run_type == 1) {
				u.connection.UserName = "";
				u.connection.Password = "";
				u.connection.wsurl = u.connection.HostName + ":" + u.connection.Port;
				u.connection.wsurl_self = u.connection.HostName + ":" + u.connection.Port;
			}
			return u;
		}
	}
}
