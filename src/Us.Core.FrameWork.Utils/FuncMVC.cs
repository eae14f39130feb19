namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// 功能模块：由宿主按编号给出（以数字写入 TB_SystemLog.sLogModel；编号 n 对应授权码第 n 位）
    /// </summary>
    public enum FuncMVC
    {
    }
}
