/*
 * Holds one shared interface label, the select-all/select-none toggle text.
 */
namespace Us.Core.FrameWork.Resources
{
    /// <summary>
    /// 框架通用的界面文字
    /// </summary>
    public static class KRF_Utils
    {
        public static string Utils_SelectAllOrNone => "全选/全不选";
    }
}
