/*
 * Plain holder with eight string properties describing the logged-in user for page scripts; it has
 * no logic, and any property left unset stays null.
 */
namespace Us.Core.Entity
{
    /// <summary>
    /// 页面脚本中的登录用户信息（window.userInfo）
    /// </summary>
    public class KUserJSON
    {
        public string guid { get; set; }
        public string userid { get; set; }
        public string uloginid { get; set; }
        public string uname { get; set; }
        public string utel { get; set; }
        public string uroleid { get; set; }
        public string uoid { get; set; }
        public string coid { get; set; }
    }
}
