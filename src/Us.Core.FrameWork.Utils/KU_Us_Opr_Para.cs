namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// KU 方式的操作（删除）参数
    /// </summary>
    public class KU_Us_Opr_Para
    {
    }
}
