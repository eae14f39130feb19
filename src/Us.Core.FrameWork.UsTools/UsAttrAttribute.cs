/*
 * Marks one controller method with its login requirement; only one is allowed per method, and
 * overriding methods inherit it.
 */
using System;

namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// 标记控制器方法的登录要求，如 [UsAttr(AttrType.N)] 表示无需登录
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class UsAttrAttribute : Attribute
    {
        public UsAttrAttribute(AttrType attr)
        {
            // Stored read-only after construction.
            _Attr = attr;
        }

        /// <summary>
        /// 登录要求
        /// </summary>
        public AttrType _Attr { get; }
    }
}
