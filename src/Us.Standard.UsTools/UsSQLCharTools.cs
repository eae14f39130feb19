namespace Us.Standard.UsTools
{
    /// <summary>
    /// 条件之间的连接方式
    /// </summary>
    public enum UsSQLCharLType
    {
        /// <summary>不加连接词</summary>
        None = 0,
        /// <summary>and</summary>
        And = 1
    }

    /// <summary>
    /// 条件的比较方式
    /// </summary>
    public enum UsSQLCharOType
    {
        /// <summary>字段 = '值'</summary>
        Equal = 0,
        /// <summary>字段 in ('值')：值是调用方已处理好单引号、用 ',' 连接的列表</summary>
        In = 1
    }

    /// <summary>
    /// 拼接 SQL 查询条件
    /// </summary>
    public class UsSQLCharTools
    {
        /// <summary>
        /// 生成一个查询条件片段，如 " and t.UsUserID = 'x' "。值为空时返回 ""（不加条件）。
        /// Equal 的值中单引号写成两个；In 的值原样放进 ('...')，由调用方处理单引号。
        /// sTable：字段前的表名或别名（空则不加）；isNumber：调用方都传 false，值总按文本加引号；
        /// isWhere：为 true 时片段以 " where " 开头（用于还没有 where 的 SQL），不加 lType 连接词。
        /// </summary>
        public static string UsSQLSearchJoin(string sField, string sValue, UsSQLCharOType oType,
            UsSQLCharLType lType = UsSQLCharLType.None, string sTable = null, bool isNumber = false, bool isWhere = false)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return "";
            }
            string sName = string.IsNullOrEmpty(sTable) ? sField : sTable + "." + sField;
            string sCond;
            if (oType == UsSQLCharOType.In)
            {
                sCond = sName + " in ('" + sValue + "')";
            }
            else
            {
                sCond = sName + " = '" + sValue.Ext_SQLBadChar() + "'";
            }
            string sPrefix;
            if (isWhere)
            {
                sPrefix = " where ";
            }
            else if (lType == UsSQLCharLType.And)
            {
                sPrefix = " and ";
            }
            else
            {
                sPrefix = " ";
            }
            return sPrefix + sCond + " ";
        }
    }

    /// <summary>
    /// 处理拼入 SQL 的查询值
    /// </summary>
    public class UsSQLCharSearchBad
    {
        /// <summary>
        /// 放进 SQL 字符串常量（'{0}'）的值：单引号写成两个；null 得 ""
        /// </summary>
        public static string UsSQLSearchBadCharV2(string s)
        {
            return s.Ext_SQLBadChar();
        }

        /// <summary>
        /// 逗号分隔的值变成 IN 列表的内容："a,b" 得 'a','b'（单引号写成两个），同 UsKExten.Ext_SplitIn
        /// </summary>
        public static string UsSQLSearchBadCharV2_In(string s)
        {
            return s.Ext_SplitIn();
        }
    }
}
