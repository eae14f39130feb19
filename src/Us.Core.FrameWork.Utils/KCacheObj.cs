using System.Collections.Generic;

namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 键值缓存对象（键为小写的配置键，值为配置原文）
    /// </summary>
    public class KCacheObj
    {
        /// <summary>缓存的键值</summary>
        public Dictionary<string, string> list { get; } = new Dictionary<string, string>();
    }
}
