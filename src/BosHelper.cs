/*
 * Uploads a local file with an HTTP PUT to FileStoreUrl + folder + key. PutAsync returns the
 * address or null, and because it catches every exception a missing file or a network error also
 * yields null. Put runs PutAsync on the thread pool and reports the outcome through a callback.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace DalviTra
{
    /// <summary>
    /// 文件存储：PUT 到 文件存储地址/folder/key，文件即可从该地址取回
    /// </summary>
    public static class BosHelper
    {
        /// <summary>
        /// 上传本地文件，key 为空时取新的名字；回调（是否成功，地址），可能不在界面线程
        /// </summary>
        public static void Put(string localPath, Action<bool, string> finish, string key, string folder)
        {
            // finish is invoked on a thread-pool thread, so callers that touch the UI must marshal
            // back themselves.
            Task.Run(async () =>
            {
                string url = await PutAsync(localPath, key, folder);
                finish?.Invoke(url != null, url);
            });
        }

        /// <summary>
        /// 上传本地文件，返回其地址，失败时为 null
        /// </summary>
        internal static async Task<string> PutAsync(string localPath, string key, string folder)
        {
            if (string.IsNullOrEmpty(key))
                key = Guid.NewGuid().ToString("N") + Path.GetExtension(localPath);
            // The parts are plainly concatenated, so folder must end with "/" and FileStoreUrl
            // must supply its own trailing separator; SyncChange, for example, passes
            // "ktb/courseware/".
            string url = AppSettings.FileStoreUrl + folder + key;
            try
            {
                // The file is opened inside the try, so a missing or locked file returns null
                // instead of throwing.
                using (var content = new StreamContent(File.OpenRead(localPath)))
                using (var response = await HttpHelper.Client.PutAsync(url, content))
                {
                    return response.IsSuccessStatusCode ? url : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
