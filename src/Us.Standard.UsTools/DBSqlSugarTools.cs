/*
 * Inserts or updates an entity through a given SqlSugarScope and reduces the outcome to the 0 / -1
 * codes of IDbTools, writing any exception to the SQL log.
 */
using System;
using SqlSugar;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 通过 SqlSugar 客户端插入/更新实体。返回 0 成功，-1 失败（与 IDbTools 相同）。
    /// 更新按实体标有 SugarColumn(IsPrimaryKey = true) 的属性匹配，值为 null 的列保持原值。
    /// </summary>
    public class DBSqlSugarTools
    {
        public static int AddByEntity<T>(SqlSugarScope db, T entity) where T : class
        {
            try
            {
                // A result above zero maps to 0; zero or less maps to -1 without any log entry.
                return db.Insertable(entity) > 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                // Logged under the entity type's name, as no SQL text is at hand here.
                UsKLogTools.SQL("DBSqlSugarTools " + typeof(T).Name, ex);
                return -1;
            }
        }

        public static int UpdateByEntity<T>(SqlSugarScope db, T entity) where T : class
        {
            try
            {
                return db.Updateable(entity) > 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                UsKLogTools.SQL("DBSqlSugarTools " + typeof(T).Name, ex);
                return -1;
            }
        }
    }
}
