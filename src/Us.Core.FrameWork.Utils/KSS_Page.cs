namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 列表请求的分页与排序（KSS 方式）；orderkey、order 可由URL填写
    /// </summary>
    public class KSS_Page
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
        /// 完整的排序子句（字段而非属性，URL绑定不会写入它）
        /// </summary>
        public string orderbysql;
        /// <summary>
        /// 分页与返回结果
        /// </summary>
        public APIResultKTSList apidata { get; set; } = new APIResultKTSList();
    }
}
