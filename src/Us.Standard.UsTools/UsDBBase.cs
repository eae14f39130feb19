namespace Us.Standard.UsTools
{
    /// <summary>
    /// 数据库相关的公共常量
    /// </summary>
    public class UsDBBase
    {
        /// <summary>多个字段/参数之间的分隔符（如 "姓名|年龄"）</summary>
        public const string DBParameterSplit = "|";
    }
}
