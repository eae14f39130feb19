/*
 * Builds stored-procedure parameter objects from their separate parts.
 */
using System.Data;
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.UsDBTools
{
    /// <summary>
    /// 数据库辅助工具
    /// </summary>
    public class DBHelpTools
    {
        /// <summary>
        /// 建立一个存储过程参数（名称不带前缀）
        /// </summary>
        public static DBExecPara CreateProc_Para(string sName, object oValue, DbType dbType, int iSize,
            ParameterDirection direction)
        {
            // Each argument maps one-to-one onto a DBExecPara property; the name is stored as
            // given, with no prefix added here.
            return new DBExecPara()
            {
                ParaName = sName,
                ODBValue = oValue,
                ParaType = dbType,
                ParaSize = iSize,
                ParaDirection = direction,
            };
        }
    }
}
