/*
 * Extends the token-checking base controller with audit logging and shared view data. The base
 * OnActionExecuting first resolves the user and the request body. Each action then gets ViewBag
 * and ViewData entries built from the web configuration and the date helpers, and
 * KControlTools._UserInfo receives the resolved login state. Before logging, role id, user id and
 * oid are copied from LoginUserInfo into pPage, and the user is reloaded when its id is empty. The
 * entry is then handed with pPage to DBLogTools.
 */
namespace Us.Core.FrameWork.ElmeLin
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Filters;
    using System;
    using Us.Core.FrameWork.Utils;

    public class OBaseController : TBaseController
    {
        /// <summary>
        /// Order matters: the base call sets LoginUserInfo and CheckLogin, and SetCommonViewData
        /// passes both to KControlTools._UserInfo.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            base.OnActionExecuting(context);
            SetCommonViewData();
        }

        /// <summary>
        /// Log and LogKss differ only in the default for isRemoveLeftOne, which is true here and
        /// false in LogKss.
        /// </summary>
        [NonAction]
        public void Log(FuncMVC Func, string sTitle, object entity, bool isRemoveLeftOne = true)
        {
            SetPageUserInfo();
            DBLogTools.Log(Func, sTitle, entity, pPage, isRemoveLeftOne);
        }

        [NonAction]
        public void LogKss(FuncMVC Func, string sTitle, object entity, bool isRemoveLeftOne = false)
        {
            SetPageUserInfo();
            DBLogTools.Log(Func, sTitle, entity, pPage, isRemoveLeftOne);
        }

        /// <summary>
        /// Ensures LoginUserInfo exists and has a user id before its role id, user id and oid are
        /// written into pPage for the log entry.
        /// </summary>
        private void SetPageUserInfo()
        {
            if (LoginUserInfo != null)
            {
                if (string.IsNullOrEmpty(LoginUserInfo.userid))
                {
                    Reload_UserInfo();
                }
                pPage.sOther = LoginUserInfo.roleid;
                pPage.sMVCUserID = LoginUserInfo.userid;
                pPage.sMVCOID = LoginUserInfo.oid;
            }
            else
            {
                // A fresh UsTokenUserInfo keeps the property non-null; Reload_UserInfo then
                // replaces it whenever its userid is null or empty.
                LoginUserInfo = new UsTokenUserInfo();
                if (string.IsNullOrEmpty(LoginUserInfo.userid))
                {
                    Reload_UserInfo();
                }
                pPage.sOther = LoginUserInfo.roleid;
                pPage.sMVCUserID = LoginUserInfo.userid;
                pPage.sMVCOID = LoginUserInfo.oid;
            }
        }

        /// <summary>
        /// Serializes obj with SerializeObjectV2 and logs the JSON text with OprType.Login,
        /// whatever the title says.
        /// </summary>
        [NonAction]
        public void LogV2(FuncMVC Func, string sTitle, object obj)
        {
            SetPageUserInfo();
            string enTity_Json = Standard.UsTools.UsKJSONTools.SerializeObjectV2(obj);
            DBLogTools.Log(Func, OprType.Login, sTitle, enTity_Json, pPage);
        }

        private void SetCommonViewData()
        {
            Us.Core.Entity.K_Web_Config_Basic m_K_Web_Config_Basic = KBasicConfigTools.KIOP_K_Web_Config_Config();
            // Null or empty HTML snippets become an empty string, so views always receive a
            // string.
            string sOutHtmlJS = m_K_Web_Config_Basic.web_add_html;
            if (string.IsNullOrEmpty(sOutHtmlJS))
            {
                sOutHtmlJS = "";
            }
            ViewBag.web_add_html = sOutHtmlJS;
            string sOutHtmlIndex = m_K_Web_Config_Basic.web_add_index_html;
            if (string.IsNullOrEmpty(sOutHtmlIndex))
            {
                sOutHtmlIndex = "";
            }
            ViewBag.web_add_index_html = sOutHtmlIndex;
            ViewBag.IsLightThemeIFrame = m_K_Web_Config_Basic;
            ViewBag.gotourl = KControlTools.UsK_Get_GotoURL_NOEncode();
            ViewBag.tem = Standard.UsTools.UsKDateTools.UsToolsGetDateNow();
            // Both values use the same offset of -30 and differ only in their format, dashed or
            // slashed.
            ViewBag.dNowDay30 = Standard.UsTools.UsKDateTools.UsToolsGetDayMonth(-30, "yyyy-MM-dd");
            ViewBag.dNowDay31 = Standard.UsTools.UsKDateTools.UsToolsGetDayMonth(-30, "yyyy/MM/dd");
            // sDataTemp is normally the current date value as text. When web_jsdate_mode is 1 it
            // becomes the result of UsGetGUID(32), and that one value fills NowDay, NowDayNoB and
            // dDataTemp.
            string sDataTemp = Standard.UsTools.UsKDateTools.UsToolsGetDateNow(0).ToString();
            if (m_K_Web_Config_Basic.web_jsdate_mode == 1)
            {
                sDataTemp = Standard.UsTools.UsKGUIDTools.UsGetGUID(32);
            }

            ViewBag.dNowDay = "";
            ViewBag.NowDay = sDataTemp;
            ViewBag.NowDayNoB = sDataTemp;
            ViewBag.SelectAllOrNone = "" + Resources.KRF_Utils.Utils_SelectAllOrNone + "";
            ViewBag.sConstText = "";
            ViewData["dDataTemp"] = sDataTemp;
            ViewData["kBasicConfigTools"] = m_K_Web_Config_Basic;
            ViewData["addusbindex"] = "";
            // Hands over the login flag and user set during the base OnActionExecuting, so it must
            // run after the base call.
            KControlTools._UserInfo(this as Controller, CheckLogin, LoginUserInfo);
            string sListSelectVersion = "old";
            ViewBag.web_list_select_version = sListSelectVersion;
        }
    }
}
