using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 宿主的服务容器；宿主启动时设置 Instance（如 UsServiceLocator.Instance = app.Services）
    /// </summary>
    public class UsServiceLocator
    {
        public static IServiceProvider Instance { get; set; }
    }
}
