namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// UsOther / GetList 的操作键
    /// </summary>
    public class UsOtherKey
    {
        /// <summary>
        /// 操作名
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 操作值
        /// </summary>
        public string value { get; set; }
    }
}
