/*
 * Two static checks for the data layer: one turns a search string into an extra SQL AND condition,
 * and the other reports a conflict when two non-empty values are equal. Neither method touches
 * shared state.
 */
using SqlSugar;

using System;
using Us.Core.FrameWork.Resources;

using Us.Core.Entity;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
    public class UsKDBAddTools
    {

        /// <summary>
        /// 查询条件生成，可转换客户区单独解析的条件，如代码块
        /// </summary>
        /// <param name="sSearch"></param>
        /// <returns></returns>
        public static string UsBLLDataCheck_SQLCheck(string sSearch)
        {
            string sSearchSQL = "";
            if (!string.IsNullOrEmpty(sSearch) && sSearch.Trim().Length >= 2)
            {
                // The search string is trimmed and its first two characters are dropped, so
                // "##x=1" becomes "  AND x=1 \r\n", while any input shorter than two characters
                // after trimming yields an empty string.
                sSearch = sSearch.Trim().Substring(2);
                sSearchSQL = "  AND " + sSearch + " \r\n";
            }
            return sSearchSQL;
        }
        /// <summary>
        /// 检查两个变量是否一致，如果一致表示无法操作
        /// </summary>
        /// <param name="s1">变量1</param>
        /// <param name="s2">变量2</param>
        /// <param name="sMsg">一致情况下返回的信息</param>
        /// <returns></returns>
        public static APIResult UsBLLDataCheck_IsEqual(string s1, string s2, string sMsg)
        {
            APIResult api = new APIResult() { result = 0 };
            // If either value is null or empty, the result is 0, meaning no conflict.
            if (string.IsNullOrEmpty(s1)) { return api; }
            if (string.IsNullOrEmpty(s2)) { return api; }
            if (s1 == s2)
            {
                // A result of -10 marks the conflict, and the message ends with the shared value
                // in brackets.
                api.result = -10; api.msg = sMsg + "[" + s1 + "]" + KRF_Tools.OBasic_ConflictDetected;
                return api;
            }
            return api;
        }
    }
}
