/*
 * Turns one DataRow into a dictionary keyed by column name, leaving out the columns named in a
 * comma-separated exclusion string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 数据行与字典
    /// </summary>
    public class UsKDict_SetTools
    {
        /// <summary>
        /// 数据行转为字典（列名 → 值，DBNull 为 null），跳过 RemoveColumn 中的列（逗号分隔，不分大小写）
        /// </summary>
        public static Dictionary<string, object> UsKDataTableToDictEntity(DataRow drow, string RemoveColumn = "")
        {
            // Null gives an empty list; "Id, Name," splits into "Id" and "Name", and the blank
            // entry is dropped.
            var lRemove = (RemoveColumn ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            var dict = new Dictionary<string, object>();
            foreach (DataColumn dc in drow.Table.Columns)
            {
                if (lRemove.Any(s => string.Equals(s, dc.ColumnName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                object v = drow[dc];
                // DBNull becomes null so callers can test with == null; keys keep the table's
                // casing.
                dict[dc.ColumnName] = v == DBNull.Value ? null : v;
            }
            return dict;
        }
    }
}
