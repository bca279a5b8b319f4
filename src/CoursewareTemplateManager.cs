/*
 * Reports synchronously whether the courseware's local folder exists; it downloads and prepares
 * nothing.
 */
using System;
using System.IO;

namespace DalviTra
{
    public static class CoursewareTemplateManager
    {
        /// <summary>
        /// 打开课件前准备模板：回调课件目录是否在
        /// </summary>
        public static void UpdateTemplate(ICoursewareFile file, Action<bool> finish)
        {
            finish?.Invoke(Directory.Exists(file.unzip_path));
        }
    }
}
