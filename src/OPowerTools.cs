/*
 * Guards MVC actions by license flags and by role. Us_PowerCheck_IsHave reads the license key and
 * tests the character at the position of the requested feature. The check methods return null when
 * access is allowed; otherwise they return an error result built by UsK_ShowErrorInfo, which is a
 * JSON body for Ajax callers or the ErrorShow view for page requests. The administrator checks
 * compare the user's roleid with the admin role constants, and the super variant accepts only one
 * of them.
 */
using Us.Core.Entity;
using Us.Core.FrameWork.Utils;
using Us.Core.Resources;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System;

namespace Us.Core.FrameWork.ElmeLin
{
    public class OPowerTools
    {
        /// <summary>
        /// 权限是否存在--用于试用版本的限制（增加FUNC 关键标志）
        /// </summary>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static IActionResult Us_PowerCheckView(FuncMVC ModelID)
        {
            // Page variant: a failure renders the error view instead of JSON.
            return OPowerTools.Us_PowerCheck(ModelID, false);
        }
        /// <summary>
        /// 权限是否存在--用于试用版本的限制（增加FUNC 关键标志）
        /// </summary>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static IActionResult Us_PowerCheck(FuncMVC ModelID, bool isAjax = true)
        {
            if (!OPowerTools.Us_PowerCheck_IsHave(ModelID))
            {
                return UsK_ShowErrorInfo( UsKShowErrorType.General, isAjax);
            }
            // null means the feature is licensed; a non-null result is the error response.
            return null;
        }
        /// <summary>
        /// 权限是否存在--用于试用版本的限制（增加FUNC 关键标志）
        /// </summary>
        /// <param name="ModelID"></param>
        /// <returns></returns>
        public static bool Us_PowerCheck_IsHave(FuncMVC ModelID)
        {
            // Starts true and is cleared by each failing case.
            bool b_R = true;
            string sLicKey = KLicTools.SoftLicKey();
            // With no license key, no feature is allowed.
            if (string.IsNullOrEmpty(sLicKey))
            {
                b_R = false;
            }
            else
            {
                string ssLicKey = sLicKey;
                // Feature values are 1-based positions in the key: the feature with value 3 reads
                // index 2, so the key "1101" gives '0' and false.
                int iKey_Index = (int)ModelID - 1;
                if (ssLicKey.Length > iKey_Index)
                {
                    if (ssLicKey.Substring(iKey_Index, 1) != "1")
                    {
                        b_R = false;
                    }
                }
                else
                {
                    // A key shorter than the feature's position counts as not licensed.
                    b_R = false;
                }
            }
            return b_R;
        }
        public static IActionResult UsK_ShowErrorInfo(UsKShowErrorType t = UsKShowErrorType.General, bool isAjax = false, string msg = "")
        {
            if (isAjax)
            {
                APIResult c = new APIResult();
                // result carries the numeric value of the error type, and a non-empty msg replaces
                // the default text for that type.
                c.result = (int)t;
                c.msg = UsKShowErrorTypeTools.GetErrorMsg(t);
                if(!String.IsNullOrEmpty(msg))
                {
                    c.msg = msg;
                }
                string sContent= Us.Standard.UsTools.UsKJSONTools.SerializeObject(c);
                ContentResult result = new ContentResult();
                result.Content = sContent;
                // Sent with HTTP 200, so the failure shows only inside the JSON body.
                result.StatusCode = 200;
                return result;
            }
            else
            {
                // Page requests get the message text through UsErrorCode, replaced by msg when one
                // is given.
                string sKey = UsErrorCode((int)t);

                ViewResult vr = new ViewResult();
                vr.ViewName = "/Views/ErrorShow.cshtml";
                APIResult c = new APIResult();
                if (!String.IsNullOrEmpty(msg))
                {
                    sKey = msg;
                }
                c.msg = sKey;
                // A ViewResult created here has no ViewData, so one is built with an empty
                // metadata provider and the message is stored under the ErrorMsg key.
                var viewDictionary = new ViewDataDictionary(
                                            metadataProvider: new Microsoft.AspNetCore.Mvc.ModelBinding.EmptyModelMetadataProvider(),
                                            modelState: new Microsoft.AspNetCore.Mvc.ModelBinding.ModelStateDictionary());
                viewDictionary["ErrorMsg"] = sKey;
                vr.ViewData = viewDictionary;
                return vr;
            }



        }


        /// <summary>
        /// 错误代码 错误号语言 根据 键值 及 语言 返回相关的 KEY
        /// </summary>
        /// <param name="iKey"></param>
        /// <returns></returns>
        public static string UsErrorCode(int iKey)
        {
            int sVKey = iKey;
            UsKShowErrorType sKShowError = UsKShowErrorType.Login;
            try
            {
                // The number is cast to the error enum, and the message text for that value is
                // returned.
                sKShowError = (UsKShowErrorType)sVKey;
            }
            catch (Exception ex)
            {
            }
            string sR = UsKShowErrorTypeTools.GetErrorMsg(sKShowError);
            return sR;
        }

        /// <summary>
        /// 矿产资源系统公告 - 常见操作 - 权限检查相关函数 管理员判断
        /// 超级管理员用户 判断
        /// </summary>
        /// <param name="LoginUserInfo"></param>
        /// <returns></returns>
        public static bool UsK_Power_IsAdministrator(UsTokenUserInfo LoginUserInfo)
        {
            //判断是否为管理员
            string sUserRoleID = LoginUserInfo.roleid;
            // Either admin role constant counts as an administrator.
            if (sUserRoleID == UserType.UserAdministrator || sUserRoleID == UserType.UserYunAdmin)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 矿产资源系统公告 - 常见操作 - 权限检查相关函数 管理员判断
        /// </summary>
        /// <param name="LoginUserInfo"></param>
        /// <returns></returns>
        public static IActionResult UsK_Power_IsAdministrator_View(UsTokenUserInfo LoginUserInfo, bool isAjax = true)
        {
            bool b = UsK_Power_IsAdministrator(LoginUserInfo);
            if (!b)
            {
                //用户提示 需要系统管理员權限
                return UsK_ShowErrorInfo( UsKShowErrorType.NotAdministrator, isAjax);
            }
            // null means the user passed; otherwise the NotAdministrator error result is returned.
            return null;

        }
        /// <summary>
        /// 矿产资源系统公告 - 常见操作 - 权限检查相关函数 
        /// 管理员判断 - 超级管理员
        /// </summary>
        /// <param name="LoginUserInfo"></param>
        /// <returns></returns>
        public static bool UsK_Power_IsAdministrator_Super(UsTokenUserInfo LoginUserInfo)
        {
            //判断是否为管理员
            string sUserRoleID = LoginUserInfo.roleid;
            // Only UserAdministrator passes; UserYunAdmin does not.
            if (sUserRoleID == UserType.UserAdministrator)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 矿产资源系统公告 - 常见操作 - 权限检查相关函数  超级管理员
        /// </summary>
        /// <param name="LoginUserInfo"></param>
        /// <returns></returns>
        public static IActionResult UsK_Power_IsAdministrator_View_Super(UsTokenUserInfo LoginUserInfo, bool isAjax = true)
        {
            bool b = UsK_Power_IsAdministrator_Super(LoginUserInfo);
            if (!b)
            {
                //用户提示 需要系统管理员權限
                return UsK_ShowErrorInfo( UsKShowErrorType.NotAdministrator, isAjax);
            }
            // null on success, otherwise the same NotAdministrator error as the non-super check.
            return null;
        }
    }
}
