namespace Us.Standard.UsTools
{
    /// <summary>
    /// 建立 SqlSugar 客户端所用的数据库参数
    /// </summary>
    public class KDBToolsPara
    {
        public UsDBType dbType { get; set; }

        public string ConnString { get; set; }
    }

    /// <summary>
    /// SqlSugar 客户端的建立参数与标识
    /// </summary>
    public class KU_SqlSugar_P_Item
    {
        public string conn { get; set; }

        public UsDBType dbtype { get; set; }

        /// <summary>客户端标识（GUID）</summary>
        public string key { get; set; }
    }

    /// <summary>
    /// 实体主键的公共设置
    /// </summary>
    public class KPblTools
    {
        /// <summary>实体的自增主键属性名（亦为表的主键列）</summary>
        public const string _pbl_id = "iID";

        /// <summary>为 false 时 SqlSugar 映射实体时略去 _pbl_id 属性</summary>
        public static bool pbl_isenable = false;
    }
}
