namespace Us.Core.FrameWork
{
    /// <summary>
    /// 通用的结果代码（写入 APIResult.result）
    /// </summary>
    public class BasicEntity
    {
        /// <summary>主键已存在</summary>
        public const int KeyIDIsHave = -101;
        /// <summary>没有添加的权限</summary>
        public const int NotPowerAdd = -102;
    }
}
