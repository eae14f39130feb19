/*
 * Holds the settings used when writing Excel exports: the temporary export folder, row heights,
 * page margins and the A4 paper code. FileReplaceError cleans only the file-name part of a path
 * and leaves the folder part unchanged.
 */
namespace Us.Core.Entity
{
    /// <summary>
    /// Excel 文件目录与版式设置
    /// </summary>
    public class ExcelPath
    {
        /// <summary>导出文件的临时目录（虚拟路径，以 / 结尾；可改为其他目录）</summary>
        public static string FileTmpSavePath { get; set; } = "./Excel/Tmp/";

        /// <summary>大标题行高（1/20 磅）</summary>
        public const short ExcelHeightTitle = 800;
        /// <summary>副标题行高</summary>
        public const short ExcelHeightTitleChild = 500;
        /// <summary>列标题行高</summary>
        public const short ExcelHeightTitleRow = 560;
        /// <summary>内容行高</summary>
        public const short ExcelHeightContent = 560;

        /// <summary>页边距（英寸）</summary>
        public const double ExcelPageLeftMargin = 0.5;
        public const double ExcelPageRightMargin = 0.5;
        public const double ExcelPageTopMargin = 0.5;
        public const double ExcelPageBottomMargin = 0.5;

        /// <summary>纸张 A4 的编号</summary>
        public const int ExcelPageTypeA4 = 9;

        /// <summary>
        /// 把路径中文件名里不能用于文件名的字符换成 _（目录部分不变）
        /// </summary>
        public static string FileReplaceError(string sPath)
        {
            // If the path has no '/' or '\', i is -1, so sDir is empty and the whole string is
            // treated as the name. A null path throws.
            int i = sPath.LastIndexOfAny(new char[] { '/', '\\' });
            string sDir = sPath.Substring(0, i + 1);
            string sName = sPath.Substring(i + 1);
            char[] zName = sName.ToCharArray();
            for (int j = 0; j < zName.Length; j++)
            {
                // Characters below a space (control codes) and the reserved characters are
                // replaced. For example, "Excel/Tmp/a:b?.xls" splits at index 9 and becomes
                // "Excel/Tmp/a_b_.xls".
                if (zName[j] < ' ' || "\\/:*?\"<>|".IndexOf(zName[j]) >= 0)
                {
                    zName[j] = '_';
                }
            }
            sName = new string(zName);
            return sDir + sName;
        }
    }
}
