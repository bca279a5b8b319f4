/*
 * Checks two failures: unzipping a .qj file that is not an archive returns null, and importing a
 * deck that does not exist removes the half-made lesson from the book's menu, from the local
 * database and from the server. The import dialog stays open and reports no success.
 */
using System.IO;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class FilesTests
    {
        [Fact]
        public void ACorruptQjOrAMissingDeckIsAFailure()
        {
            string qj = Path.Combine(AppSettings.DataFolder, "坏的.qj");
            File.WriteAllText(qj, "不是压缩包");
            Assert.Null(OpenPresentationManager.Instance.UnzipQjFile(SmartBookDetailVM.Instance, qj, Path.Combine(AppSettings.DataFolder, "坏的")));

            var book = NewBook("导入失败的书");
            OpenBook(book);
            var import = SmartCoursewareImportPPTVM.Instance;
            int removed = 0;
            // Counts the items removed from the first menu's files, since the lesson is added
            // there and then taken out again.
            book.menus[0].files.CollectionChanged += (sender, e) => removed += e.OldItems?.Count ?? 0;
            import.Show(book, Path.Combine(AppSettings.DataFolder, "不存在.pptx"));
            import.PreviewMouseDownCommand.Execute(book.menus[0]);
            import.OkCommand.Execute(null);

            // The half-made lesson leaves the book, the local database and the server.
            WaitFor(() => removed == 1 && new PresentationDbCommand(import).QueryPresentationByBookId(book.id).Count == 0);
            // The dialog stays open after the failure, so the user can pick another deck or
            // cancel.
            Assert.True(import.IsShow);
            Assert.NotEqual("导入成功", TipManager.Content);
            Assert.Empty(book.menus[0].files);
            Assert.DoesNotContain("\"sid\"", Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));
            import.CancelCommand.Execute(null);
        }
    }
}
