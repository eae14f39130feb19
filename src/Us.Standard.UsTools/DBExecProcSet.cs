/*
 * Carries one stored-procedure call into ExecuteProc and back: DBExecPara describes each
 * parameter, and DBExecProcSet holds the procedure name, the ordered parameter list and the
 * message of the last failure.
 */
using System.Collections.Generic;
using System.Data;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 存储过程的一个参数（DBHelpTools.CreateProc_Para 建立）
    /// </summary>
    public class DBExecPara
    {
        public string ParaName { get; set; }

        /// <summary>输入值；执行后 Output/InputOutput 参数的返回值</summary>
        public object ODBValue { get; set; }

        public DbType ParaType { get; set; }

        public int ParaSize { get; set; }

        public ParameterDirection ParaDirection { get; set; }
    }

    /// <summary>
    /// 一次存储过程调用：过程名、参数、出错信息
    /// </summary>
    public class DBExecProcSet
    {
        public string ProcName { get; set; }

        /// <summary>
        /// Order matters here: ExecuteProc binds the parameters in this order and reads output
        /// values back by the same index.
        /// </summary>
        public List<DBExecPara> list { get; set; } = new List<DBExecPara>();

        public string errormsg { get; set; } = "";
    }
}
