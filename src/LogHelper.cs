/*
 * Appends a timestamped line to log.txt in the data folder, creating the folder first if it is
 * missing. Exceptions from the write are not caught and reach the caller.
 */
using System;
using System.IO;

namespace DalviTra
{
    public static class LogHelper
    {
        /// <summary>
        /// 写入数据目录下的 log.txt
        /// </summary>
        public static void Log(string text)
        {
            Directory.CreateDirectory(AppSettings.DataFolder);
            File.AppendAllText(Path.Combine(AppSettings.DataFolder, "log.txt"), TimeHelper.GetTimeFormatString() + " " + text + Environment.NewLine);
        }
    }
}
