/*
 * Looks up a user's login details in the token cache of KTokenConfigTools. UsUserInfoService scans
 * all cached entries for the requested user and returns the unexpired one with the latest expiry,
 * wrapped in an APIResult.
 */
using System.Linq;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.ElmeLin;
using Us.Core.FrameWork.Resources;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 用户信息服务：KControlTools.GetLoginUserInfo 在进程缓存中找不到用户时调用；宿主注册实现（UsUserInfoService）
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// 登录用户信息：data 为 TokenSSOUserInfo，找不到时为 null
        /// </summary>
        APIResult UsUserLoginInfo(UserInfoPara para);
    }

    /// <summary>
    /// IUserInfoService 的实现：从登录凭证（Token）缓存中取该用户未过期、到期最晚的登录信息
    /// </summary>
    public class UsUserInfoService : IUserInfoService
    {
        public APIResult UsUserLoginInfo(UserInfoPara para)
        {
            APIResult r = new APIResult();
            var now = UsKDateTools.Now();
            // Example: entries expiring at 12:00 and 14:00 with now at 11:00 both pass the filter,
            // and the 14:00 entry is returned; at 15:00 neither passes.
            TokenSSOUserInfo u = KTokenConfigTools.GetCache().Values
                .Where(t => t.userid == para.UserID && t.expires >= now)
                .OrderByDescending(t => t.expires)
                .FirstOrDefault();
            // When nothing matches, result is -1 and data stays null.
            if (u == null)
            {
                r.result = -1;
                r.msg = KRF_Tools.OBasic_CannotGetData;
                return r;
            }
            r.data = u;
            return r;
        }
    }
}
