namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 列表请求的分页与排序（KU 方式）
    /// </summary>
    public class KU_Page
    {
        public KU_Page_Para para { get; set; } = new KU_Page_Para();
    }

    /// <summary>
    /// KU_Page 的参数
    /// </summary>
    public class KU_Page_Para
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        public string orderkey { get; set; }
        /// <summary>
        /// 排序方向：asc / desc
        /// </summary>
        public string order { get; set; }
        /// <summary>
        /// 完整的排序子句
        /// </summary>
        public string orderbysql { get; set; }
    }
}
