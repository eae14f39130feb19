/*
 * Shared service helpers for an empty-key test, paging defaults, column removal and turning one
 * query row into a dictionary. They rely on inherited members such as res and the sEx007d,
 * sSv1746d and sEx008d values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.UsTools;
using Us.Core.FrameWork.UsTools.WebMVC;
using Us.Standard.UsTools;
using Us.Standard.UsTools.Basic;
using Us.Standard.UsTools.Core;
using Us.Core.Resources;


namespace Us.Core.FrameWork.ElmeLin
{
    public class OBaseService : OBaseBLLService
    {
        public int iReturn = 0;
        //这个主要为了判空是否为ID
        public bool BaseKeyIDIsHave(string sKeyID)
        {
            // Returns true when the key is null or empty, that is, when no ID was supplied.
            bool IsNullKey = false;
            if (String.IsNullOrEmpty(sKeyID))
            { IsNullKey = true; }
            return IsNullKey;
        }


        /// <summary>
        /// 默认排序初始化
        /// </summary>
        /// <param name="pPage">分页对象（引用类型）</param>
        public void SkySortInit(ref PaginationPage pPage)
        {
            // Only empty fields are filled, so a caller's own key and order are kept; the defaults
            // come from sEx007d and sSv1746d.
            if (string.IsNullOrEmpty(pPage.sKeyID))
            {
                pPage.sKeyID = sEx007d;
            }
            if (string.IsNullOrEmpty(pPage.sOrder))
            {
                pPage.sOrder = sSv1746d;
            }

        }


        /// <summary>
        /// 通用删除，删除表列
        /// </summary>
        /// <param name="iReturn"></param>
        /// <param name="pPage"></param>
        public void UsRemove(int iReturn, ref PaginationPage pPage)
        {
            // The iReturn parameter hides the iReturn field. The column is removed only when the
            // passed value is 0 and the table has that column.
            if (iReturn == 0)
            {
                if (pPage.dt.Columns.Contains(sEx008d))
                {
                    pPage.dt.Columns.Remove(sEx008d);
                }
            }
        }
       
        public APIResult UsK_SQLToDict(string sSQL,string RemoveColumn = "")
        {
          
            DataTable tbl = new DataTable();
            // The ExecuteSQL result code is not checked here; ZGetDictRew reports only an empty
            // table, as -1.
            res.ExecuteSQL(sSQL, ref tbl);
            return ZGetDictRew(tbl, RemoveColumn);
        }
        private APIResult ZGetDictRew(DataTable dt, string RemoveColumn = "")
        {
            APIResult AR = new APIResult();
            if (dt.Rows.Count == 0)
            {
                AR.result = -1;
                AR.msg = KRF_Tools.OBasic_CannotGetData;
                return AR;
            }
            // Only the first row is converted into the dictionary returned in data, with
            // RemoveColumn passed to the conversion; any further rows are ignored.
            DataRow drow = dt.Rows[0];
            AR.data = (Dictionary<string, object>)UsKDict_SetTools.UsKDataTableToDictEntity(drow, RemoveColumn);
            return AR;

        }

    }
}
