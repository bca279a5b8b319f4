/*
 * Local file helpers for importing: each LocalFileType maps to a set of extensions, which drive
 * both type detection and the WPF open-file dialog filter. Further helpers show a WinForms folder
 * picker, total a folder's size and copy a folder tree recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DalviTra
{
    /// <summary>
    /// 本地文件：按类型选择文件、选择目录、目录大小和复制
    /// </summary>
    public static class FileManager
    {
        public enum LocalFileType
        {
            Unknown,
            Images,
            Ppt,
            NewPresentation
        }

        /// <summary>
        /// Unknown has no entry, so ImportFileByType(Unknown) throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LocalFileType, string[]> extensions = new Dictionary<LocalFileType, string[]>
        {
            { LocalFileType.Images, new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" } },
            { LocalFileType.Ppt, new[] { ".ppt", ".pptx" } },
            { LocalFileType.NewPresentation, new[] { ".qj" } }
        };

        public static LocalFileType GetFileType(string path)
        {
            // Lowercasing lets ".PNG" match ".png"; a path with no extension gives "".
            string extension = Path.GetExtension(path).ToLowerInvariant();
            // With no match FirstOrDefault returns a default pair whose Key is Unknown, so ".txt"
            // and "" both give Unknown.
            return extensions.FirstOrDefault(e => e.Value.Contains(extension)).Key;
        }

        /// <summary>
        /// 按类型选择文件：选中的文件交给 picked 并返回第一个，取消时调用 cancel 并返回 null
        /// </summary>
        public static string ImportFileByType(LocalFileType type, bool multiselect = false, Action<string> picked = null, Action cancel = null)
        {
            // For Ppt the pattern is "*.ppt;*.pptx", and the filter repeats it as both description
            // and pattern.
            string pattern = string.Join(";", extensions[type].Select(e => "*" + e));
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = string.Format("{0}|{0}", pattern),
                Multiselect = multiselect
            };
            // ShowDialog returns bool?, so both false and null count as a cancel.
            if (dialog.ShowDialog() != true)
            {
                cancel?.Invoke();
                return null;
            }
            // picked is called for each selected file in order before returning; the return value
            // is only the first.
            foreach (string file in dialog.FileNames)
            {
                picked?.Invoke(file);
            }
            return dialog.FileName;
        }

        /// <summary>
        /// 选择目录，取消时返回 null
        /// </summary>
        public static string SelectedPathDialog(Environment.SpecialFolder rootFolder, bool showNewFolderButton)
        {
            var dialog = new FolderBrowserDialog
            {
                RootFolder = rootFolder,
                ShowNewFolderButton = showNewFolderButton
            };
            return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
        }

        public static bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// 目录下所有文件的字节数，目录不在时为0
        /// </summary>
        public static long GetDirectoryLength(string path)
        {
            if (!Directory.Exists(path))
                return 0;
            // Files in all subfolders are summed.
            return Directory.GetFiles(path, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
        }

        /// <summary>
        /// 把目录的内容复制到另一个目录，同名文件覆盖
        /// </summary>
        public static void CopyDirectoryTo(string source, string target)
        {
            // CreateDirectory does nothing when the target exists, and files in the target with no
            // match in the source are kept.
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                // Same-named files at each level are overwritten before the copy recurses into
                // subfolders.
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyDirectoryTo(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
