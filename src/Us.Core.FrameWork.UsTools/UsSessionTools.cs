using Microsoft.AspNetCore.Http;

namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// 当前请求的会话（宿主需启用 Session 中间件）
    /// </summary>
    public class UsSessionTools
    {
        public UsSessionTools(ISession session)
        {
            Session = session;
        }

        /// <summary>
        /// 当前请求的会话
        /// </summary>
        public ISession Session { get; }
    }
}
