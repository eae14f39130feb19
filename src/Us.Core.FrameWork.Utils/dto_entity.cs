namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 按实体删除的参数（OBaseBLLService.DeleteByEntity_V5）
    /// </summary>
    public class dto_entity_delete
    {
        /// <summary>
        /// 实体对象，类名即表名
        /// </summary>
        public object entity { get; set; }
        /// <summary>
        /// key 字段的值列表（逗号分隔）
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// "1" 删除，其他只检查是否存在
        /// </summary>
        public string isdel { get; set; }
        /// <summary>
        /// 主键字段名
        /// </summary>
        public string key { get; set; }
    }

    /// <summary>
    /// 按实体导入的参数
    /// </summary>
    public class dto_entity_import
    {
    }
}
