/*
 * Adds a settable IDbTools property, resDB, to the members inherited from Us_N_ExportSetting.
 */
using Us.Standard.UsTools;

namespace Us.Core.FrameWork.ElmeLin
{
  public class Us_N_ExportSettingBLL : Us.Core.Entity.Us_N_ExportSetting
  {
    public IDbTools resDB { get; set; }

  }
}
