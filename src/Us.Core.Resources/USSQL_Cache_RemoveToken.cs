namespace Us.Core.Resources
{
    /// <summary>
    /// SQL：用户登录 Token 表 TB_UserInfo_Token（KTokenConfigTools 以 String.Format 填入 {0}）
    /// </summary>
    public static class USSQL_Cache_RemoveToken
    {
        /// <summary>读取全部 Token</summary>
        public static string SQL_Cache_User_Token_002
        {
            get { return "SELECT sToken,sUserID,sLoginID,sTokenInfo,dEndDate FROM TB_UserInfo_Token"; }
        }

        /// <summary>按 Token 删除；{0} 为 'a','b' 形式的列表</summary>
        public static string SQL_Cache_User_Token_003
        {
            get { return "DELETE FROM TB_UserInfo_Token WHERE sToken IN ({0})"; }
        }

        /// <summary>删除到期的 Token；{0} 为当前时间</summary>
        public static string SQL_Cache_User_Token_004
        {
            get { return "DELETE FROM TB_UserInfo_Token WHERE dEndDate < '{0}'"; }
        }

        /// <summary>按用户ID删除其 Token；{0} 为 'a','b' 形式的列表</summary>
        public static string SQL_Cache_User_Token_005
        {
            get { return "DELETE FROM TB_UserInfo_Token WHERE sUserID IN ({0})"; }
        }
    }
}
