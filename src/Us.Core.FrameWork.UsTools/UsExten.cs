using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsTools
{
    /// <summary>
    /// 字符串拆分工具
    /// </summary>
    public class UsExten
    {
        /// <summary>
        /// 按 "|" 拆分，同 UsKExten.Ext_Split（各项去掉前后空格，去掉空项）；null 得到空数组
        /// </summary>
        public static string[] UsSplit(string s)
        {
            return s.Ext_Split("|");
        }

        /// <summary>
        /// 逗号分隔的值变成 SQL IN 列表的内容，同 UsKExten.Ext_SplitIn
        /// </summary>
        public static string UsSplitIn(string s)
        {
            return s.Ext_SplitIn();
        }
    }
}
