/*
 * Keeps the local database in step with the courseware server for books, catalogs and courseware.
 * Most methods post one request through HttpHelper.Post, change local records through
 * PresentationDbCommand only in the success callback and then call finish; the error callback only
 * reports false. Content travels as zip archives: SyncChange packs the local folder into "data"
 * and "resource" zips, uploads them with BosHelper and posts their addresses with an md5 of that
 * list, and UpdateCourseware downloads and extracts when that md5 differs from the stored
 * resource_md5. Running downloads sit in a static map keyed by sid, so CancelUpdate works from any
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using fastJSON;

namespace DalviTra
{
    /// <summary>
    /// 与课件服务器同步书本、目录和课件：结果先写入本地数据库，再在界面线程回调；
    /// 失败（连不上或服务器报错）时本地数据不变，回调 false
    /// </summary>
    public class CoursewareSyncManager
    {
        /// <summary>
        /// Shared by all instances and accessed only under lock; a second download of the same sid
        /// overwrites the entry, so CancelUpdate reaches the latest one.
        /// </summary>
        private static readonly Dictionary<string, CancellationTokenSource> updates = new Dictionary<string, CancellationTokenSource>();

        private readonly PresentationDbCommand dbCommand;

        public CoursewareSyncManager(SmartCoursewareBaseVM vm)
        {
            dbCommand = new PresentationDbCommand(vm);
        }

        #region 书本

        /// <summary>
        /// 取分组下的书本写入本地，服务器上没有的本地书本删除
        /// </summary>
        public void UpdateGroup(ICoursewareFolder folder, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.GetSmartCoursewareFolderList(folder.id), (msg, data) =>
            {
                var books = data.GetData<WebSmartPresentationListModel>().books;
                // Local books in the group whose id is absent from the server list are deleted
                // before the server list is saved.
                foreach (var local in dbCommand.QueryBookByGroupId(folder.id, 0, 0))
                {
                    if (!books.Exists(b => b.id == local.id))
                        dbCommand.DeleteBook(local.id);
                }
                // Every server book is saved, whether or not it exists locally.
                foreach (var book in books)
                {
                    dbCommand.SaveBook(book);
                }
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        /// <summary>
        /// 取书本的目录和课件写入本地。本地有未上传改动的课件保留本地的；服务器上没有的本地课件删除
        /// </summary>
        public void UpdateBookCatalog(SmartBookDbModel book, Action<bool> finish)
        {
            // The courseware list is requested only after the catalog request succeeds, and
            // nothing is written until both succeed, so a failure in either leaves local data as
            // it was.
            HttpHelper.Post(HttpParam.GetBookCatalogInfo(book), (menuMsg, menuData) =>
            {
                HttpHelper.Post(HttpParam.GetBookCoursewareList(book.id), (fileMsg, fileData) =>
                {
                    dbCommand.SaveBookMenus(book.id, menuData.GetData<List<CoursewareBookMenu>>());
                    var files = fileData.GetData<List<SmartPresentationDbModel>>();
                    // This snapshot of local records, taken before any delete or update, is what
                    // the loops below match against.
                    var locals = dbCommand.QueryPresentationByBookId(book.id).Cast<SmartPresentationDbModel>().ToList();
                    foreach (var local in locals)
                    {
                        // Matching is by sid, and a local record missing on the server is deleted
                        // whatever its is_synchro value.
                        if (!files.Exists(f => f.sid == local.sid))
                            dbCommand.DeletePresentaionFromDb(local.sid);
                    }
                    foreach (var file in files)
                    {
                        var local = locals.Find(f => f.sid == file.sid);
                        // A local record with pending changes is kept as it is, and the server
                        // copy is skipped so it cannot overwrite the pending upload.
                        if (local != null && local.is_synchro == 0)
                            continue;
                        // Server records lack these local-only fields, so the existing folder and
                        // md5 are carried over; new courseware gets the default folder and a null
                        // md5, which makes its first open download. When the kept md5 equals the
                        // md5 of the server's resource list and the folder exists,
                        // UpdateCourseware skips the download.
                        file.unzip_path = local?.unzip_path ?? AppSettings.CoursewareFolder(file.sid);
                        file.resource_md5 = local?.resource_md5;
                        file.is_synchro = 1;
                        dbCommand.UpdatePresentaionToDb(file);
                    }
                    finish?.Invoke(true);
                }, msg => finish?.Invoke(false));
            }, msg => finish?.Invoke(false));
        }

        /// <summary>
        /// 新建书本，服务器给书本和目录编号
        /// </summary>
        public void SyncAdd(SmartBookDbModel book, Action<bool, string> finish)
        {
            HttpHelper.Post(HttpParam.AddBook(book), (msg, data) =>
            {
                // The server-assigned id and catalog are copied onto the caller's object, so the
                // caller sees the new id after finish.
                var saved = data.GetData<SmartBookDbModel>();
                book.id = saved.id;
                book.menus = saved.menus;
                dbCommand.SaveBook(book);
                finish?.Invoke(true, msg);
            }, msg => finish?.Invoke(false, msg));
        }

        public void SyncBookInfoChange(SmartBookDbModel book, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.EditBook(book), (msg, data) =>
            {
                dbCommand.SaveBook(book);
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        /// <summary>
        /// 保存书本目录，连同删除的目录；服务器给新目录编号
        /// </summary>
        public void SyncBookMenuChange(SmartBookDbModel book, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.SaveBookMenus(book), (msg, data) =>
            {
                // The catalog saved locally is the one the server returns, with ids for new
                // entries, not the one that was sent.
                dbCommand.SaveBookMenus(book.id, data.GetData<List<CoursewareBookMenu>>());
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        public void SyncRecycle(ICoursewareBook book, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.RecycleBook(book.id), (msg, data) =>
            {
                dbCommand.DeleteBook(book.id);
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        #endregion

        #region 课件

        public void SyncAdd(SmartPresentationDbModel file, Action<bool, string> finish)
        {
            HttpHelper.Post(HttpParam.AddCourseware(file), (msg, data) =>
            {
                // Unlike CoursewareAddSync, the record is saved with is_synchro left as the caller
                // set it.
                dbCommand.UpdatePresentaionToDb(file);
                finish?.Invoke(true, msg);
            }, msg => finish?.Invoke(false, msg));
        }

        public void SyncNameChange(SmartPresentationDbModel file, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.RenameCourseware(file), (msg, data) =>
            {
                dbCommand.UpdatePresentaionToDb(file);
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        public void SyncMove(List<ICoursewareFile> files, string bookId, string menuId, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.MoveCourseware(files, bookId, menuId), (msg, data) =>
            {
                // The typed foreach casts each item, so every element of files must be a
                // SmartPresentationDbModel or an InvalidCastException is thrown.
                foreach (SmartPresentationDbModel file in files)
                {
                    file.book_id = bookId;
                    file.menu_id = menuId;
                    dbCommand.UpdatePresentaionToDb(file);
                }
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        public void SyncRecycle(ICoursewareFile file, Action<bool> finish)
        {
            HttpHelper.Post(HttpParam.RecycleCourseware(file.sid), (msg, data) =>
            {
                dbCommand.DeletePresentaionFromDb(file.sid);
                finish?.Invoke(true);
            }, msg => finish?.Invoke(false));
        }

        /// <summary>
        /// 上传课件目录：resource 子目录之外的内容为 "data"，resource 子目录为 "resource"，各打一个 zip
        /// </summary>
        public void SyncChange(SmartPresentationDbModel file, Action<bool> finish)
        {
            // Packing and uploading run on the thread pool; failures here are reported through
            // DispatcherHelper.
            Task.Run(async () =>
            {
                var resource = new List<PresentationResource>();
                // The parts go in the order data, then resource. A failure on either returns
                // before the server is told, so is_synchro stays 0 and a later Sync retries.
                foreach (string name in new[] { "data", "resource" })
                {
                    // Each part gets its own unique temporary zip.
                    string zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
                    string url = null;
                    try
                    {
                        ZipPart(file.unzip_path, name, zipPath);
                        // An empty key lets BosHelper choose a random file name.
                        url = await BosHelper.PutAsync(zipPath, "", "ktb/courseware/");
                    }
                    catch (Exception e)
                    {
                        // BosHelper.PutAsync catches its own errors, so this mainly catches
                        // packing failures; url stays null.
                        LogHelper.Log("课件打包失败:" + e);
                    }
                    // The temporary zip is deleted whether or not the upload succeeded;
                    // File.Delete does nothing when the file is absent.
                    File.Delete(zipPath);
                    if (url == null)
                    {
                        DispatcherHelper.BeginInvoke(() => finish?.Invoke(false));
                        return;
                    }
                    resource.Add(new PresentationResource { name = name, url = url });
                }

                // The md5 covers the JSON of the name/url list, not the file bytes.
                // UpdateCourseware hashes model.resource the same way, so a record that stores
                // this md5 is not downloaded again while its folder exists.
                string md5 = DataHelper.Md5(JSON.ToJSON(resource));
                HttpHelper.Post(HttpParam.ChangeCourseware(file, resource, md5), (msg, data) =>
                {
                    // Local fields change only after the server accepts the change.
                    file.resource = resource;
                    file.resource_md5 = md5;
                    file.is_synchro = 1;
                    dbCommand.UpdatePresentaionToDb(file);
                    finish?.Invoke(true);
                }, msg => finish?.Invoke(false));
            });
        }

        /// <summary>
        /// 本地目录不在或不是服务器上的版本时，下载课件资源到课件目录；progress 为0到1
        /// </summary>
        public void UpdateCourseware(ICoursewareFile file, Action<bool> finish, Action<double> progress = null)
        {
            var model = (SmartPresentationDbModel)file;
            // md5 is null when there is no resource list or the list is empty.
            string md5 = model.resource == null || model.resource.Count == 0 ? null : DataHelper.Md5(JSON.ToJSON(model.resource));
            // && binds tighter than ||, so the download is skipped when there is no resource list,
            // or when the md5 matches and the folder exists; a matching md5 with a missing folder
            // still downloads.
            if (md5 == null || md5 == model.resource_md5 && Directory.Exists(model.unzip_path))
            {
                Directory.CreateDirectory(model.unzip_path);
                // finish is posted rather than called directly, so when a context has been
                // captured callers receive it asynchronously on both paths.
                DispatcherHelper.BeginInvoke(() => finish?.Invoke(true));
                return;
            }

            // The token is registered before the task starts, so CancelUpdate can reach it at
            // once.
            var cancel = new CancellationTokenSource();
            lock (updates)
            {
                updates[model.sid] = cancel;
            }
            Task.Run(async () =>
            {
                // Parts are extracted into a sibling ".download" folder, and the live folder is
                // replaced only after every part is extracted, so a failure leaves the old content
                // in place.
                string temp = model.unzip_path + ".download";
                bool success = true;
                try
                {
                    // Leftovers from an earlier failed or cancelled run are removed first, because
                    // extraction throws on files that already exist.
                    if (Directory.Exists(temp))
                        Directory.Delete(temp, true);
                    for (int i = 0; i < model.resource.Count; i++)
                    {
                        var res = model.resource[i];
                        // ResponseHeadersRead lets reading begin before the body is fully
                        // received, and the token cancels both the request and each read.
                        using (var response = await HttpHelper.Client.GetAsync(res.url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                        using (var stream = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync(cancel.Token))
                        {
                            // Without a Content-Length, total is 0 and that part sends no progress
                            // reports.
                            long total = response.Content.Headers.ContentLength ?? 0;
                            // Each archive is held fully in memory before it is extracted.
                            var bytes = new MemoryStream();
                            var buffer = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(buffer, cancel.Token)) > 0)
                            {
                                bytes.Write(buffer, 0, read);
                                if (progress != null && total > 0)
                                {
                                    // Each part counts for an equal share; with two parts and the
                                    // second half read, (1 + 0.5) / 2 = 0.75.
                                    double value = (i + (double)bytes.Length / total) / model.resource.Count;
                                    DispatcherHelper.BeginInvoke(() => progress(value));
                                }
                            }
                            bytes.Position = 0;
                            // The "resource" zip holds paths relative to the resource subfolder,
                            // as ZipPart builds it, so it goes under temp\resource; any other part
                            // goes to the temp root.
                            ZipFile.ExtractToDirectory(bytes, res.name == "resource" ? Path.Combine(temp, "resource") : temp);
                        }
                    }
                    // Directory.Move needs the target to be absent, so the old folder is deleted
                    // first; for a moment neither folder holds the courseware.
                    if (Directory.Exists(model.unzip_path))
                        Directory.Delete(model.unzip_path, true);
                    Directory.Move(temp, model.unzip_path);
                }
                catch (Exception e)
                {
                    // Cancellation also arrives here as an OperationCanceledException, so a
                    // cancelled download reports false and keeps the old folder.
                    LogHelper.Log("课件下载失败:" + e.Message);
                    success = false;
                }
                lock (updates)
                {
                    updates.Remove(model.sid);
                }
                // The database update and finish both run on the UI context, and the md5 is stored
                // only on success.
                DispatcherHelper.BeginInvoke(() =>
                {
                    if (success)
                    {
                        model.resource_md5 = md5;
                        model.is_synchro = 1;
                        dbCommand.UpdatePresentaionToDb(model);
                    }
                    finish?.Invoke(success);
                });
            });
        }

        /// <summary>
        /// 停止正在进行的下载
        /// </summary>
        public void CancelUpdate(ICoursewareFile file)
        {
            // Nothing happens when no download for this sid is running.
            lock (updates)
            {
                if (updates.TryGetValue(file.sid, out CancellationTokenSource cancel))
                    cancel.Cancel();
            }
        }

        /// <summary>
        /// For part "resource" the zip holds the resource subfolder with paths relative to it; any
        /// other part holds the whole folder except that subfolder. Entry names use forward
        /// slashes.
        /// </summary>
        private static void ZipPart(string folder, string part, string zipPath)
        {
            string resourceFolder = Path.Combine(folder, "resource");
            string root = part == "resource" ? resourceFolder : folder;
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // The archive is already open, so returning still produces a valid empty zip for
                // the upload.
                if (!Directory.Exists(root))
                    return;
                foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    // The separator keeps a sibling such as "resources" from being excluded:
                    // folder\resources\a stays, while folder\resource\a is skipped.
                    if (part == "data" && path.StartsWith(resourceFolder + Path.DirectorySeparatorChar))
                        continue;
                    zip.CreateEntryFromFile(path, Path.GetRelativePath(root, path).Replace('\\', '/'));
                }
            }
        }

        #endregion
    }
}
