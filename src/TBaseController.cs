/*
 * Base MVC controller that runs before each action. It opens session helpers and finds the
 * action's attribute type by reflection. It then resolves the token user and, unless the request
 * was rejected, parses the request body into USDict. CheckTokenInfo stores the resolved user in
 * LoginUserInfo and clears CheckLogin for actions marked AttrType.N. Action code reads USDict
 * through USDictGetJson or the DictToEntity helpers, which also pass pPage along. The public
 * fields are state that derived controllers read and set.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;

namespace Us.Core.FrameWork.ElmeLin
{
    public class TBaseController : Controller
    {
        public UsTools.UsSessionTools SessionTools;

        /// <summary>
        /// When false, OnActionExecuting skips CheckTokenInfo entirely, leaving LoginUserInfo
        /// unset, and parses the body directly.
        /// </summary>
        public bool IsCheckTokenInfo = true;

        public bool IsReceiveLog = true;

        /// <summary>
        /// Request context handed to body parsing and entity conversion, and in derived code to the
        /// log calls.
        /// </summary>
        public PaginationPage pPage = new PaginationPage();

        public string sSQL = "";

        public string USTemp = "";

        /// <summary>
        /// Holds the body values parsed in OnActionExecuting. It stays an empty dictionary when
        /// parsing is turned off or the request is rejected.
        /// </summary>
        public Dictionary<string, object> USDict = new Dictionary<string, object>();

        public string USJsonStr = "";

        public string sModeInfo = "";

        public int iReturn = 0;

        public bool UsUserIsHavePower = true;

        public string sOID = "69AD465AD13388294788CC327130DC99";

        public UsOtherKey Key = new UsOtherKey();

        //接口的报告日志
        public APIResult _apiresult = new APIResult();

        /// <summary>
        /// 用来控制请求是否进行TOKEN检查
        /// </summary>
        public bool CheckLogin = true;

        /// <summary>
        /// Set true only when the token state is RefreshT140.
        /// </summary>
        public bool UserIsLogin = false;

        /// <summary>
        /// 用来控制请求是否需要转化实体类
        /// </summary>
        public bool IsGetDictFromBody = true;

        public bool isKUser = true;

        public KU_Us_Opr_Para del_entity = new KU_Us_Opr_Para();
        public KU_Page kuPage = new KU_Page();

        public KSS_Page kss_page = new KSS_Page();
        public dto_entity_delete kss_del_entity = new dto_entity_delete();
        public dto_entity_import kss_import_entity = new dto_entity_import();

        private UsTokenUserInfo _LoginUserInfo;
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            base.OnActionExecuting(context);

            // Recreated on every request from the current HttpContext session.
            SessionTools = new Us.Core.FrameWork.UsTools.UsSessionTools(context.HttpContext.Session);
            //获取该次操作的动作
            string action = base.RouteData.Values["action"].ToString();
            //反射获取用户控制器信息，为了后期简化代码
            var k = context.Controller.GetType();
            // Attribute type found by controller type and action name. For AttrType.N,
            // CheckTokenInfo turns off the login requirement.
            UsTools.AttrType at = KControlTools.UsGetAttrInfo(k, action);
            //处理权限问题
            if (IsCheckTokenInfo)
            {
                bool bPostMS = CheckTokenInfo(context, at);
                // bPostMS is true only when the user was rejected, and then the body is left
                // unparsed.
                if (!bPostMS)
                {
                    //解析KJSON报文
                    if (IsGetDictFromBody)
                    {
                        USDict = UsJSONTools.UserMVCToolsGetJson(context.HttpContext.Request, pPage, ref USJsonStr, IsReceiveLog);
                    }
                }
            }
            else
            {
                //解析KJSON报文
                if (IsGetDictFromBody)
                {
                    USDict = UsJSONTools.UserMVCToolsGetJson(context.HttpContext.Request, pPage, ref USJsonStr, IsReceiveLog);
                }
            }
        }
        public UsTokenUserInfo LoginUserInfo
        {
            get
            {
                {
                    return _LoginUserInfo;
                }
            }
            set { _LoginUserInfo = value; }
        }
        /// <summary>
        /// Resolves the token user for the attribute type and stores it in LoginUserInfo before
        /// deciding anything. For RefreshT140 it calls UserNoPower with its extra true flag and
        /// returns false. Otherwise it returns true, after calling UserNoPower, only while
        /// CheckLogin is still true.
        /// </summary>
        private bool CheckTokenInfo(ActionExecutingContext c, AttrType o)
        {
            bool bPostMS = false;
            UsTokenUserInfo m = new UsTokenUserInfo();
            m = KTokenConfigTools.UsNTokenGetUserInfoV2(o);
            LoginUserInfo = m;

            // An N action is never counted as rejected, because CheckLogin is cleared before it is
            // tested.
            if (o == AttrType.N)
            {
                CheckLogin = false;
            }
            if (m.tstate == UsTokenState.RefreshT140)
            {
                UserIsLogin = true;
                KControlTools.UserNoPower(c, m, o, true);
            }
            else
            {
                //用户未登录，返回自定义信息
                if (CheckLogin)
                {
                    bPostMS = true;
                    KControlTools.UserNoPower(c, m, o);
                }
            }
            return bPostMS;
        }
        /// <summary>
        /// 系统运行过程中如果系统基础配置修改了，需执行此方法，否则需等待用户退出重新登录再应用系统基础配置
        /// 更新用户token信息，否则，下次请求，可能读取的还是旧值
        /// 用户在登录时，会选择角色进行登录，此处只获取当前有效角色的配置下的token信息，所以需要配置不同角色的token配置时
        /// 1.方案一：所有token配置都使用同一套
        /// 2.方案二：一个用户只设置一个角色，同时配置相应角色的token配置
        /// 此方案适用系统权限非常规范的情况下
        /// </summary>
        [NonAction]
        [ApiExplorerSettings(IgnoreApi = true)]
        public void Reload_UserInfo(Us.Core.FrameWork.UsTools.AttrType attrtype = AttrType.Y)
        {
            UsTokenUserInfo m = new UsTokenUserInfo();
            m = KTokenConfigTools.UsNTokenGetUserInfoV2(attrtype);
            LoginUserInfo = m;
        }


        [NonAction]
        public object UsUserMVCToolsDictToEntity(object entity, bool isXss = true)
        {
            // Fills the given entity from USDict, passing pPage and the isXss flag, which defaults
            // to true.
            return UsJSONTools.UsUserMVCToolsDictToEntity(USDict, entity, pPage, isXss);
        }

        [NonAction]
        public object UsUserMVCToolsDictToEntityRTM(object entity, bool isXss = true)
        {
            return UsJSONTools.UsUserMVCToolsDictToEntityRTM(USDict, entity, pPage, isXss);
        }

        [NonAction]
        public object UsUserMVCToolsDictToEntityKU(object entity, bool isXss = true)
        {
            return UsJSONTools.UsUserMVCToolsDictToEntityRTM(USDict, entity, pPage, isXss);
        }

        [NonAction]
        public object USDictGetJson(string sKey)
        {
            // The lookup uses the lowercased key, so only entries stored under lowercase keys are
            // found. A missing key yields an empty string.
            sKey = sKey.ToLower();
            //.Net平台下字典对象获取不到会抛出异常
            object m = new object();
            m = "";
            if (USDict.Keys.Contains(sKey))
            {
                m = USDict[sKey];
            }
            return m;
        }
    }
}
