namespace Us.Core.FrameWork
{
    /// <summary>
    /// 接口返回结果：result 为 0 表示成功，其它值表示失败的代码
    /// </summary>
    public class APIResult
    {
        /// <summary>结果代码（0 成功）</summary>
        public int result { get; set; } = 0;
        /// <summary>提示信息</summary>
        public string msg { get; set; } = "";
        /// <summary>返回的数据</summary>
        public object data { get; set; }
    }
}
