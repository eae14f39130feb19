/*
 * Keeps a user dictionary, keyed by lower-cased UsUserID, built from Us_E_USER rows and the
 * room-group data in Us_I_RoomGroup. GetCache returns the object held in cs, or builds it through
 * _GetCache and stores it. CacheReload drops it and rebuilds it, while CacheUpdate(key) reloads
 * one user and swaps that entry under lockGobj. Every lookup goes through GetCache first, so the
 * first read triggers the database load, and both queries run on the shared static res.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.Entity;
using Us.Standard.UsTools;

//20200701 Us.Core.FrameWork.ElmeLin 增補
//  1.UserInfoCacheTools --cache user本身相關.
  
namespace Us.Core.FrameWork.ElmeLin
{
  public class UserInfoCacheTools
  {
    //20210623 舊含糊命名 for compatible 過渡用
    public static void CacheUpdate()
    {
      CacheReload();
    }

    //20210623 重設載入方法命名 --除同名 外 其它一定會重新刷新!~
    public static void CacheReload()
    {
      cs.RemoveCache();
      // After the removal, GetCache finds nothing in cs, so it queries the database again and
      // stores the new object.
      GetCache();
    }

    public static void CacheUpdate(String key)
    {
      KCacheUserInfo temp = GetCache();
      // Keys are stored lower-cased, so lookups and removals use the lowered key.
      key = key.ToLower();
      lock (lockGobj)
      {
        if (temp.list.ContainsKey(key))
        {
          temp.list.Remove(key);
        }
        // This queries only the rows whose UsUserID equals key. If the user no longer exists, the
        // entry stays removed instead of being re-added.
        KCacheUserInfo temp_new = _GetCache(key);
        if (temp_new.list.ContainsKey(key))
        {
          temp.list.Add(key, temp_new.list[key]);
        }
      }
    }

    public static KCacheUserInfo_Item GetCacheByKey(String key)
    {
      KCacheUserInfo _dick = GetCache();
      key = key.ToLower();
      lock (lockGobj)
      {
        if (_dick.list.ContainsKey(key))
        {
          return _dick.list[key];
        }
      }
      // A user missing from the dictionary yields null, so callers must check for it.
      return null;
    }

    public static KCacheUserInfo_Item_RoomGroup GetCacheByKey_List(String key)
    {
      KCacheUserInfo_Item item = GetCacheByKey(key);
      if (item == null)
      {
        // An unknown user gets an empty, non-"all" group instead of null, so callers can read
        // lroomid directly.
        return new KCacheUserInfo_Item_RoomGroup() { isall = false, gid = "", lroomid = new List<string>(), roomidlist = "", };
      }
      return item.roomlist;
    }

    public static KCacheUserInfo GetCache()
    {
      var temp = cs.GetCache<KCacheUserInfo>();
      //----check 
      if (temp != null)
      {
        return temp;
      }

      lock (LockGobj_UserCache)
      {
        // The build runs under LockGobj_UserCache, and the result is written to cs after the lock
        // is released.
        temp = _GetCache();
      }

      cs.SetCache(temp);
      return temp;
    }

    static KCacheUserInfo _GetCache(String filterby_userkey = "")
    {
      KCacheUserInfo res_cache = new KCacheUserInfo();

      //Init first.
      DataTable user_res = new DataTable();
      user_res = queryUserdatasPack(filterby_userkey);
      //---------
      Dictionary<string, KCacheUserInfo_Item_RoomGroup> _dict_roomgroup = GetRoomGroupDATA();
      for (int i = 0; i < user_res.Rows.Count; i++)
      {
        DataRow row = user_res.Rows[i];
        KCacheUserInfo_Item res_item = new KCacheUserInfo_Item
        {
          loginid = UsKExten.Ext_IsDBNull(row["UsLoginID"]),
          userid = UsKExten.Ext_IsDBNull(row["UsUserID"]),
          username = UsKExten.Ext_IsDBNull(row["UsUserName"])
        };

        #region 部門設定
        //temp gid~~~
        KCacheUserInfo_Item_RoomGroup res_item_gid = new KCacheUserInfo_Item_RoomGroup
        {
          gid = UsKExten.Ext_IsDBNull(row["UsRoomGroupID"])
        };
        // The group id picks the mode: "--ALL--" sets isall, "" means no rooms, and any other id
        // copies that group's room string and list. For example, "G1" takes G1's Roomids and split
        // list, while an id missing from Us_I_RoomGroup copies nothing.
        if (res_item_gid.gid == "--ALL--")
        {
          res_item_gid.isall = true;
        }
        else if (res_item_gid.gid == "")
        {
          res_item_gid.isall = false;
        }
        else
        {
          if (_dict_roomgroup.ContainsKey(res_item_gid.gid))
          {
            KCacheUserInfo_Item_RoomGroup res_db = _dict_roomgroup[res_item_gid.gid];
            res_item_gid.roomidlist = res_db.roomidlist;
            res_item_gid.lroomid = res_db.lroomid;
          }
        }
        #endregion

        res_item.roomlist = res_item_gid;
        // Rows without a user id are skipped only after their room group has been built.
        if (String.IsNullOrEmpty(res_item.userid))
        {
          continue;//not async.. ~~20210623 不應該有此詭異的資料存在吧~
        }
        // If user ids repeat, the first row read is kept. Keys are lower-cased, as the lookups expect.
        if (!res_cache.list.ContainsKey(res_item.userid.ToLower()))
        {
          res_cache.list.Add(res_item.userid.ToLower(), res_item);
        }
      }
      return res_cache;
    }

    static DataTable queryUserdatasPack(String filterby_userkey = "")
    {
      DataTable res = new DataTable();

      string sqltxt = @"SELECT * FROM [dbo].[Us_E_USER] ";
      // _GetCache passes an empty key for the full load, and CacheUpdate passes one user id.
      sqltxt += UsSQLCharTools.UsSQLSearchJoin("UsUserID", filterby_userkey, UsSQLCharOType.Equal, UsSQLCharLType.And, null, false, true);
      UserInfoCacheTools.res.ExecuteSQL(sqltxt, ref res);
      return res;
    }

    static Dictionary<string, KCacheUserInfo_Item_RoomGroup> GetRoomGroupDATA()
    {

      DataTable res_rg = new DataTable();
      res_rg = queryRG();
      Dictionary<string, KCacheUserInfo_Item_RoomGroup> res_dict = new Dictionary<string, KCacheUserInfo_Item_RoomGroup>();
      for (int i = 0; i < res_rg.Rows.Count; i++)
      {
        DataRow row = res_rg.Rows[i];
        KCacheUserInfo_Item_RoomGroup item = new KCacheUserInfo_Item_RoomGroup()
        {
          gid = UsKExten.Ext_IsDBNull(row["ID"]),
          roomidlist = UsKExten.Ext_IsDBNull(row["Roomids"])
        };
        item.lroomid = item.roomidlist.Ext_SplitList(",");
        // Add throws if Us_I_RoomGroup returns the same ID twice, which aborts the whole cache
        // build.
        res_dict.Add(item.gid, item);
      }
      return res_dict;
    }

    static DataTable queryRG()
    {
      DataTable res = new DataTable();
      string sqltxt = @"SELECT ID,Roomids FROM [dbo].[Us_I_RoomGroup] ";
      UserInfoCacheTools.res.ExecuteSQL(sqltxt, ref res);
      return res;
    }

    /// <summary>
    /// cs holds the single cached KCacheUserInfo. lockGobj guards reads and single-key edits of its
    /// dictionary, and LockGobj_UserCache guards the full build.
    /// </summary>
    static UsKICacheTools<KCacheUserInfo> cs = new UsKICacheTools<KCacheUserInfo>();
    static Object lockGobj = new Object();
    static Object LockGobj_UserCache = new Object();
    public static IDbTools res = DBCacheTools.GetInstance();
  }
}
