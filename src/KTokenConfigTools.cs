/*
 * Keeps login tokens in a process-wide cache of TokenSSOUserInfo records keyed by the lowercased
 * token string, backed by a database table reached through dbTools. GetCache loads the whole table
 * on first use or after the cache is dropped. The add, remove, lookup and expiry methods work on
 * that dictionary under cacheLock and run the matching SQL. Login flows build a user record from a
 * DataRow, give it a new token key and an expiry, then store it through Token_Add; full logins
 * also write cookies and per-request user info. Lookups turn a token string into a UsTokenUserInfo
 * whose state is Fail, OK or Expired.
 */
using Us.Core.Entity;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.Utils;
using Us.Core.Resources;
using Us.Standard.UsTools;
using System;
using System.Collections.Generic;
using System.Data;

namespace Us.Core.FrameWork.ElmeLin
{
    /// <summary>
    ///  用户登录Token管理
    ///    用户Token保存在COOKIES里
    /// 
    ///    使用GLOBAL缓存时，初始化必须在启动处进行初始化，以免在多线程访问时，导致重复初始化
    ///     注：缓存并没有依赖性，如需依赖性，可用文件缓存进行配合
    /// </summary>
    public class KTokenConfigTools
    {
        /// <summary>
        /// Holds one dictionary of the loaded tokens, keyed by the lowercased token string;
        /// dropping it makes the next GetCache reload from the database.
        /// </summary>
        private static UsKICacheTools<Dictionary<String, TokenSSOUserInfo>> cacheTools = new UsKICacheTools<Dictionary<string, TokenSSOUserInfo>>();  //缓存管理
        /// <summary>
        /// Shared by the methods that rebuild, read or change the cached dictionary, so a load and
        /// an edit do not interleave.
        /// </summary>
        private static object cacheLock = new object();
        /// <summary>
        /// Each database step below runs only when this is non-null; when it is null the methods
        /// work on the in-memory cache alone and loads return an empty table.
        /// </summary>
        public static IDbTools dbTools = DBCacheTools.GetInstance();

        public static void CacheUpdate()
        {
            // Only drops the cached dictionary; the reload happens on the next GetCache.
            cacheTools.RemoveCache();
        }
        /// <summary>
        /// 执行这里，防止在多线程情况下，由于初始化再次读取数据库
        /// </summary>
        public static void CacheInit()
        {
            // Dropping the cache first forces GetCache to miss and load the table now, rather than
            // on the first request.
            cacheTools.RemoveCache();
            GetCache();
        }
        /// <summary>
        /// 移除数据
        /// </summary>
        /// <param name="sID"></param>
        public static void Cache_User_Token_Remove(String sID)
        {
            String sSQL = USSQL_Cache_RemoveToken.SQL_Cache_User_Token_005;
            // sID is passed through UsSplitIn and formatted into the delete template.
            sSQL = String.Format(sSQL, UsExten.UsSplitIn(sID));
            if (dbTools != null)
            {
                dbTools.ExecuteSQL(sSQL);
                // The dictionary is not edited here; dropping the cache makes the next GetCache
                // rebuild it from the table that just changed.
                CacheUpdate();
            }
        }

        /// <summary>
        /// 获取所有的Token缓存 Key=TokenID
        /// </summary>
        /// <returns></returns>
        public static Dictionary<String, TokenSSOUserInfo> GetCache()
        {
            //性能优化  加锁机制， 避免重复查询 
            //GLOAB模式下，一次查询，补提升IIS的性能
            Dictionary<String, TokenSSOUserInfo> cacheData = cacheTools.GetCache<Dictionary<String, TokenSSOUserInfo>>();
            // Fast path: a cached dictionary is returned without taking the lock.
            if (cacheData != null)
            {
                return cacheData;
            }
            else
            {
                //使用锁的情况下 只做补偿初始化 
                lock (cacheLock)
                {
                    // On a miss, the whole token table is read and parsed under the lock and then
                    // stored as the new cached dictionary.
                    cacheData = Cache_Init();
                    //保存到缓存
                    cacheTools.SetCache(cacheData);
                }
                return cacheData;
            }
        }
        

        /// <summary>
        /// 使用 ID 获取 TOKEN 变量
        /// </summary>
        /// <param name="TokenID"></param>
        /// <returns></returns>
        public static TokenSSOUserInfo Token_GetByTokenID(String TokenID)
        {
            Dictionary<String, TokenSSOUserInfo> TokenList = GetCache();
            //键值为小写，与 Cache_Init 一致
            TokenID = TokenID.ToLower();
            // Read under the same lock that add and remove use, since those change this dictionary
            // in place.
            lock (cacheLock)
            {
                if (TokenList.ContainsKey(TokenID))
                {
                    return TokenList[TokenID];
                }
            }
            // An unknown token gives null, which Token_GetUserCheck turns into the Fail state.
            return null;
        }

        /// <summary>
        /// 检查  获取用户信息 并检查状态 进行返回  状态  1 失效 2 过期 3 有效
        /// </summary>
        /// <param name="TokenID"></param>
        /// <returns></returns>
        public static UsTokenUserInfo Token_GetUserCheck(String TokenID)
        {
            //检查缓存是否存在
            TokenSSOUserInfo tsinfo = Token_GetByTokenID(TokenID);
            // No cached entry: the result carries only the requested token and Fail; ids and
            // expiry stay unset.
            if (tsinfo == null)
            {
                UsTokenUserInfo tokenInfo_NO = new UsTokenUserInfo {
                     tstate= UsTokenState.Fail,
                      token= TokenID
                };
                return tokenInfo_NO;
            }
            // Found: identity fields and expiry are copied and the state starts as OK. It becomes
            // Expired only when expires is strictly before now, e.g. expires 10:00 with now 10:05
            // gives Expired, while expires 10:05 with now 10:00 stays OK.
            UsTokenUserInfo userInfo = new UsTokenUserInfo
            {
                oid = tsinfo.oid,
                roleid = tsinfo.roleid,
                userid = tsinfo.userid,
                tendtime = tsinfo.expires,
                tstate = UsTokenState.OK,
                token = tsinfo.token
            };

            //检查有效期时 根据当前时间 超出则记数
            if (userInfo.tendtime< Us.Standard.UsTools.UsKDateTools.Now())
            {
                //在线时间失效
                userInfo.tstate = UsTokenState.Expired;
            }
            return userInfo;
        }

        /// <summary>
        /// 移除TOKEN并更新缓存
        /// </summary>
        /// <param name="TokenIDList"></param>
        public static void Token_RemoveToken(String TokenIDList)
        {
            //移除缓存
            Dictionary<String, TokenSSOUserInfo> TokenList = GetCache();
            lock (cacheLock)
            {
                // The argument is a comma-separated list. Each item is lowercased to match the
                // cache keys, while the SQL below receives the list as given; for "AbC,def" the
                // keys "abc" and "def" are removed.
                string[] strA = TokenIDList.Ext_Split(",");
                foreach (string s in strA)
                {
                    string sTokenKey = s.ToLower();
                    if (TokenList.ContainsKey(sTokenKey))
                    {
                        TokenList.Remove(sTokenKey);
                    }
                }
                // The edited dictionary is written back to the cache before the database delete
                // runs, and both happen inside the lock.
                cacheTools.SetCache(TokenList);
                if (dbTools != null)
                {
                    string sSQL = USSQL_Cache_RemoveToken.SQL_Cache_User_Token_003;
                    // The original, not lowercased, list is passed through Ext_SplitIn into the
                    // delete template.
                    sSQL = String.Format(sSQL, UsKExten.Ext_SplitIn(TokenIDList));

                    dbTools.ExecuteSQL(sSQL);
                }

            }
        }

        /// <summary>
        /// 根据列表清理过期数据
        ///     作用：
        ///         当用户登录时才调用
        /// </summary>
        public static void Token_ExpiresClear()
        {
            // Getting the dictionary first may trigger a full load from the table before its
            // expired rows are deleted.
            Dictionary<String, TokenSSOUserInfo> TokenList = GetCache();
            List<String> removeT = new List<string>();

            //清理数据库
            if (dbTools != null)
            {
                string sSQL = USSQL_Cache_RemoveToken.SQL_Cache_User_Token_004;
                // The current time string from UsToolsGetNow is formatted into the delete
                // template.
                sSQL = String.Format(sSQL, UsKDateTools.UsToolsGetNow());
                dbTools.ExecuteSQL(sSQL);
            }
            //清理缓存
            lock (cacheLock)
            {
                // One timestamp is used for the whole pass, so every entry is judged against the
                // same instant.
                DateTime nowTime = UsKDateTools.Now();
                foreach (KeyValuePair<string, TokenSSOUserInfo> kvp in TokenList)
                {
                    if (kvp.Value.expires < nowTime)
                    {
                        // Keys are collected first and removed after the loop, because removing
                        // from a Dictionary while enumerating it throws InvalidOperationException.
                        removeT.Add(kvp.Key);
                    }
                }
                for (int i = 0; i < removeT.Count; i++)
                {
                    TokenList.Remove(removeT[i]);
                }
            }
        }

        /// <summary>
        /// 重数据库中初始化数据到内存前
        /// </summary>
        /// <returns></returns>
        private static Dictionary<String, TokenSSOUserInfo> Cache_Init()
        {
            Dictionary<String, TokenSSOUserInfo> TokenList = new Dictionary<string, TokenSSOUserInfo>();
            // An empty table, as returned when dbTools is null, yields an empty dictionary.
            DataTable data = Cache_QueryAll();
            for (int i = 0; i < data.Rows.Count; i++)
            {
                DataRow dr = data.Rows[i];
                TB_UserInfo_Token tUserToken = new TB_UserInfo_Token();
                tUserToken.sTokenInfo = dr["sTokenInfo"].Ext_IsDBNull();
                TokenSSOUserInfo tokeninfo = new TokenSSOUserInfo();
                // Only the sTokenInfo column is read; it holds the JSON that Token_Add serialized,
                // and the record is rebuilt from it.
                tokeninfo = UsKJSONTools.DeserializeObject<TokenSSOUserInfo>(tUserToken.sTokenInfo);
                //键值 转小写适用于.NET CORE的COOKIES验证 不强制修改数据库COOKIES保存的ID数据格式
                string sTokenKey = tokeninfo.token.ToLower();
                // If two rows share a token after lowercasing, the first row read is kept and
                // later ones are skipped, so Add never meets a duplicate key.
                if(!TokenList.ContainsKey(sTokenKey))
                {
                    TokenList.Add(sTokenKey, tokeninfo);
                }
                
            }
            return TokenList;
        }

        /// <summary>
        /// 加载数据库中的Token数据
        /// </summary>
        /// <returns></returns>
        private static DataTable Cache_QueryAll()
        {
            string sSQL = USSQL_Cache_RemoveToken.SQL_Cache_User_Token_002;
            DataTable configDataTable = new DataTable();

            if (dbTools != null)
            {
                // Fills the table from the select template; when dbTools is null the returned
                // table has no rows.
                dbTools.ExecuteSQL(sSQL, ref configDataTable);
            }

            return configDataTable;
        }

        /// <summary>
        /// 系统内部调用 该函数，并没有检查该用户是否可登录
        /// 密码的检查在登录函数里面进行检查
        /// </summary>
        public static void Token_Add(TokenSSOUserInfo token)
        {
            // The row keeps token, user id and login id as columns, while the full record goes
            // into sTokenInfo as JSON, which Cache_Init reads back.
            TB_UserInfo_Token tUserToken = new TB_UserInfo_Token
            {
                sToken = token.token,
                sUserID= token.userid,
                sLoginID= token.loginid
            };
            tUserToken.sTokenInfo = UsKJSONTools.SerializeObjectV3(token,true,true,true);
            // The date column stores the expiry in the YYMMDD format of UsKDateTools.
            tUserToken.dEndDate = UsKDateTools.UsToolsDateFormat(token.expires, UsDateToolsFormat.YYMMDD);


            //更新库中数据
            if (dbTools != null)
            {
                dbTools.AddByEntity(tUserToken);
            }
            // The cache is updated even when dbTools is null, so the token still resolves in this
            // process.
            Token_Add_Cache(token);
        }

        /// <summary>
        /// 仅 更新缓存数据
        /// </summary>
        /// <param name="c"></param>
        private static void Token_Add_Cache(TokenSSOUserInfo c)
        {

            // Works on the dictionary returned by GetCache, which loads it first if the cache was
            // empty.
            Dictionary<String, TokenSSOUserInfo> TokenList = GetCache();
            //键值为小写，与 Cache_Init 一致
            string sTokenKey = c.token.ToLower();

            lock (cacheLock)//GLOBAL锁，防止恶意登录
            {
                //判断TOKEN字典中是否存在如果存在 就移除掉旧的 改为新
                if (TokenList.ContainsKey(sTokenKey))
                {
                    // Removing before Add makes a repeated token replace the old entry instead of
                    // Add throwing on a duplicate key.
                    TokenList.Remove(sTokenKey);
                }
                TokenList.Add(sTokenKey, c);
            }
        }

        /// <summary>
        /// 生成 用户Token秘钥字符串
        /// </summary>
        /// <param name="sUserID"></param>
        /// <param name="isMMU"></param>
        /// <returns></returns>
        public static string CreateUserTokenKey(string sUserID, bool isMMU = false)
        {
            // The random part comes from UsGetGUID; the prefix ties it either to the user id or to
            // the MMU root account.
            string sToken = UsKGUIDTools.UsGetGUID(32);
            if (isMMU)
            {
                //根路径获取会出现 ROOT/uuu 这里使用字符串能让用户无感知
                sToken = "ROOTuuu" + sToken;
            }
            else
            {
                sToken = sUserID + "uuu" + sToken;
            }

            // The whole key is lowercased, matching the lowercase cache keys; e.g. user id "Ab"
            // gives "abuuu" followed by the lowercased random part.
            return sToken.ToLower();
        }
        /// <summary>
        /// 兼容旧函数，后续弃用
        /// </summary>
        /// <param name="sNToken"></param>
        /// <returns></returns>
        public static UsTokenUserInfo UsNTokenGetUserInfo(String sNToken)
        {
            // Same result as Token_GetUserCheck.
            return Token_GetUserCheck(sNToken);
        }
        /// <summary>
        /// 新版网站系统 获取当前登录会员的信息
        /// 或者  或者后台用户的信息
        /// 语法糖（默认用户）
        /// </summary>
        /// <returns></returns>
        public static UsTokenUserInfo UsNTokenGetUserInfo()
        {
            // Uses AttrType.ADMIN as the default.
            return KTokenConfigTools.UsNTokenGetUserInfoV2(AttrType.ADMIN);
        }
        /// <summary>
        /// 新版网站系统 获取当前登录会员的信息
        /// 或者  或者后台用户的信息
        /// 支持前台和后台调用
        /// </summary>
        /// <returns></returns>
        public static UsTokenUserInfo UsNTokenGetUserInfoV2(AttrType attrtype)
        {
            // Reads the token string stored for this attrtype, then checks it against the cache.
            String sNToken = UsUserIDTools.UsK_GetTokenStr(attrtype);
            return KTokenConfigTools.UsNTokenGetUserInfo(sNToken);
        }
        /// <summary>
        /// 数据集转换登录成功后的会员信息
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="isMMU"></param>
        /// <returns></returns>
        public static TokenSSOUserInfo KIOP_GetLoginInfo(DataRow dr,bool isMMU=false)
        {
            try
            {
                // Maps the row's columns into a new record; any failure, such as a missing column,
                // is caught and yields null.
                TokenSSOUserInfo tSSOUserInfo = new TokenSSOUserInfo
                { 
                    logindate = UsKDateTools.UsToolsGetNow(),
                    loginid= dr["sLoginID"].Ext_IsDBNull(),
                    oid = dr["sOID"].Ext_IsDBNull(),
                    oname = dr["sONAME"].Ext_IsDBNull(),
                    roleid = dr["sRoleID"].Ext_IsDBNull(),
                    token = dr["sToken"].Ext_IsDBNull(),
                    useremail = dr["sUserEmail"].Ext_IsDBNull(),
                    userid = dr["sUserID"].Ext_IsDBNull(),
                    username = dr["sUserName"].Ext_IsDBNull(),
                    userpic = dr["sUserPIC"].Ext_IsDBNull(),
                    usersex = dr["sUserSex"].Ext_IsDBNull(),
                    usertel = dr["sUserTel"].Ext_IsDBNull()
                };
                //赋予TOKEN
                tSSOUserInfo.token = KTokenConfigTools.CreateUserTokenKey(tSSOUserInfo.userid, isMMU);
                // The token read from the row has just been replaced with a new key. The expiry is
                // now plus page_login_token_hours, e.g. 8 hours at 09:00 gives 17:00.
                K_Web_Config_Basic_Setting config = KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config();
                tSSOUserInfo.expires = UsKDateTools.Now().AddHours(config.page_login_token_hours);
                return tSSOUserInfo;
            }
            catch (Exception exp)
            {
                // Callers must handle null; KIOP_Auto_GetMMUToken checks for it.
                return null;
            }
        }
        /// <summary>
        /// 登录成功后：设置许可证相关信息
        ///     COOKIES及缓存
        /// </summary>
        /// <param name="_LoginUserInfo"></param>
        /// <param name="userstate"></param>
        public static void KIOP_SetLoginCookies(ref TokenSSOUserInfo _LoginUserInfo, int userstate)
        {
            //设置TOKEN
            KIOP_SetLoginCookies_Token(ref _LoginUserInfo, userstate);
            //设置COOKIES
            UsCookiesTools.KIOP_Cookies_SetLogin(_LoginUserInfo);
            //设置进程相关操作
            UsUserInfoTools.UserInfoSet(_LoginUserInfo);

        }
        /// <summary>
        /// 登录成功后：设置许可证相关信息
        ///     仅Token
        /// </summary>
        /// <param name="_LoginUserInfo"></param>
        /// <param name="userstate"></param>
        public static void KIOP_SetLoginCookies_Token(ref TokenSSOUserInfo _LoginUserInfo, int userstate)
        {
            // userstate 1 gets a fixed far-future expiry, and any other value gets now plus
            // page_login_token_hours. Either way the record's earlier expiry is replaced in place
            // through ref before Token_Add stores it.
            if (userstate == 1)
            {
                _LoginUserInfo.expires = "2099-01-01".Ext_ToDateTime();
            }
            else
            {
                K_Web_Config_Basic_Setting config = KBasicConfigTools.KIOP_K_Web_Config_Basic_Setting_Config();
                _LoginUserInfo.expires = UsKDateTools.Now().AddHours(config.page_login_token_hours);
            }
            //设置TOKEN
            KTokenConfigTools.Token_Add(_LoginUserInfo);
        }
        /// <summary>
        /// MMU 程序处理方案 获取用户TOKEN
        ///     
        /// </summary>
        /// <returns></returns>
        public static string KIOP_Auto_GetMMUToken(string sLoginID)
        {
            String sMMUToken = "";
            //检查MMU账户
            string sSQL = USSQL_KIOA.SQL_MMU_Login_Check;
            // Single quotes are doubled before the login id is placed into the SQL text.
            sSQL = String.Format(sSQL, sLoginID?.Replace("'", "''"));
            DataTable dtMMUUser = new DataTable();
            if (dbTools != null)
            {
                dbTools.ExecuteSQL(sSQL, ref dtMMUUser);

                // Only the first matching row is used.
                if (dtMMUUser.Rows.Count > 0)
                {
                    //取得 MMU帐号 并模拟TOKEN
                    TokenSSOUserInfo LoginUserInfo = new TokenSSOUserInfo();
                    // isMMU true makes the new key start with ROOTuuu instead of the user id.
                    LoginUserInfo = KTokenConfigTools.KIOP_GetLoginInfo(dtMMUUser.Rows[0], true);

                    //存储token到配置文件里面和 cookies配置
                    if (LoginUserInfo != null)
                    {
                        // userstate 1 gives the long-lived expiry; only the token is stored here,
                        // and no cookie is written.
                        KTokenConfigTools.KIOP_SetLoginCookies_Token(ref LoginUserInfo, 1);
                        sMMUToken = LoginUserInfo.token;
                    }
                }
            }

            // Empty string when dbTools is null, when no row matches, or when the row could not be
            // mapped.
            return sMMUToken;
        }
    }
}
