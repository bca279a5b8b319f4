/*
 * Settings are loaded once, in the static constructor, from a JSON file beside the assembly. A
 * missing file counts as an empty object, so strings become null, UserId becomes 0 and DataFolder
 * falls back to a folder under local application data. The properties have public setters and can
 * be overridden after loading, and CoursewareFolder builds each courseware's local directory from
 * DataFolder.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace DalviTra
{
    /// <summary>
    /// 本机的设置，读自程序集旁的 DalviTra.settings.json：课件服务器和文件存储的地址、本地数据目录
    /// （为空时在用户的本地应用数据目录下）、启动演示程序的命令（{0} 为课件目录）和登录用户
    /// </summary>
    public static class AppSettings
    {
        static AppSettings()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(AppSettings).Assembly.Location), "DalviTra.settings.json");
            // Malformed JSON makes JObject.Parse throw inside the static constructor, and every
            // later access to the class then fails with a TypeInitializationException.
            JObject json = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            ServerUrl = (string)json["ServerUrl"];
            FileStoreUrl = (string)json["FileStoreUrl"];
            DataFolder = (string)json["DataFolder"];
            if (string.IsNullOrEmpty(DataFolder))
                DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviTra");
            PresentationExe = (string)json["PresentationExe"];
            PresentationArgs = (string)json["PresentationArgs"];
            // The nullable cast maps a missing or null UserId to 0.
            UserId = (int?)json["UserId"] ?? 0;
            UserName = (string)json["UserName"];
        }

        public static string ServerUrl { get; set; }

        public static string FileStoreUrl { get; set; }

        public static string DataFolder { get; set; }

        public static string PresentationExe { get; set; }

        public static string PresentationArgs { get; set; }

        public static int UserId { get; set; }

        public static string UserName { get; set; }

        /// <summary>
        /// 课件在本地的目录
        /// </summary>
        public static string CoursewareFolder(string sid)
        {
            // For example, DataFolder "D:\data" and sid "abc" give "D:\data\courseware\abc".
            return Path.Combine(DataFolder, "courseware", sid);
        }
    }
}
