using System;
using System.IO;
using Microsoft.Extensions.Hosting;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 虚拟/相对路径转物理路径
    /// </summary>
    public class UsKMapPath
    {
        /// <summary>
        /// "~/a/b"、"./a/b"、"a/b" 转为应用根目录（宿主的 ContentRoot，没有宿主时 AppContext.BaseDirectory）下的物理路径；
        /// 已是绝对路径的原样返回
        /// </summary>
        public static string UsPath(string sPath)
        {
            if (sPath.StartsWith("~"))
            {
                sPath = sPath.Substring(1).TrimStart('/', '\\');
            }
            // Path.Combine keeps a rooted path as it is.
            IHostEnvironment env = UsServiceLocator.Instance?.GetService(typeof(IHostEnvironment)) as IHostEnvironment;
            string sRoot = env?.ContentRootPath ?? AppContext.BaseDirectory;
            return Path.GetFullPath(Path.Combine(sRoot, sPath));
        }
    }
}
