/*
 * Declares an empty class with no members or behavior.
 */
namespace Us.Core.FrameWork.ElmeLin
{
    public class K_I18N_Basic
    {
    }
}
