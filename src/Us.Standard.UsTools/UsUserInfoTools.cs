/*
 * Keeps login user details in a static, process-wide concurrent map keyed by user ID; entries stay
 * until they are replaced or the process ends, and other processes do not see them.
 */
using System.Collections.Concurrent;
using Us.Core.Entity;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 登录用户信息的进程内缓存，Key=用户ID
    /// </summary>
    public class UsUserInfoTools
    {
        private static ConcurrentDictionary<string, TokenSSOUserInfo> users = new ConcurrentDictionary<string, TokenSSOUserInfo>();

        /// <summary>
        /// 取用户的登录信息，没有则返回 null
        /// </summary>
        public static TokenSSOUserInfo UserInfoGet(string sUserID)
        {
            // ConcurrentDictionary rejects null keys, so a null ID is answered here with null
            // instead of an exception.
            if (sUserID == null)
            {
                return null;
            }
            TokenSSOUserInfo u;
            users.TryGetValue(sUserID, out u);
            return u;
        }

        /// <summary>
        /// 保存（或替换）用户的登录信息
        /// </summary>
        public static void UserInfoSet(TokenSSOUserInfo u)
        {
            // A later save for the same userid replaces the earlier one; a null u or null userid
            // throws.
            users[u.userid] = u;
        }
    }
}
