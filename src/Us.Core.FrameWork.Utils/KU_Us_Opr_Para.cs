namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// KU 方式的操作（删除）参数
    /// </summary>
    public class KU_Us_Opr_Para
    {
        /// <summary>
        /// ID 列表（逗号分隔）
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// "1" 删除，其他只检查
        /// </summary>
        public string isdel { get; set; }
        /// <summary>
        /// 主键字段名
        /// </summary>
        public string key { get; set; }
    }
}
