using System;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 通用编号工具
    /// </summary>
    public class UsKGPTools
    {
        private static readonly object _lock = new object();
        private static long _last = 0;

        /// <summary>
        /// 按当前时间生成新编号（yyyyMMddHHmmssfff），同一进程内不重复
        /// </summary>
        public static string UsKDoIt_NewTimeID()
        {
            lock (_lock)
            {
                long id = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                if (id <= _last)
                {
                    id = _last + 1;
                }
                _last = id;
                return id.ToString();
            }
        }
    }
}
