using Microsoft.AspNetCore.Http;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 当前请求的 HttpContext（宿主需注册 IHttpContextAccessor 并设置 UsServiceLocator.Instance）
    /// </summary>
    public class UsHttpContext
    {
        /// <summary>
        /// 当前请求；没有服务容器或不在请求中时为 null
        /// </summary>
        public static HttpContext Current
        {
            get
            {
                var accessor = UsServiceLocator.Instance?.GetService(typeof(IHttpContextAccessor)) as IHttpContextAccessor;
                return accessor?.HttpContext;
            }
        }
    }
}
