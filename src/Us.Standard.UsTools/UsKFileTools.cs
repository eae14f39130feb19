/*
 * Writes and deletes files named by virtual paths, which UsKMapPath.UsPath turns into physical
 * paths before any file access.
 */
using System.IO;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 按虚拟路径（经 UsKMapPath.UsPath 映射）读写文件
    /// </summary>
    public class UsKFileTools
    {
        /// <summary>
        /// 写入文本文件，目录不存在时创建
        /// </summary>
        /// <param name="sPath">虚拟路径</param>
        /// <param name="sContent">内容</param>
        /// <param name="isAppend">true 追加，false 覆盖</param>
        public static void UsFileWriteVirtual(string sPath, string sContent, bool isAppend)
        {
            string sFile = UsKMapPath.UsPath(sPath);
            string sDir = Path.GetDirectoryName(sFile);
            // A bare file name has no directory part, so nothing is created then; CreateDirectory
            // does nothing when the folder already exists.
            if (!string.IsNullOrEmpty(sDir))
            {
                Directory.CreateDirectory(sDir);
            }
            if (isAppend)
            {
                // Creates the file when it is missing; both write calls use UTF-8 without a byte
                // order mark.
                File.AppendAllText(sFile, sContent);
            }
            else
            {
                File.WriteAllText(sFile, sContent);
            }
        }

        /// <summary>
        /// 删除文件（不存在时不做任何事）
        /// </summary>
        /// <param name="sPath">虚拟路径</param>
        public static void UsFileDeleteVirtual(string sPath)
        {
            string sFile = UsKMapPath.UsPath(sPath);
            if (File.Exists(sFile))
            {
                File.Delete(sFile);
            }
        }
    }
}
