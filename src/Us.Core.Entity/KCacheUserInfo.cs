using System.Collections.Generic;

namespace Us.Core.Entity
{
    /// <summary>
    /// 用户缓存，Key=小写的用户ID
    /// </summary>
    public class KCacheUserInfo
    {
        /// <summary>用户列表</summary>
        public Dictionary<string, KCacheUserInfo_Item> list { get; set; } = new Dictionary<string, KCacheUserInfo_Item>();
    }

    /// <summary>
    /// 缓存中的用户
    /// </summary>
    public class KCacheUserInfo_Item
    {
        /// <summary>登录帐号</summary>
        public string loginid { get; set; }
        /// <summary>用户ID</summary>
        public string userid { get; set; }
        /// <summary>用户名</summary>
        public string username { get; set; }
        /// <summary>用户的房间组</summary>
        public KCacheUserInfo_Item_RoomGroup roomlist { get; set; }
    }

    /// <summary>
    /// 房间组
    /// </summary>
    public class KCacheUserInfo_Item_RoomGroup
    {
        /// <summary>组ID（--ALL-- 为全部房间）</summary>
        public string gid { get; set; }
        /// <summary>是否全部房间</summary>
        public bool isall { get; set; }
        /// <summary>房间ID，逗号分隔</summary>
        public string roomidlist { get; set; }
        /// <summary>房间ID列表</summary>
        public List<string> lroomid { get; set; }
    }
}
