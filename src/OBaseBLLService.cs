/*
 * Provides a base service whose methods build and run SQL against a shared IDbTools handle and
 * wrap outcomes in APIResult objects with localized messages from KRF_Tools. The constructor gets
 * both database handles, and the delete and update methods then run statements through res. Most
 * V3Basic helpers write into the one shared _apiresult field and return it, so every caller
 * receives the same object, and a later call overwrites the result and msg that an earlier caller
 * still holds. The overloaded UsSearchOrderBy methods produce sort text from page settings. The
 * GetList overloads return -1 with an error message.
 */
using SqlSugar;
using System;
using System.Data;
using System.Linq;


using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools.UsFile;
using Us.Core.Entity;
using Us.Core.FrameWork.UsDBTools;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.UsTools.WebMVC;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Basic;
using Us.Core.Resources; 
using Us.Core.Ext.EMail;
using Us.Standard.UsTools.Core;

namespace Us.Core.FrameWork.ElmeLin
{
    public class OBaseBLLService
    {
        /// <summary>
        /// 传统形式的主要变量
        /// </summary>
        public string sSQL = "";
        public string sSearch = ""; 
        /// <summary>
        /// Shared result object reused by the V3Basic helpers and the GetList overloads;
        /// DeleteByEntity replaces it with a fresh instance on each call, while the other helpers
        /// only overwrite fields, so a data value set earlier stays attached until something
        /// replaces it.
        /// </summary>
        public APIResult _apiresult = new APIResult();
        public int _listcount = 0;

        // 公共仓库
        public IDbTools res = null;
        public KSqlSugarClient res_KDB = null;

        public KU_Us_Opr_Para del_entity = new KU_Us_Opr_Para();
        public string sEx007d = "iID"; // SkySortInit 的默认排序字段，同 KSS_Basic_Tools 的 iID
        public string sSv1746d = "desc"; // SkySortInit 的默认排序方向，同 KSS_Basic_Tools 的 desc
        public string sEx008d = "RowNumber"; // UsRemove 从列表结果 pPage.dt 去掉的分页行号列

        public OBaseBLLService()
        {
            // Both handles come from GetInstance factories at construction; every SQL call in this
            // class goes through res.
            res_KDB = KSqlSugarClientTools.GetInstance();

            res = DBCacheTools.GetInstance();
        }

        #region "DataTable 相关动作"
        /// <summary>
        /// Excel 导入到 ADO.NET DataTable 格式
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public DataTable UsToolsExcel2DataTable(string sPath,string SheetName = "Sheet1")
        {
            DataTable dt = new DataTable();
            // The incoming path is first mapped by UsKMapPath.UsPath, so callers may pass a path
            // form that this mapping accepts rather than a resolved file path; the empty DataTable
            // created above is simply replaced by the reader's result.
            sPath = UsKMapPath.UsPath(sPath);
            dt = UsExcelRTools.UsReadExcelFile(sPath,SheetName);
            return dt;
        }

        /// <summary>
        /// Excel 到 ADO.NET DataSet 能力
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="isExcel"></param>
        /// <returns></returns>
        public DataSet UsToolsExcel2DataSet(string sPath, bool isExcel)
        {
            return null;
        }
        #endregion

        #region "Interface 方法（0.继承类是 1.聚合类是，2.是方法）"
        /// <summary>
        /// 主要用于数据收集动作（统计分析，计算除法等）
        /// </summary>
        public APIResult UsOther(UsOtherKey Key)
        {
            return null;
        }
        #endregion

        #region "关于DBTools 相关动作"
        /// <summary>
        /// 新方法的核心接口工具 ：V5.1 版本
        /// </summary>
        /// <returns></returns>
        public IDbTools UsGetDBTools()
        {
            return res;
        }
        #endregion

        #region "纯接口方式： 5.0 处理"
        public APIResult GetList(UsOtherKey Key, object objType, ref PaginationPage pPage)
        {
            // Callers of this overload get result -1 and the not-implemented message; no query
            // runs and pPage is left unchanged.
            _apiresult.result = -1;
            _apiresult.msg = KRF_Tools.OBasic_InterfaceNotImplemented;
            return _apiresult;
        }
        #endregion

        #region "公共接口：  V5.0 处理 "
        /// <summary>
        /// 获取对象 ： 通过Entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult V5_GetEntityByEntityObj(object entity)
        {
            return null;
        }
        /// <summary>
        /// 通过Entity 更新对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult V5_UpdateByEntity(object entity, string sPrimaryKeyName)
        {
            // Uses a new APIResult instead of the shared field, so only result is set (the
            // database call's return value) and msg keeps its default.
            APIResult r = new APIResult();
            r.result = res.UpdateByEntity(entity, sPrimaryKeyName);
            return r;
        }
        /// <summary>
        /// 通过Entity 删除对象
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult V5_DeleteByEntity(dto_entity_delete entity)
        {
            return DeleteByEntity_V5(entity); 
        }
        #endregion

        #region "废弃的方法：5.2 后逐渐废弃"

        /// <summary>
        /// 直接实现的解耦方式（4.19增加）
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public APIResult DeleteByEntity_V5(dto_entity_delete entity)
        {
            
            APIResult r = new APIResult();
            // The table name is the lower-cased runtime type name of the wrapped entity object, so
            // an entity of type Order_Item targets table order_item.
            string sTableName = entity.entity.GetType().Name.ToLower();
            string sIDList = entity.id;
            // 增加防止SQL 注入
            sIDList = UsKExtenV5.Ext5_SQLBadChar(sIDList);
            // Only the exact string "1" selects a real delete; any other value, including null,
            // builds a select 1 query over the same rows instead.
            bool IsDelete = entity.isdel == "1";
            string sSQL = "";
            // The local sSQL here shadows the field, so this method leaves the field's last
            // statement untouched.
            if (IsDelete == false)
            {
                sSQL = "select 1 from " + sTableName + " where ";
            }
            else
            {
                sSQL = "delete from " + sTableName + " where ";
            }
            sIDList = UsKExten.Ext_SplitIn(sIDList);
            if (entity.key == KPblTools._pbl_id)
            {
                // For the standard id key, -1 is placed at the start of the IN list; ids "3,5"
                // give "in (-1,3,5)".
                sSQL = sSQL + " " + KPblTools._pbl_id + " in (-1," + sIDList + ") ";
            }
            else 
            { 
                // A non-standard key column name is passed through the same bad-character filter
                // as the ids before being concatenated into the statement.
                sSQL = sSQL + " " + UsKExtenV5.Ext5_SQLBadChar(entity.key) + " in (" + sIDList + ") ";

            }
            string sReturn = res.ExecuteSQLScalar(sSQL);
            // An empty scalar result is treated as success and returns r in its default state; any
            // returned value sets result -1 with the cannot-delete message.
            if (string.IsNullOrEmpty(sReturn))
            {
                return r;
            }
            else
            {
                r.result = -1;
                r.msg = KRF_Tools.OBasic_CannotDelete;
                return r;
            }
        }
        /// <summary>
        /// 公共的凡是需要用到的删除方法
        /// </summary>
        /// <param name="sTableName"></param>
        /// <param name="sIDList"></param>
        /// <returns></returns>
        public APIResult DeleteByEntity(string sTableName, string sIDList, string sSQLAdd = "")
        {
            // Forwards with IsDelete false, keeping the optional extra condition.
            return DeleteByEntity(sTableName, sIDList, false, sSQLAdd);
        }
       
        public APIResult DeleteByEntity(string sTableName, string sIDList, bool IsDelete, string sSQLAdd = "")
        {
            // A fresh APIResult is assigned to the shared field, so results returned by earlier
            // calls are no longer the object this call changes.
            _apiresult = new APIResult();
            sTableName = sTableName.ToLower();
            // 增加防止SQL 注入
            sIDList = UsSQLCharSearchBad.UsSQLSearchBadCharV2_In(sIDList);
            // Writes to the sSQL field, so after the call it holds the last statement sent; table
            // "User" with ids "3,5" gives "delete from user where <id column> in ( 3,5 ) ".
            sSQL = "delete from " + sTableName + " where " + KPblTools._pbl_id + " in ( " + sIDList + " ) ";
            if (IsDelete == true)
            {
                sSQL = "delete from " + sTableName + " where " + KPblTools._pbl_id + " in ( " + sIDList + " ) ";
            }
            //增加条件
            if (!string.IsNullOrEmpty(sSQLAdd))
            {
                // The extra condition is appended raw after " and "; it is not passed through the
                // bad-character filter applied to the id list.
                sSQL = sSQL + " and " + sSQLAdd;
            }
            string sReturn = res.ExecuteSQLScalar(sSQL);
            if (string.IsNullOrEmpty(sReturn))
            {
                return _apiresult;
            }
            else
            {
                _apiresult.result = -1;
                _apiresult.msg = KRF_Tools.OBasic_CannotDelete;
                return _apiresult;
            }
        }
        /*这是方法1的例子*/
        public APIResult V3Basic_AddByEntityHave()
        {
            // Reports the key-exists code from BasicEntity.KeyIDIsHave without touching data.
            _apiresult.result = BasicEntity.KeyIDIsHave;
            _apiresult.msg = KRF_Tools.OBasic_PrimaryKeyExists;
            return _apiresult;
        }
        // 在统一的标识符情况下，可以直接获取数据：这是好处
        /// <summary>
        /// 公共的原始方法
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public APIResult V3Basic_GetEntityToAPIResult(Object o)
        {
            if (o != null)
            {
                // 0 means the object was found and -100 means null; data is set to o in both
                // cases, so a miss clears any earlier data.
                _apiresult.result = 0;
                _apiresult.msg = KRF_Tools.OBasic_DataRetrievalOK;
            }
            else
            {
                _apiresult.result = -100;
                _apiresult.msg = KRF_Tools.OBasic_CannotGetValidData;
            }
            _apiresult.data = o;
            return _apiresult;
        }

        /// <summary>
        /// 公共的添加方法
        /// </summary>
        /// <param name="iReturn"></param>
        /// <returns></returns>
        public APIResult V3Basic_AddByEntityAPIResult(int iReturn)
        {
            // The caller's return code is stored unchanged; only 0 counts as success, so 1 and -1
            // both get the add-failed message.
            _apiresult.result = iReturn;
            if (_apiresult.result == 0)
            {
                _apiresult.msg = KRF_Tools.OBasic_AddSuccess;
            }
            else
            {
                _apiresult.msg = KRF_Tools.OBasic_AddFailed;
            }
            return _apiresult;
        }
        /// <summary>
        /// 公共的更新方法
        /// </summary>
        /// <param name="iReturn"></param>
        /// <returns></returns>
        public APIResult V3Basic_UpdateByEntityAPIResult(int iReturn)
        {
            // Same rule as the add helper: 0 selects the success message and any other code the
            // failure message.
            _apiresult.result = iReturn;
            if (_apiresult.result == 0)
            {
                _apiresult.msg = KRF_Tools.OBasic_UpdateSuccess;
            }
            else
            {
                _apiresult.msg = KRF_Tools.OBasic_UpdateFailed;
            }
            return _apiresult;
        }
        
        /// <summary>
        /// 仅仅转换一下
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public APIResult V3Basic_GetListToAPIResult(APIResult r, ref PaginationPage pPage)
        {
            // Only a non-zero result has its message replaced; r is returned as given, and pPage
            // is not read or changed.
            if (r.result != 0)
            {
                r.msg = KRF_Tools.OBasic_CannotGetDatabase;
            }

            return r;
        }

        #region "公共的字段排序"
        public string UsSearchOrderBy(PaginationPage pPage)
        {
            // The output has a leading " order by ", so it is appended directly to a query; sKeyID
            // "iID" with sOrder "desc" yields " order by iID desc".
            string sOrderby = " order by " + pPage.sKeyID + " " + pPage.sOrder; 
            return sOrderby;
        }
        public string UsSearchOrderBy(PaginationPage pPage,string tablename)
        {
            // Qualifies the sort column with the table name, giving for example " order by t.iID
            // desc".
            string sOrderby = " order by " + tablename + "." + pPage.sKeyID + " " + pPage.sOrder;
            return sOrderby;
        }


        /// <summary>
        /// V4.3 版本
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="objType"></param>
        /// <param name="pPage"></param>
        /// <returns></returns>
        public APIResult GetList(UsOtherKey Key, object objType, ref KU_Page pPage)
        {
            // Same behaviour as the KSS_Page overload: result -1 with the call-interface error
            // message.
            _apiresult.result = -1;
            _apiresult.msg = KRF_Tools.OBasic_CallInterfaceReportError;
            return _apiresult;
        }
        /// <summary>
        /// 处理排序
        /// </summary>
        /// <param name="pPage"></param>
        public void UsSearchOrderBy(ref KU_Page pPage, string tablename = "")
        {
            // An orderbysql value that is already set wins and is left as is; defaults apply only
            // when it is empty.
            if (string.IsNullOrEmpty(pPage.para.orderbysql) == true)
            {
                if (string.IsNullOrEmpty(pPage.para.orderkey) == true)
                {
                    // Missing key and direction default to Sequence and asc; with orderkey empty,
                    // order "desc" and tablename "t" the result is "t.Sequence desc". Unlike the
                    // PaginationPage overloads, no "order by" prefix is added.
                    pPage.para.orderkey = "Sequence";
                }
                if (string.IsNullOrEmpty(pPage.para.order) == true)
                {
                    pPage.para.order = "asc";
                }
                if (string.IsNullOrEmpty(tablename) == true)
                {
                    pPage.para.orderbysql = pPage.para.orderkey + " " + pPage.para.order;
                }
                else
                {
                    pPage.para.orderbysql = tablename + "." + pPage.para.orderkey + " " + pPage.para.order;
                }
            }
        }

        /// <summary>
        /// V3.7.2 更新
        /// </summary>
        /// <returns></returns>
        public string UsKU_DeleteTableName(System.Type t,KSqlSugarClient res_KDB)
        {
            // The parameter shadows the field, so the case rule follows the client passed in; type
            // Foo_Bar becomes FOO_BAR on Oracle and foo_bar otherwise.
            if (res_KDB.para.dbtype == UsDBType.Oracle)
            {
                return t.Name.ToUpper();
            }
            return t.Name.ToLower();
        }
        #endregion
        #endregion

        /// <summary>
        /// 列表的专门方式（V4.0处理）
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="objType"></param>
        /// <param name="pPage"></param>
        /// <returns></returns>
        public APIResult GetList(UsOtherKey Key, object objType, ref KSS_Page pPage)
        {
            // The KSS_Page overload also reports failure, result -1, without running any query.
            _apiresult.result = -1;
            _apiresult.msg = KRF_Tools.OBasic_CallInterfaceReportError;
            return _apiresult;
        }
    }
}
