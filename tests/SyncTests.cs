/*
 * Runs CoursewareSyncManager against the test server and waits for each call's callback through
 * Result. Failed calls report false and leave the local rows as they were. A catalog update keeps
 * local changes that have not been uploaded and drops courseware recycled on the server. A
 * courseware update downloads only when the local copy is missing or older, and it can be
 * cancelled or report its progress.
 */
using System.IO;
using System.Linq;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class SyncTests
    {
        private static SmartBookListVM Vm => SmartBookListVM.Instance;

        private readonly CoursewareSyncManager sync = new CoursewareSyncManager(Vm);
        private readonly PresentationDbCommand db = new PresentationDbCommand(Vm);

        [Fact]
        public void AFailedCallLeavesTheLocalDataAsItWas()
        {
            var book = NewBook("同步失败的书");
            var file = NewCourseware(book, "同步失败的课件");
            string server = AppSettings.ServerUrl;
            // Nothing listens on port 1 of the loopback address, so every call fails, and the
            // finally block restores the real URL for the steps and tests that follow.
            AppSettings.ServerUrl = "http://127.0.0.1:1/";
            try
            {
                Assert.False(Result<bool>(done => sync.UpdateGroup(new SmartPresentationGroupDbModel(), done)));
                Assert.False(Result<bool>(done => sync.SyncRecycle((ICoursewareBook)book, done)));
            }
            finally
            {
                AppSettings.ServerUrl = server;
            }
            // The failed recycle leaves the book in the local database.
            Assert.NotNull(db.QueryBookById(book.id));

            // Once the server has recycled the file, moving it fails and its local menu_id stays
            // the first menu's.
            Server("courseware/recycle", "{\"sid\":\"" + file.sid + "\"}");
            Assert.False(Result<bool>(done => sync.SyncMove(new System.Collections.Generic.List<ICoursewareFile> { file }, book.id, "other", done)));
            Assert.Equal(book.menus[0].id, db.QueryPresentationByBookId(book.id).Cast<SmartPresentationDbModel>().Single().menu_id);
        }

        [Fact]
        public void TheCatalogKeepsUnuploadedChangesAndDropsCoursewareRecycledElsewhere()
        {
            var book = NewBook("合并目录的书");
            var pending = NewCourseware(book, "本地改过");
            var synced = NewCourseware(book, "已同步");
            Assert.True(Result<bool>(done => sync.SyncChange(synced, done)));
            // The server name differs from the local one, and the synced copy is recycled on the
            // server.
            Server("courseware/rename", "{\"sid\":\"" + pending.sid + "\",\"name\":\"服务器上的名字\"}");
            Server("courseware/recycle", "{\"sid\":\"" + synced.sid + "\"}");

            Assert.True(Result<bool>(done => sync.UpdateBookCatalog(book, done)));
            var local = db.QueryPresentationByBookId(book.id).Cast<SmartPresentationDbModel>().Single();
            // Only one row remains after the merge: the recycled courseware is gone and the
            // pending one keeps its local name.
            Assert.Equal("本地改过", local.name);
        }

        [Fact]
        public void UploadedResourcesAreDownloadedOnlyWhenTheLocalCopyIsMissingOrOlder()
        {
            var book = NewBook("下载课件的书");
            var file = NewCourseware(book, "下载的课件");
            Directory.CreateDirectory(Path.Combine(file.unzip_path, "resource"));
            File.WriteAllText(Path.Combine(file.unzip_path, "resource", "image.png"), "图片");
            Assert.True(Result<bool>(done => sync.SyncChange(file, done)));
            // The upload records two resources, data and resource, the second coming from the
            // folder made above.
            Assert.Equal(new[] { "data", "resource" }, file.resource.Select(r => r.name));
            File.WriteAllText(Path.Combine(file.unzip_path, "page.txt"), "本地未变");
            Assert.True(Result<bool>(done => sync.UpdateCourseware(file, done)));
            // The page changed after the upload is not overwritten, because the local copy is not
            // older than the upload.
            Assert.Equal("本地未变", File.ReadAllText(Path.Combine(file.unzip_path, "page.txt")));

            // Another machine's copy with the same sid uploads newer content from a folder that
            // has no resource directory.
            var other = new SmartPresentationDbModel { sid = file.sid, name = file.name, unzip_path = Path.Combine(AppSettings.DataFolder, "other-machine") };
            Directory.CreateDirectory(other.unzip_path);
            File.WriteAllText(Path.Combine(other.unzip_path, "page.txt"), "别处改过");
            Assert.True(Result<bool>(done => sync.SyncChange(other, done)));
            Assert.True(Result<bool>(done => sync.UpdateBookCatalog(book, done)));
            var local = db.QueryPresentationByBookId(book.id).Cast<SmartPresentationDbModel>().Single();

            // Cancelling right after the update starts makes the callback report false and leaves
            // the page untouched.
            Assert.False(Result<bool>(done =>
            {
                sync.UpdateCourseware(local, done);
                sync.CancelUpdate(local);
            }));
            Assert.Equal("本地未变", File.ReadAllText(Path.Combine(local.unzip_path, "page.txt")));

            double progress = 0;
            Assert.True(Result<bool>(done => sync.UpdateCourseware(local, done, p => progress = p)));
            Assert.Equal("别处改过", File.ReadAllText(Path.Combine(local.unzip_path, "page.txt")));
            // The full update replaces the page with the newer content and drops image.png, which
            // the newer upload lacks.
            Assert.False(File.Exists(Path.Combine(local.unzip_path, "resource", "image.png")));
            // The progress callback ends at 1, compared to three decimal places.
            Assert.Equal(1, progress, 3);
        }
    }
}
