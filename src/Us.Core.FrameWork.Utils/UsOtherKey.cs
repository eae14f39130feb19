namespace Us.Core.FrameWork.Utils
{
    /// <summary>
    /// UsOther / GetList 的操作键
    /// </summary>
    public class UsOtherKey
    {
    }
}
