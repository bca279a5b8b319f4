/*
 * Singleton that extracts a .qj archive into a courseware folder.
 */
using System.IO.Compression;

namespace DalviTra
{
    /// <summary>
    /// 打开外部的课件文件（.qj，课件目录的 zip）
    /// </summary>
    public class OpenPresentationManager
    {
        protected static OpenPresentationManager instance;

        public static OpenPresentationManager Instance
        {
            get { return instance ?? (instance = new OpenPresentationManager()); }
        }

        /// <summary>
        /// 解压到课件目录，返回该目录；文件损坏或读不了时返回 null
        /// </summary>
        public string UnzipQjFile(SmartCoursewareBaseVM vm, string qjPath, string unzipPath)
        {
            try
            {
                // The true argument overwrites files that are already in unzipPath. Files there
                // that are not in the archive stay in place.
                ZipFile.ExtractToDirectory(qjPath, unzipPath, true);
                return unzipPath;
            }
            catch (System.Exception e)
            {
                // Every failure, such as a missing file or a corrupt archive, is logged and
                // returned as null, so callers check for null instead of catching.
                LogHelper.Log("解压课件失败:" + e.Message);
                return null;
            }
        }
    }
}
