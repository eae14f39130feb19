using System.Linq;
using Newtonsoft.Json;
using Us.Core.Entity;
using Us.Core.FrameWork;
using Us.Core.FrameWork.ElmeLin;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;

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
            TokenSSOUserInfo u = KTokenConfigTools.GetCache().Values.ToList()
                .Where(t => t != null && t.userid == para.UserID && t.expires >= now)
                .OrderByDescending(t => t.expires)
                .FirstOrDefault();
            if (u == null)
            {
                r.result = -1;
                r.msg = KRF_Tools.OBasic_CannotGetData;
                return r;
            }
            // 返回副本，调用方对它的修改不影响Token缓存
            r.result = 0;
            r.data = JsonConvert.DeserializeObject<TokenSSOUserInfo>(JsonConvert.SerializeObject(u));
            return r;
        }
    }
}
