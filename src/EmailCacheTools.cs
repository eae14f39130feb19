/*
 * Keeps one UsEmailTools object shared by the process, created on the first GetInstance call;
 * DisposeInstance drops it so the next call creates a fresh one.
 */
using System.Net.Mail;
using Us.Core.Ext.EMail;

namespace Us.Core.FrameWork.ElmeLin
{
    public class EmailCacheTools
    {
        private static UsEmailTools? _UsEmailTools;

        public static UsEmailTools? GetInstance()
        {
            if (_UsEmailTools == null)
            {
                _UsEmailTools = new UsEmailTools();
            }
            return _UsEmailTools;
        }

        public static void DisposeInstance()
        {
            _UsEmailTools = null;
        }
    }
}
