using System.Data;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 数据库访问接口（每种数据库一个实现，见 DBToolsBase）。返回 int 的方法：0 成功，-1 失败。
    /// </summary>
    public interface IDbTools
    {
        /// <summary>设置连接串</summary>
        void SetConnString(string sConnString);

        /// <summary>当前连接串</summary>
        string GetConnString();

        /// <summary>数据库类型</summary>
        UsDBType GetDBType();

        /// <summary>执行查询，结果放入新的 dt（失败时为空表）</summary>
        int ExecuteSQL(string sSQL, ref DataTable dt);

        /// <summary>执行不返回结果的语句</summary>
        int ExecuteSQL(string sSQL);

        /// <summary>第一行第一列的文本；无结果、NULL 或失败时为 ""</summary>
        string ExecuteSQLScalar(string sSQL);

        /// <summary>执行存储过程；Output/InputOutput 参数的值写回 DBExecPara.ODBValue，失败时写 errormsg</summary>
        int ExecuteProc(ref DBExecProcSet dbset);

        /// <summary>把实体插入到以其类名为名的表：写入表中存在且值不为 null 的属性</summary>
        int AddByEntity(object entity);

        /// <summary>按主键 iID 更新实体：写入表中存在且值不为 null 的其他属性</summary>
        int UpdateByEntity(object entity);

        /// <summary>按 sKeyName 指定的主键更新实体</summary>
        int UpdateByEntity(object entity, string sKeyName);

        /// <summary>把一行数据按列名填入实体的同名属性；isCaseSensitive 为 false 时列名不分大小写</summary>
        object DataRowToEntityV2(DataRow dr, object entity, bool isCaseSensitive);
    }
}
