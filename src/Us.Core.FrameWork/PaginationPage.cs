using System.Data;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 分页/列表请求的参数与结果
    /// </summary>
    public class PaginationPage
    {
        /// <summary>排序字段</summary>
        public string sKeyID { get; set; } = "";
        /// <summary>排序方式（asc / desc）</summary>
        public string sOrder { get; set; } = "";
        /// <summary>当前操作用户ID</summary>
        public string sMVCUserID { get; set; } = "";
        /// <summary>当前操作用户的组织ID</summary>
        public string sMVCOID { get; set; } = "";
        /// <summary>其它信息（当前角色ID）</summary>
        public string sOther { get; set; } = "";
        /// <summary>查询结果</summary>
        public DataTable dt { get; set; } = new DataTable();
    }
}
