namespace Us.Core.Entity
{
    /// <summary>
    /// 平台默认值
    /// </summary>
    public class KIOPDefault
    {
        /// <summary>默认单位（组织）OID</summary>
        public const string oid = "1";
    }
}
