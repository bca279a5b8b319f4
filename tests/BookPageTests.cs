/*
 * Exercises the book page's courseware tree and its commands against the server stub, the local
 * database and the presentation program. Everything goes through the shared SmartBookDetailVM
 * instance and its companion dialogs. Tests build state with NewBook and NewCourseware, often
 * rewrite the server catalog directly with Server, and then call OpenBook or
 * RefreshDbCoursewareList so the page's tree matches before acting. Choices are made through the
 * shared dialog view models; results that arrive later are awaited with WaitFor, WaitForCatalog or
 * Result. Files returns a menu's files as the courseware model so tests can read its fields.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class BookPageTests
    {
        /// <summary>
        /// OpenBook and Page.Book decide which book every page command acts on.
        /// </summary>
        private static SmartBookDetailVM Page => SmartBookDetailVM.Instance;

        /// <summary>
        /// A book whose catalog on the server holds two root menus, the first with one child, opened on its page.
        /// </summary>
        private static SmartBookDbModel BookWithTwoMenus(string name)
        {
            var book = NewBook(name);
            // The first unit keeps the book's existing default menu id; the child and the second
            // unit are sent with id "0". After OpenBook, tests index book.menus[1] and
            // book.menus[0].menus[0].
            Server("book/menus", "{\"book_id\":\"" + book.id + "\",\"menus\":[{\"id\":\"" + book.menus[0].id +
                "\",\"name\":\"第一单元\",\"menus\":[{\"id\":\"0\",\"name\":\"第一节\"}]},{\"id\":\"0\",\"name\":\"第二单元\"}]}");
            OpenBook(book);
            return book;
        }

        /// <summary>
        /// A new courseware under the first child menu, shown in the page's tree.
        /// </summary>
        private static SmartPresentationDbModel FileInFirstChildMenu(SmartBookDbModel book)
        {
            // Result waits for CreateSmartPresentation's callback; the local refresh then puts the
            // file into the child menu, where it is the only one.
            Result<SmartPresentationDbModel>(done => Page.CreateSmartPresentation("子目录里的", book.id, book.menus[0].menus[0], true, done));
            Page.RefreshDbCoursewareList();
            return Files(book.menus[0].menus[0]).Single();
        }

        private static SmartPresentationDbModel[] Files(CoursewareBookMenu menu)
        {
            // Cast, not OfType, so an item of another type throws instead of being skipped.
            return menu.files.Cast<SmartPresentationDbModel>().ToArray();
        }

        [Fact]
        public void PageShowsLocalCoursewareFirstThenTheServerCatalogWithDepths()
        {
            var book = NewBook("目录页的书");
            // The book starts with one local courseware; the server then gets a child menu and a
            // courseware of its own in the same menu, so local and server content differ.
            NewCourseware(book, "本地课件");
            string menuId = book.menus[0].id;
            Server("book/menus", "{\"book_id\":\"" + book.id + "\",\"menus\":[{\"id\":\"" + menuId + "\",\"name\":\"默认目录\",\"menus\":[{\"id\":\"0\",\"name\":\"第一节\"}]}]}");
            Server("courseware/add", "{\"sid\":\"remote-file\",\"name\":\"服务器课件\",\"group_id\":-1,\"book_id\":\"" + book.id + "\",\"menu_id\":\"" + menuId + "\"}");

            WaitForCatalog(book, 1, () =>
            {
                // RefreshData shows the local file alone at once, and the server catalog is
                // awaited only after this block runs.
                Page.RefreshData(book);
                Assert.Equal(new[] { "本地课件" }, Files(book.menus[0]).Select(f => f.NameText));
            });

            var menu = Page.Book.menus[0];
            // After the catalog load the menu holds both the local and the remote file.
            WaitFor(() => menu.files.Count == 2);
            Assert.Contains(Files(menu), f => f.sid == "remote-file");
            // Root menus get CurrentNode 0 and their children 1; that is how tree depth is marked.
            Assert.Equal(0, menu.CurrentNode);
            Assert.Equal(1, menu.menus[0].CurrentNode);
        }

        [Fact]
        public void AddCoursewareWithoutCatalogOpensTheEditor()
        {
            // A book with no menus: the first click only tips and adds a default menu locally, and
            // the second click, with a menu now present, opens the menu editor.
            var book = new SmartBookDbModel { id = "no-catalog" };
            Page.Book = book;

            Page.AddCoursewareClick.Execute(null);
            Assert.Equal("请先创建课程书本目录", TipManager.Content);
            Assert.Equal("默认目录", book.menus.Single().name);

            Page.AddCoursewareClick.Execute(null);
            Assert.True(SmartBookMenuEditVM.Instance.IsShow);
            // Cancel leaves the shared editor closed for later tests.
            SmartBookMenuEditVM.Instance.CancelCommand.Execute(null);
        }

        [Fact]
        public void AddCoursewareOffersAFreeNameAndAddsItUnderItsMenu()
        {
            var book = NewBook("新建课件的书");
            // An existing courseware with the very name used below forces the rename offer.
            NewCourseware(book, "课件");
            OpenBook(book);
            var create = SmartCoursewareCreateVM.Instance;

            Page.AddCoursewareClick.Execute(null);
            Assert.True(create.IsShow);
            // Validation checks the name first, then that a menu is picked.
            create.OkCommand.Execute(null);
            Assert.Equal("请填写课件名称", TipManager.Content);
            create.Name = "课件";
            create.OkCommand.Execute(null);
            Assert.Equal("请选择目录", TipManager.Content);

            // PreviewMouseDownCommand picks the target menu. On OK the create dialog closes, and
            // the clash goes to the confirm dialog, whose title offers the name with a space and
            // "(1)" appended.
            create.PreviewMouseDownCommand.Execute(book.menus[0]);
            create.OkCommand.Execute(null);
            Assert.False(create.IsShow);
            Assert.Equal("名为\"课件\"的课件已存在,是否重命名为\"课件 (1)\"", SmallFilletDialogVM.Instance.Title);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);

            // Accepting adds the courseware under the offered name, both in the tree and on the
            // server.
            WaitFor(() => Files(book.menus[0]).Any(f => f.NameText == "课件 (1)"));
            Assert.Contains("课件 (1)", Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));
        }

        [Fact]
        public void ImportDialogMakesCoursewareFromTheDeckAndUploadsIt()
        {
            var book = NewBook("导入PPT的书");
            OpenBook(book);
            string deck = Path.Combine(AppSettings.DataFolder, "第一课.pptx");
            // SlideRenderer.Render copies the deck into the courseware folder, so a plain text
            // file with a .pptx name is enough.
            File.WriteAllText(deck, "deck");
            var import = SmartCoursewareImportPPTVM.Instance;

            import.Show(book, deck);
            // Show fills the dialog from the deck path; OK still needs a menu picked.
            Assert.Equal("第一课.pptx", import.SelectedFilePPTName);
            import.OkCommand.Execute(null);
            Assert.Equal("请选择目录", TipManager.Content);
            import.PreviewMouseDownCommand.Execute(book.menus[0]);
            import.OkCommand.Execute(null);

            // The courseware takes the deck's name without its extension and keeps the copied deck
            // in its unzip_path. It is marked is_synchro 1 after upload, and resource_md5 now
            // shows in the server list.
            WaitFor(() => !import.IsShow);
            Assert.Equal("导入成功", TipManager.Content);
            var file = Files(book.menus[0]).Single();
            Assert.Equal("第一课", file.name);
            Assert.True(File.Exists(Path.Combine(file.unzip_path, "第一课.pptx")));
            Assert.Equal(1, file.is_synchro);
            Assert.Contains("resource_md5", Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));
        }

        [Fact]
        public void OpenedFilesAreImportedOneAfterAnotherIntoTheFirstPickedMenu()
        {
            var book = BookWithTwoMenus("拖入文件的书");
            string folder = Path.Combine(AppSettings.DataFolder, "drop");
            Directory.CreateDirectory(Path.Combine(folder, "content"));
            File.WriteAllText(Path.Combine(folder, "content", "page.txt"), "qj");
            string qj = Path.Combine(folder, "拖入课件.qj");
            // A .qj is a zip of a courseware folder, here a single page.txt holding "qj"; the .ppt
            // goes through the slide renderer instead.
            ZipFile.CreateFromDirectory(Path.Combine(folder, "content"), qj);
            string deck = Path.Combine(folder, "拖入幻灯片.ppt");
            File.WriteAllText(deck, "deck");
            var create = SmartCoursewareCreateVM.Instance;

            // One message carries both paths. The create dialog opens for the first file, named
            // without its extension, and the menu picked there is used for the second file too.
            MessengerHelper.Send(HomeEvents.PptImportWhenOpen, new[] { qj, deck });
            WaitFor(() => create.IsShow);
            Assert.Equal("拖入课件", create.Name);
            create.PreviewMouseDownCommand.Execute(book.menus[1]);
            create.OkCommand.Execute(null);

            // The finish shows as loading text. The qj import unpacks page.txt, the ppt import
            // keeps the deck file, and both end up synced.
            WaitFor(() => LoadingVM.Instance.Content == "导入完成");
            var files = Files(book.menus[1]);
            Assert.Equal(new[] { "拖入幻灯片", "拖入课件" }, files.Select(f => f.name).OrderBy(n => n));
            Assert.Equal("qj", File.ReadAllText(Path.Combine(files.Single(f => f.name == "拖入课件").unzip_path, "page.txt")));
            Assert.True(File.Exists(Path.Combine(files.Single(f => f.name == "拖入幻灯片").unzip_path, "拖入幻灯片.ppt")));
            Assert.All(files, f => Assert.Equal(1, f.is_synchro));

            // A cancelled rename and a failed server add each end the import.
            MessengerHelper.Send(HomeEvents.PptImportWhenOpen, new[] { qj });
            WaitFor(() => create.IsShow);
            create.PreviewMouseDownCommand.Execute(book.menus[1]);
            create.OkCommand.Execute(null);
            // The same .qj name now clashes with the file imported above, so OK raises the rename
            // offer, and it is cancelled here.
            SmallFilletDialogVM.Instance.CancelCommand.Execute(null);
            WaitFor(() => LoadingVM.Instance.Content == "导入完成");
            // Recycling the book on the server makes the next add fail; the dropped path never
            // existed, so the name is typed in by hand.
            Server("book/recycle", "{\"id\":\"" + book.id + "\"}");
            MessengerHelper.Send(HomeEvents.PptImportWhenOpen, new[] { Path.Combine(folder, "已不在.qj") });
            WaitFor(() => create.IsShow);
            create.Name = "已不在";
            create.PreviewMouseDownCommand.Execute(book.menus[1]);
            create.OkCommand.Execute(null);
            WaitFor(() => LoadingVM.Instance.Content == "导入完成");
            // Neither ending may add a file, so menu 1 still holds the two earlier imports.
            Assert.Equal(2, book.menus[1].files.Count);
        }

        [Fact]
        public void SelectionFollowsClicksAndSelectAll()
        {
            var book = NewBook("选择的书");
            NewCourseware(book, "甲");
            NewCourseware(book, "乙");
            OpenBook(book);
            var files = Files(book.menus[0]);

            // IsShowTools turns on selection mode, where LeftClick selects a file instead of
            // opening it; one of two selected sets IsChecked but not IsSelectedAll.
            Page.IsShowTools = true;
            Page.LeftClick.Execute(files[0]);
            Assert.True(files[0].IsSelect);
            Assert.Equal(1, Page.SelectedCount);
            Assert.True(Page.IsChecked);
            Assert.False(Page.IsSelectedAll);

            // Setting IsSelectedAll selects every file and sets the count to 2.
            Page.IsSelectedAll = true;
            Assert.All(files, f => Assert.True(f.IsSelect));
            Assert.Equal(2, Page.SelectedCount);

            // EditDoneClick leaves selection mode and clears every selection and the count.
            Page.EditDoneClick.Execute(null);
            Assert.False(Page.IsShowTools);
            Assert.All(files, f => Assert.False(f.IsSelect));
            Assert.Equal(0, Page.SelectedCount);
        }

        [Fact]
        public void ToolCommandsWithoutSelectionAskForOne()
        {
            OpenBook(NewBook("未选择的书"));
            foreach (var command in new[] { Page.DeleteClick, Page.MoveClick, Page.CopyClick, Page.ExportClick, Page.SyncClick })
            {
                // The tip is cleared before each command so every command's own tip is checked,
                // not one left by the command before.
                TipManager.Tips("");
                command.Execute(null);
                Assert.Equal("请先选中课件", TipManager.Content);
            }
        }

        [Fact]
        public void DoubleClickOpensTheCoursewareInThePresentationProgram()
        {
            var book = NewBook("打开课件的书");
            var file = NewCourseware(book, "演示课件");
            OpenBook(book);
            // The file is read again from the page's tree so the clicks use the object the page
            // holds.
            file = Files(book.menus[0]).Single();

            // With tools off, two LeftClicks in a row open the courseware in the presentation
            // program.
            Page.LeftClick.Execute(file);
            Page.LeftClick.Execute(file);

            WaitFor(() => PresentationStartManager.GetProcess(file.sid) != null);
            // The presentation program is asked whether it has this courseware open; an answer
            // with content true from the started process id confirms it.
            var answers = Result<System.Collections.Generic.IEnumerable<WindowAskAnswer>>(done =>
                WindowAskHelper.AskToDalviTraPresentation(WindowAskType.PresentationIfOpened, file.sid, done));
            Assert.Contains(answers, a => a.content && a.process_id == PresentationStartManager.GetProcess(file.sid).Id);
            // The loading view must be closed once the program has started.
            Assert.False(LoadingVM.Instance.IsShow);

            // Killing the process must clear the start manager's entry, so later tests don't find
            // it still running.
            WindowKillHelper.Kill(PresentationStartManager.GetProcess(file.sid).Id);
            WaitFor(() => PresentationStartManager.GetProcess(file.sid) == null);
        }

        [Fact]
        public void DeleteAfterConfirmRecyclesOnTheServerAndLeavesTheTree()
        {
            var book = NewBook("删除课件的书");
            NewCourseware(book, "要删的");
            NewCourseware(book, "单个删的");
            OpenBook(book);
            var files = Files(book.menus[0]);

            // Deleting the selection asks first; OK recycles the file and removes it from the
            // tree.
            files[0].IsSelect = true;
            Page.DeleteClick.Execute(null);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => !book.menus[0].files.Contains(files[0]));
            Assert.Equal("删除完成", TipManager.Content);

            // DeleteCourseware on a single file also confirms first; Cancel leaves the file where
            // it was.
            Page.DeleteCourseware(files[1]);
            SmallFilletDialogVM.Instance.CancelCommand.Execute(null);
            Assert.Contains(files[1], book.menus[0].files);
            Page.DeleteCourseware(files[1]);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => book.menus[0].files.Count == 0);
            // Once both are deleted, the server list holds no sid at all.
            Assert.DoesNotContain("\"sid\"", Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));

            // One of two already gone on the server: the loading view closes once both report.
            NewCourseware(book, "删得掉的");
            var gone = NewCourseware(book, "服务器已删的");
            // Recycling the second file on the server beforehand makes its delete fail while the
            // first succeeds, which gives one success and one failure.
            Server("courseware/recycle", "{\"sid\":\"" + gone.sid + "\"}");
            // The refresh puts both new files into the page tree before selecting all.
            Page.RefreshDbCoursewareList();
            Page.IsSelectedAll = true;
            Page.DeleteClick.Execute(null);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => !LoadingVM.Instance.IsShow);
            Assert.Equal("删除失败,成功[1]个,失败:1个", TipManager.Content);
        }

        [Fact]
        public void MoveRefusesTheCurrentMenuThenMovesOnTheServerAndInTheTree()
        {
            var book = BookWithTwoMenus("移动课件的书");
            NewCourseware(book, "要移动的");
            Page.RefreshDbCoursewareList();
            var file = Files(book.menus[0]).Single();
            var move = SmartCoursewareMoveVM.Instance;

            file.IsSelect = true;
            Page.MoveClick.Execute(null);
            // The move dialog starts on the file's own menu, and OK there is refused with a tip.
            Assert.Same(book.menus[0], move.MenuSelect);
            move.OkCommand.Execute(null);
            Assert.Equal("无法移动到当前目录", TipManager.Content);

            // Picking the second root menu moves the file in the tree and on the server, whose
            // list now contains that menu id.
            move.PreviewMouseDownCommand.Execute(book.menus[1]);
            move.OkCommand.Execute(null);
            WaitFor(() => Files(book.menus[1]).Any(f => f.sid == file.sid));
            Assert.Empty(book.menus[0].files);
            Assert.Contains(book.menus[1].id, Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));

            // A file in a child menu, which the dialog does not list, starts with no menu picked.
            FileInFirstChildMenu(book).IsSelect = true;
            Page.MoveClick.Execute(null);
            // With nothing picked, OK tips to choose a menu and the dialog stays open.
            move.OkCommand.Execute(null);
            Assert.Equal("请选择要移动到的目录", TipManager.Content);
            Assert.True(move.IsShow);
        }

        [Fact]
        public void CopyAddsNewCoursewareWithAnUnusedNameReusingUploadedResources()
        {
            var book = BookWithTwoMenus("复制课件的书");
            var source = NewCourseware(book, "原课件");
            // Syncing first uploads the source's resources, so the copy can reuse their urls;
            // reopening the book reloads the synced model.
            Assert.True(Result<bool>(done => new CoursewareSyncManager(Page).SyncChange(source, done)));
            OpenBook(book);
            source = Files(book.menus[0]).Single();
            var copy = SmartCoursewareCopyVM.Instance;

            source.IsSelect = true;
            Page.CopyClick.Execute(null);
            Assert.True(copy.IsShow);
            // OK with the preselected menu copies into the same menu.
            copy.OkCommand.Execute(null);

            WaitFor(() => book.menus[0].files.Count == 2);
            var copied = Files(book.menus[0]).Single(f => f.sid != source.sid);
            // The copy's name gets "(1)" with no space, unlike the create and rename offers.
            Assert.Equal("原课件(1)", copied.name);
            Assert.Equal(source.resource.Select(r => r.url), copied.resource.Select(r => r.url));
            Assert.Equal("课件内容", File.ReadAllText(Path.Combine(copied.unzip_path, "page.txt")));
            // The tip reports copied over selected, here 1/1.
            Assert.Equal("复制成功,1/1", TipManager.Content);

            FileInFirstChildMenu(book).IsSelect = true;
            Page.CopyClick.Execute(null);
            copy.OkCommand.Execute(null);
            // As with move, a file in a child menu leaves no target picked, so OK tips and keeps
            // the dialog open.
            Assert.Equal("请选择要复制到的目录", TipManager.Content);
            Assert.True(copy.IsShow);
        }

        [Fact]
        public void ExportWritesTheCoursewareFolderAsQj()
        {
            var book = NewBook("导出课件的书");
            var file = NewCourseware(book, "导出的课件");
            string path = Path.Combine(AppSettings.DataFolder, "导出的课件.qj");

            // ExportPresentation zips the courseware folder to the path; its callback gives a
            // result and a message, and only the result goes to done.
            Assert.True(Result<bool>(done => PresentationSaveManager.ExportPresentation(file, path, (result, message) => done(result))));
            using (var zip = ZipFile.OpenRead(path))
                Assert.Equal("page.txt", zip.Entries.Single().FullName);
        }

        [Fact]
        public void SyncLeavesOpenCoursewareAloneAndReportsPartialSuccess()
        {
            var book = NewBook("同步课件的书");
            NewCourseware(book, "打开着的");
            NewCourseware(book, "改过的");
            NewCourseware(book, "服务器已删的");
            OpenBook(book);
            var files = Files(book.menus[0]);
            // The first file is opened in the presentation program and the third is recycled on
            // the server before any sync.
            PresentationStartManager.StartQjExe(files[0], CousewareOpenType.Auto, null);
            Server("courseware/recycle", "{\"sid\":\"" + files[2].sid + "\"}");

            files[0].IsSelect = true;
            files[1].IsSelect = true;
            Page.SyncClick.Execute(null);
            WaitFor(() => TipManager.Content == "同步成功");
            // The open file is skipped and stays at 0, yet the tip still reports full success,
            // while the other file becomes 1.
            Assert.Equal(0, files[0].is_synchro);
            Assert.Equal(1, files[1].is_synchro);

            files[2].IsSelect = true;
            Page.SyncClick.Execute(null);
            // With all three selected, the open file counts as done and the recycled one fails,
            // giving 2 of 3.
            WaitFor(() => TipManager.Content == "部分同步成功:2/3");
            Assert.Equal(0, files[2].is_synchro);
            // The started program is killed so it does not outlive the test.
            WindowKillHelper.Kill(PresentationStartManager.GetProcess(files[0].sid).Id);
        }

        [Fact]
        public void RenameOffersAFreeNameSavesOnTheServerAndRestoresTheOldNameOnFailure()
        {
            var book = NewBook("重命名的书");
            NewCourseware(book, "一");
            NewCourseware(book, "二");
            OpenBook(book);
            var files = Files(book.menus[0]);
            var rename = SmartCoursewareReNameVM.Instance;

            files[0].IsSelect = true;
            // Rename fills the dialog with the selected file's name and rejects an empty one.
            Page.RenameClick.Execute(null);
            Assert.Equal("一", rename.Name);
            rename.Name = "";
            rename.OkCommand.Execute(null);
            Assert.Equal("名称不能为空", TipManager.Content);

            rename.Name = "二";
            // A name taken by another file brings up the offer with a space and "(1)"; accepting
            // renames the file both in the tree and on the server.
            rename.OkCommand.Execute(null);
            Assert.Equal("名为\"二\"的课件已存在,是否重命名为\"二 (1)\"", SmallFilletDialogVM.Instance.Title);
            SmallFilletDialogVM.Instance.OkCommand.Execute(null);
            WaitFor(() => TipManager.Content == "重命名成功");
            Assert.Equal("二 (1)", files[0].NameText);
            Assert.Contains("二 (1)", Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));

            // Recycling the other file on the server makes its rename fail, and its shown name
            // goes back to the old one.
            Server("courseware/recycle", "{\"sid\":\"" + files[1].sid + "\"}");
            files[0].IsSelect = false;
            files[1].IsSelect = true;
            Page.RenameClick.Execute(null);
            rename.Name = "三";
            rename.OkCommand.Execute(null);
            WaitFor(() => TipManager.Content == "重命名失败");
            Assert.Equal("二", files[1].NameText);
        }

        [Fact]
        public void RepairDownloadsTheCoursewareAfresh()
        {
            var book = NewBook("修复课件的书");
            var file = NewCourseware(book, "要修复的");
            Assert.True(Result<bool>(done => new CoursewareSyncManager(Page).SyncChange(file, done)));
            // After the sync, page.txt is overwritten locally. ResetFile downloads the synced
            // content again, so the file gets back the text NewCourseware wrote.
            File.WriteAllText(Path.Combine(file.unzip_path, "page.txt"), "坏了");

            new CoursewareSyncHelper(Page).ResetFile(file);
            WaitFor(() => File.Exists(Path.Combine(file.unzip_path, "page.txt")) && File.ReadAllText(Path.Combine(file.unzip_path, "page.txt")) == "课件内容");
        }

        [Fact]
        public void MessagesRefreshThePageOnlyWhenShownWithNothingSelected()
        {
            var book = NewBook("消息刷新的书");
            OpenBook(book);
            var db = new PresentationDbCommand(Page);
            // The file is written to the local database directly, not through the page; the
            // refresh message while the page is shown with nothing selected reloads the tree.
            var file = (SmartPresentationDbModel)Page.CreateDefaultFileWithBook(book.id, book.menus[0].id, "新来的", true);
            db.UpdatePresentaionToDb(file);

            MessengerHelper.Send(SmartBlockEvents.RefreshCoursewareList);
            Assert.Single(book.menus[0].files);

            db.DeletePresentaionFromDb(file.sid);
            // While the page is hidden it ignores CourseKillComplete, so the deleted file stays in
            // the tree.
            Page.Hide();
            MessengerHelper.Send(WindowMessageType.CourseKillComplete, file.sid);
            Assert.Single(book.menus[0].files);

            // Show(false) reloads, and the deletion then appears.
            Page.Show(false);
            WaitFor(() => book.menus[0].files.Count == 0);
            db.UpdatePresentaionToDb(file);
            // Although the file is back in the local database, after the rename message and the
            // catalog load the tree is expected to hold no files.
            WaitForCatalog(book, 1, () => MessengerHelper.Send(WindowMessageType.DalviTraRename, file.sid));
            Assert.Empty(Page.Book.menus[0].files);
        }

        [Fact]
        public void MenuClickTogglesExpansion()
        {
            var menu = new CoursewareBookMenu();
            // Each click flips IsExpanded; the menu needs no book behind it.
            Page.MouseLeftButtonDownCommand.Execute(menu);
            Assert.True(menu.IsExpanded);
            Page.MouseLeftButtonDownCommand.Execute(menu);
            Assert.False(menu.IsExpanded);
        }
    }
}
