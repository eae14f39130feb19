// Stand-in for the class through which the code hides its own strings (SQL, column names and texts
// used by SMSDBTools and SMSCacheTools). Those strings are not served and this stand-in decodes none:
// every call throws NotSupportedException naming the number it was given, so the jobs that need them
// stay unfinished. Compiled into the library by a <Compile Include> in src/Us.Core.FrameWork.ElmeLin.csproj.
using System;

namespace ysgovvwmNO5R8wL1PP3
{
    internal static class WIOBajw0l0jIrL2C18r
    {
        /// <summary>
        /// Would return hidden string number <paramref name="n"/>; always throws.
        /// </summary>
        internal static string k26cecZwC6(int n)
        {
            throw new NotSupportedException("Hidden string " + n + " is not available: its text is not served.");
        }
    }
}
