namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 分页列表的返回结果
    /// </summary>
    public class APIResultKTSList : APIResult
    {
        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 每页条数
        /// </summary>
        public int pagesize { get; set; }
    }
}
