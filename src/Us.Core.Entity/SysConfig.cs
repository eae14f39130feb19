using SqlSugar;

namespace Us.Core.Entity
{
    /// <summary>
    /// 扩充配置表（界面上看不到的配置，按 sSACID 存取）
    /// </summary>
    public class TB_SysRunAddConfig
    {
        /// <summary>自增主键</summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public string iID { get; set; }
        /// <summary>配置键</summary>
        public string sSACID { get; set; }
        /// <summary>分组</summary>
        public string sSACGroup { get; set; }
        /// <summary>名称</summary>
        public string sSACName { get; set; }
        /// <summary>配置值（对象为 JSON）</summary>
        public string sSACValue { get; set; }
        /// <summary>说明</summary>
        public string sSCInfo { get; set; }
        /// <summary>是否启用（1 启用）</summary>
        public string sIsEnable { get; set; }
    }

    /// <summary>
    /// 系统单个配置表（一个键一个值）
    /// </summary>
    public class TB_SysConfig
    {
        /// <summary>自增主键</summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public string iID { get; set; }
        /// <summary>配置键</summary>
        public string sCKey { get; set; }
        /// <summary>配置值</summary>
        public string sCValue { get; set; }
    }

    /// <summary>
    /// 一个配置项（键、值）
    /// </summary>
    public class UsKSysConfigItem
    {
        /// <summary>配置键</summary>
        public string CKey { get; set; }
        /// <summary>配置值</summary>
        public string CValue { get; set; }
    }

    /// <summary>
    /// AI 提示语表
    /// </summary>
    public class tb_ai_prompt
    {
        /// <summary>自增主键</summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>提示语键</summary>
        public string promptid { get; set; }
        /// <summary>类型（通用 等）</summary>
        public string prompttype { get; set; }
        /// <summary>名称</summary>
        public string promptname { get; set; }
        /// <summary>提示语内容</summary>
        public string promptcontent { get; set; }
    }
}
