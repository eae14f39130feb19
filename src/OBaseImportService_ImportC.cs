/*
 * Defines the hooks that import and export call so custom code can adjust data:
 * EXP_DataTableUpdate runs before the export table is written to Excel, and IMP_CheckIsExist runs
 * after an existence check. The default class forwards each hook to an empty virtual method, so a
 * subclass overrides only the ones it needs.
 */
using System.Data;
using Us.Core.Entity;
using Us.Standard.UsTools;
using Us.Core.FrameWork.UsTools;
using Us.Standard.UsTools.Core;
using Us.Core.FrameWork.Resources;


namespace Us.Core.FrameWork.ElmeLin
{
    public interface IUsImportContractResolver
    {
        void EXP_DataTableUpdate(ref DataTable dt);
        void IMP_CheckIsExist(ref UsImport_IsExist Key);

    }
    //真正的UsImportContractResolver默认函数
    public class UsImportContractResolverDefault : IUsImportContractResolver
    {
        public void EXP_DataTableUpdate(ref DataTable dt)
        {
            Def_EXP_DataTableUpdate(ref dt);
        }
        public void IMP_CheckIsExist(ref UsImport_IsExist Key)
        {
            Def_IMP_CheckIsExist(ref Key);
        }

        //供应商可以实现
        public virtual void Def_EXP_DataTableUpdate(ref DataTable dt)
        {

        }
        public virtual void Def_IMP_CheckIsExist(ref UsImport_IsExist Key)
        {

        }
    }


}
