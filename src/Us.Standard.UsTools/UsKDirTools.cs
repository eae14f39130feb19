/*
 * Makes sure the folder that would hold a given file exists, creating it when asked.
 */
using System.IO;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 目录工具
    /// </summary>
    public class UsKDirTools
    {
        /// <summary>
        /// 文件所在目录是否存在；isCreate 为 true 时不存在则创建
        /// </summary>
        /// <param name="sFilePath">文件的物理路径</param>
        /// <param name="isCreate">不存在时创建</param>
        public static bool UsKDirCheck_FilePath(string sFilePath, bool isCreate)
        {
            // A relative path resolves against the process's current directory, so "logs/a.txt"
            // checks the logs folder there.
            string sDir = Path.GetDirectoryName(Path.GetFullPath(sFilePath));
            if (Directory.Exists(sDir))
            {
                return true;
            }
            if (isCreate)
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(sDir);
                return true;
            }
            return false;
        }
    }
}
