/*
 * Packs a courseware folder (unzip_path) into a .qj zip archive on a background task and reports
 * the outcome through finish. The overload that asks for a folder picks a free file name there,
 * then goes through the path overload to ExportQjFileToZip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace DalviTra
{
    /// <summary>
    /// 导出课件：把课件目录打包成 .qj
    /// </summary>
    public static class PresentationSaveManager
    {
        /// <summary>
        /// 打包到 path，已有的文件被替换；回调（是否成功，路径或错误信息）在界面线程
        /// </summary>
        public static void ExportQjFileToZip(ICoursewareFile file, string path, Action<bool, string> finish)
        {
            Task.Run(() =>
            {
                bool result = true;
                string message = path;
                try
                {
                    // ZipFile.CreateFromDirectory throws when the target file exists, so an old
                    // file is deleted first; an error while deleting it is reported like a zip
                    // error.
                    if (File.Exists(path))
                        File.Delete(path);
                    ZipFile.CreateFromDirectory(file.unzip_path, path);
                }
                catch (Exception e)
                {
                    result = false;
                    message = e.Message;
                }
                DispatcherHelper.BeginInvoke(() => finish?.Invoke(result, message));
            });
        }

        public static void ExportPresentation(ICoursewareFile file, string path, Action<bool, string> finish)
        {
            ExportQjFileToZip(file, path, finish);
        }

        /// <summary>
        /// 先选择目录，以课件名导出到该目录，重名时加 "(n)"；返回导出的文件名，没有选择目录时为空
        /// </summary>
        public static string ExportPresentation(ICoursewareFile file, Action<bool, string> finish)
        {
            string folder = FileManager.SelectedPathDialog(Environment.SpecialFolder.Desktop, true);
            if (string.IsNullOrEmpty(folder))
                return "";
            string fileName = file.name + ".qj";
            // Example: with Lesson.qj and Lesson(1).qj already in the folder, the loop tries
            // Lesson(1).qj, then stops at Lesson(2).qj.
            for (int i = 1; File.Exists(Path.Combine(folder, fileName)); i++)
            {
                fileName = string.Format("{0}({1}).qj", file.name, i);
            }
            ExportPresentation(file, Path.Combine(folder, fileName), finish);
            // The name comes back while the archive is still being written; only finish tells
            // whether it worked.
            return fileName;
        }
    }
}
