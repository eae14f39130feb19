/*
 * Maps an error-type value to the text shown to the user.
 */
using Us.Core.Entity;
using Us.Core.FrameWork.Resources;

namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 错误提示类型的文字
    /// </summary>
    public class UsKShowErrorTypeTools
    {
        /// <summary>
        /// 取错误类型的提示文字
        /// </summary>
        public static string GetErrorMsg(UsKShowErrorType t)
        {
            // Only Login, NotAdministrator and _403 have their own text, and only _403 draws on
            // the shared KRF_Tools resource; every other value falls to the default
            // no-function-permission text.
            switch (t)
            {
                case UsKShowErrorType.Login:
                    return "请先登录";
                case UsKShowErrorType.NotAdministrator:
                    return "需要系统管理员权限";
                case UsKShowErrorType._403:
                    return KRF_Tools.OBasic_NoPagePermission;
                default:
                    return "没有该功能的权限";
            }
        }
    }
}
