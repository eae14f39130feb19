/*
 * Passes the callback and its state straight to ThreadPool.QueueUserWorkItem and returns its
 * result; the callback runs later on a pool thread.
 */
using System.Threading;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 线程池
    /// </summary>
    public class UsKThreadPoolTools
    {
        /// <summary>
        /// 把方法排入线程池执行
        /// </summary>
        public static bool QueueUserWorkItem(WaitCallback callBack, object state)
        {
            return ThreadPool.QueueUserWorkItem(callBack, state);
        }
    }
}
