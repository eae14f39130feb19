namespace Us.Core.Resources
{
    /// <summary>
    /// SQL：登录相关（KTokenConfigTools 以 String.Format 填入 {0}）
    /// </summary>
    public static class USSQL_KIOA
    {
        /// <summary>取 MMU 帐号的用户行；{0} 为登录帐号（单引号已转义）</summary>
        public static string SQL_MMU_Login_Check
        {
            get
            {
                return "SELECT sLoginID,sOID,sONAME,sRoleID,sToken,sUserEmail,sUserID,sUserName,sUserPIC,sUserSex,sUserTel"
                    + " FROM TB_UserInfo WHERE sLoginID='{0}' AND sIsMMU='1'";
            }
        }
    }
}
