/*
 * Drives the book list, the book create and edit dialog, the switch to the book page, and export.
 * It works through their shared singleton view models, the running server stub and the local
 * database, then checks what the list shows and what the server, the database and the tip text
 * hold. Each test makes its own books with NewBook and resets SearchText and GradeSelect, because
 * List is one shared instance whose filters carry over between tests. Results that arrive later
 * are polled with WaitFor, and confirmations are given by executing the shared SmallFilletDialogVM
 * commands. Tests in the Tab collection run one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class BookListTests
    {
        /// <summary>
        /// Every test reaches the list through this property, so they all share one instance and
        /// must reset its filters before relying on its rows.
        /// </summary>
        private static SmartBookListVM List => SmartBookListVM.Instance;

        [Fact]
        public void ShowReadsTheGroupNewestFirstThenSyncsFromTheServer()
        {
            var older = NewBook("列表旧书");
            // The pause keeps the two books' creation times more than a second apart, so
            // newest-first order is decided by time and can be asserted.
            Thread.Sleep(1100);
            var newer = NewBook("列表新书");
            var db = new PresentationDbCommand(List);
            // Deleting the older book locally leaves it only on the server, so its return to
            // BookList shows that Show syncs from the server after the local read.
            db.DeleteBook(older.id);

            // Clearing the search and picking the first grade entry undoes filters left on the
            // shared list by earlier tests.
            List.SearchText = null;
            List.GradeSelect = List.GradeList[0];
            List.Show();

            // Waiting for the older id, which only the server still has, waits out the sync and
            // not just the local read.
            WaitFor(() => List.BookList.Any(b => b.id == older.id));
            var ids = List.BookList.Select(b => b.id).ToList();
            Assert.True(ids.IndexOf(newer.id) < ids.IndexOf(older.id));
            Assert.False(List.IfBookEmpty);
        }

        [Fact]
        public void GradeFilterKeepsOnlyThatGradeAndAnEmptyGroupAsksForABook()
        {
            // NewBook's grade argument 0 appears as grade 1, which is the grade GradeList[1]
            // filters on below.
            var first = NewBook("一年级的书", 0);
            List.SearchText = null;

            List.GradeSelect = List.GradeList[1];
            // Executing the change command refilters the list, and the asserts follow with no
            // wait.
            List.GradeSelectedChangeCommand.Execute(null);
            Assert.Contains(List.BookList, b => b.id == first.id);
            Assert.All(List.BookList, b => Assert.Equal(1, b.grade));

            // A group id with no books empties the list, and the empty text then shows the group
            // prompt.
            List.CurrentGroup = new SmartPresentationGroupDbModel { id = 99 };
            Assert.True(List.IfBookEmpty);
            Assert.Equal("请创建课程", List.EmptyText);
            // Group 0 and the first grade are put back so later tests see the default group
            // unfiltered.
            List.CurrentGroup = new SmartPresentationGroupDbModel { id = 0 };
            List.GradeSelect = List.GradeList[0];
        }

        [Fact]
        public void SearchRunsLaterByNameAndCloseClears()
        {
            var book = NewBook("搜索专用书");
            List.GradeSelect = List.GradeList[0];

            // Search is not applied on assignment, hence the wait; the name fragment matches only
            // this book, so exactly one row is expected.
            List.SearchText = "搜索专用";
            WaitFor(() => List.BookList.Count == 1 && List.BookList[0].id == book.id);

            List.SearchText = "没有这本书";
            // A search that matches nothing empties the list and switches EmptyText to the search
            // message instead of the group prompt.
            WaitFor(() => List.IfBookEmpty && List.EmptyText == "搜索结果为空");

            // CloseClick sets SearchText to an empty string, not null, and the list refills with
            // the books left in the shared database by other tests.
            List.CloseClick.Execute(null);
            Assert.Equal("", List.SearchText);
            WaitFor(() => List.BookList.Count > 1);
        }

        [Fact]
        public void CurriculumMessageFillsGradesThenVersions()
        {
            var grades = new System.Collections.ObjectModel.ObservableCollection<SmartCourseEditionModel> { new SmartCourseEditionModel(), new SmartCourseEditionModel() };
            var versions = new System.Collections.ObjectModel.ObservableCollection<SmartCourseEditionModel> { new SmartCourseEditionModel() };

            // CurrentIndex 0 is a subject-level pick: its ChildModels become GradeSoure as the
            // same instance, CourseIndex 3 becomes SelectSubjectIndex, and VersionCount is 0.
            MessengerHelper.Send(SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED, new SmartCourseEditionModel { CurrentIndex = 0, CourseIndex = 3, ChildModels = grades });
            Assert.Same(grades, List.GradeSoure);
            Assert.Equal(2, List.GradeCount);
            Assert.Equal(3, List.SelectSubjectIndex);
            Assert.Equal(0, List.VersionCount);

            // CurrentIndex 1 is a grade-level pick: ChildModels become VersionSoure and
            // CourseIndex 1 becomes SelectGradeIndex.
            MessengerHelper.Send(SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED, new SmartCourseEditionModel { CurrentIndex = 1, CourseIndex = 1, ChildModels = versions });
            Assert.Same(versions, List.VersionSoure);
            Assert.Equal(1, List.VersionCount);
            Assert.Equal(1, List.SelectGradeIndex);

            // Another subject drops the versions but keeps the grade's own list.
            MessengerHelper.Send(SmartBlockEvents.SECOND_LEVEL_CURRICULUM_SELECTED, new SmartCourseEditionModel { CurrentIndex = 0, ChildModels = grades });
            Assert.Equal(0, List.VersionCount);
            Assert.Single(versions);
        }

        [Fact]
        public void NewBookIsAddedOnTheServerAndListed()
        {
            List.SearchText = null;
            List.GradeSelect = List.GradeList[0];
            // NewBookCommand opens the create dialog with the first default cover already chosen,
            // so a name and preface are all it still needs.
            List.NewBookCommand.Execute(null);
            var create = SmartBookCreateVM.Instance;
            Assert.True(create.IsShow);
            Assert.Equal(create.DefaultCoverList[0].CoverUrl, create.CoverPath);

            create.Name = "新建的书";
            create.Preface = "简介";
            create.OkCommand.Execute(null);

            // The dialog closes only after the add finishes, and the new row is found by name
            // because its id isn't known to the test.
            WaitFor(() => !create.IsShow);
            WaitFor(() => List.BookList.Any(b => ((SmartBookDbModel)b).book_name == "新建的书"));
            var book = (SmartBookDbModel)List.BookList.First(b => ((SmartBookDbModel)b).book_name == "新建的书");
            // The created book is expected to carry a single default menu whose id is not "0".
            Assert.Equal("默认目录", book.menus.Single().name);
            Assert.NotEqual("0", book.menus[0].id);
            // Checking the server's own list as well means a book shown only locally would fail.
            Assert.Contains("新建的书", Server("book/list", "{\"group_id\":0}"));
        }

        [Fact]
        public void NewBookNeedsNamePrefaceAndCover()
        {
            var create = SmartBookCreateVM.Instance;
            // With a null callback the dialog just opens. Validation checks the name, then the
            // preface, then the cover, and reports only the first one missing.
            create.ShowWithCreate(0, null);
            create.OkCommand.Execute(null);
            Assert.Equal("请填写课程名称", TipManager.Content);

            create.Name = "缺简介";
            create.OkCommand.Execute(null);
            Assert.Equal("请填写课程简介", TipManager.Content);

            create.Preface = "简介";
            // Checking the default cover the dialog started with toggles it off, leaving CoverPath
            // empty.
            create.CheckCoverCommand.Execute(create.DefaultCoverList[0]);
            Assert.Equal("", create.CoverPath);
            create.OkCommand.Execute(null);
            Assert.Equal("请选择封面", TipManager.Content);
            // A failed validation keeps the dialog open and never shows the loading view; Cancel
            // leaves the shared dialog closed.
            Assert.True(create.IsShow);
            Assert.False(LoadingVM.Instance.IsShow);
            create.CancelCommand.Execute(null);
        }

        [Fact]
        public async System.Threading.Tasks.Task NewBookWithALocalCoverUploadsIt()
        {
            string cover = Path.Combine(AppSettings.DataFolder, "cover.png");
            // Only the exact return of these three bytes from the file store is checked, so no
            // real image format is needed.
            File.WriteAllBytes(cover, new byte[] { 1, 2, 3 });
            var create = SmartBookCreateVM.Instance;
            // Passing done into ShowWithCreate is how the created book reaches the test.
            var book = Result<SmartBookDbModel>(done =>
            {
                create.ShowWithCreate(0, done);
                create.Name = "本地封面";
                create.Preface = "简介";
                // A local file path as CoverPath, rather than a default cover URL, makes the
                // create step upload the cover.
                create.CoverPath = cover;
                create.OkCommand.Execute(null);
            });

            // The cover_url must lie under the file store's user-course folder and serve back
            // exactly the bytes written.
            Assert.StartsWith(AppSettings.FileStoreUrl + "ktb/usercourse/", book.cover_url);
            Assert.Equal(new byte[] { 1, 2, 3 }, await new System.Net.Http.HttpClient().GetByteArrayAsync(book.cover_url));
        }

        [Fact]
        public void EditBookIsPrefilledAndSavedOnTheServer()
        {
            // The grade argument 4 shows in the dialog as grade Id "5", one above, as with 0 and
            // grade 1 in the filter test.
            var book = NewBook("待编辑", 4);
            var create = SmartBookCreateVM.Instance;
            // EditInfoClick on the opened page fills the shared create dialog from the book.
            OpenBook(book).EditInfoClick.Execute(null);
            Assert.Equal("待编辑", create.Name);
            Assert.Equal("5", create.GradeSelect.Id);
            Assert.Same(create.DefaultCoverList[0], create.DefaultCoverSelect);

            // In edit mode, toggling the cover off is refused with a different tip from the one in
            // create mode.
            create.CheckCoverCommand.Execute(create.DefaultCoverList[0]);
            create.OkCommand.Execute(null);
            Assert.Equal("请选择课程封面", TipManager.Content);
            // A second cover and a new name pass. Success is checked in the tip, on the server and
            // in the local database row.
            create.CheckCoverCommand.Execute(create.DefaultCoverList[1]);
            create.Name = "已编辑";
            create.OkCommand.Execute(null);
            WaitFor(() => !create.IsShow);
            Assert.Equal("编辑成功", TipManager.Content);
            Assert.Contains("已编辑", Server("book/list", "{\"group_id\":0}"));
            Assert.Equal("已编辑", new PresentationDbCommand(List).QueryBookById(book.id).book_name);
        }

        [Fact]
        public void DeleteBookAfterConfirmRecyclesItAndAFailureKeepsTheRow()
        {
            var book = NewBook("待删除");
            List.SearchText = null;
            List.GradeSelect = List.GradeList[0];
            // RefreshDbBookList reloads from the local database before the next line reads the
            // row, with no wait.
            List.RefreshDbBookList();
            var row = List.BookList.First(b => b.id == book.id);

            // DeleteOneBook only asks; nothing is removed until the confirm dialog's OK runs.
            List.DeleteOneBook(row);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => !List.BookList.Contains(row));
            Assert.Equal("删除课件成功", TipManager.Content);
            Assert.Null(new PresentationDbCommand(List).QueryBookById(book.id));

            // The same row, put back and deleted again, names a book the server has already
            // recycled. That delete is expected to fail with the retry tip and leave the row
            // listed.
            List.BookList.Add(row);
            List.DeleteOneBook(row);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => TipManager.Content == "删除课件失败，请重试");
            Assert.Contains(row, List.BookList);
        }

        [Fact]
        public void OpenShowsTheBookPageAndBackReturns()
        {
            var book = NewBook("打开的书");
            // Opening hides the list and shows the page holding the very same book object;
            // BackClick reverses both and makes the list the container's current menu.
            var page = OpenBook(book);
            Assert.True(page.IfShow);
            Assert.False(List.IfShow);
            Assert.Same(book, page.Book);

            page.BackClick.Execute(null);
            Assert.True(List.IfShow);
            Assert.False(page.IfShow);
            Assert.Same(List, SmartCoursewareContainerVM.Instance.CurrentMenu);
        }

        [Fact]
        public void ExportWritesAFolderPerMenuAndReportsProgress()
        {
            var book = NewBook("导出的书");
            var file = NewCourseware(book, "导出课件");
            var childFile = NewCourseware(book, "子目录课件");
            var menu = book.menus[0];
            // CurrentNode 1 gives the child the depth the page tree uses for second-level menus.
            // The tree has two levels with one file each, so export must recurse and count two
            // files.
            var child = new CoursewareBookMenu { name = "子目录", CurrentNode = 1 };
            menu.menus.Add(child);
            menu.files.Add(file);
            child.files.Add(childFile);
            string root = Path.Combine(AppSettings.DataFolder, "export");
            Directory.CreateDirectory(root);
            var progress = new List<string>();
            // Progress is read from LoadingVM's Content changes, which may come from another
            // thread, hence the lock on the shared list.
            LoadingVM.Instance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Content")
                    lock (progress) progress.Add(LoadingVM.Instance.Content);
            };

            // Both counters live on the shared list and are zeroed first. ExportMenu returns
            // before its work ends, hence the wait.
            List.FileCount = 0;
            List.CompleteFileCount = 0;
            List.ExportMenu(book.menus.ToList(), root);

            WaitFor(() => progress.Contains("课程导出完成"));
            // Each file is written as a .qj zip in a folder named after its menu, holding the
            // courseware folder's single page.txt.
            string qj = root + "\\" + menu.name + "\\" + "导出课件.qj";
            using (var zip = System.IO.Compression.ZipFile.OpenRead(qj))
                Assert.Equal("page.txt", zip.Entries.Single().FullName);
            Assert.True(File.Exists(root + "\\" + menu.name + "\\子目录\\子目录课件.qj"));
            Assert.Contains("正在导出课程，请等待...100%", progress);

            List.CompleteFileCount = 0;
            // A second export into the same root must not overwrite: the menu folder gets "(1)"
            // appended. FileCount is not reset, yet it still reads 2 afterwards.
            List.ExportMenu(book.menus.ToList(), root);
            WaitFor(() => progress.Count(p => p == "课程导出完成") == 2);
            Assert.True(File.Exists(root + "\\" + menu.name + "(1)\\子目录\\子目录课件.qj"));
            // The sleep lets late progress updates land before the checks.
            Thread.Sleep(200);
            Assert.Equal(2, List.FileCount);
            Assert.Equal(List.FileCount, List.CompleteFileCount);
            // The percentage is the text after the last dot, so the message ending in "...100%"
            // gives "100%" and parses as 100; no progress value may exceed 100.
            Assert.DoesNotContain(progress, p => p.EndsWith("%") && int.Parse(p.Substring(p.LastIndexOf('.') + 1).TrimEnd('%')) > 100);
            Assert.Equal("课程导出完成", progress.Last());
        }

        [Fact]
        public void ExportViewCloseRunsTheCancelCallback()
        {
            bool cancelled = false;
            // The export view message opens the loading view with a close button. Closing it runs
            // the callback sent with the message and hides the view.
            MessengerHelper.Send(HomeEvents.PRESENTATION_EXPORT_VIEW_STATUS_OPEN, "Export", obj => cancelled = true);
            Assert.True(LoadingVM.Instance.IsShow);
            Assert.True(LoadingVM.Instance.IfShowClose);

            LoadingVM.Instance.CloseCommand.Execute(null);
            Assert.True(cancelled);
            Assert.False(LoadingVM.Instance.IsShow);
        }
    }
}
