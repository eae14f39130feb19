namespace Us.Core.Ext.EMail
{
    /// <summary>
    /// 共享的邮件发送对象（由 EmailCacheTools 持有一个）
    /// </summary>
    public class UsEmailTools
    {
    }
}
