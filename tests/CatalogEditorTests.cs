/*
 * Tests the singleton catalog editor: opening it on a book, changing a working copy of the menu
 * tree through its commands and a messenger event, and then cancelling or confirming. Each step
 * runs a command and then reads the state of the editor, TipManager or SmallFilletDialogVM. The
 * confirming test goes through the book's page and the server, so its save can be checked both in
 * the local database and in the server's course list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    /// <summary>
    /// Joining the Tab collection gives this class the shared TestEnvironment fixture and keeps its
    /// tests from running alongside the other classes that drive the same singletons.
    /// </summary>
    [Collection("Tab")]
    public class CatalogEditorTests
    {
        /// <summary>
        /// A singleton, so each test sees whatever state the previous test left in the editor.
        /// </summary>
        private static SmartBookMenuEditVM Editor => SmartBookMenuEditVM.Instance;

        [Fact]
        public void ABookWithoutMenusGetsADefaultMenuAndATip()
        {
            var book = new SmartBookDbModel { id = "没有目录" };
            // With no menus, Show does not open the editor; it gives a tip and puts one menu with
            // id "0" into the book itself.
            Editor.Show(book, null);
            Assert.Equal("请先创建课程书本目录", TipManager.Content);
            Assert.Equal("0", book.menus.Single().id);
            Assert.False(Editor.IsShow);
        }

        [Fact]
        public void EditsChangeACopyAndNotTheBook()
        {
            var root = new CoursewareBookMenu { id = "1", name = "第一单元", LocalId = "a" };
            var book = new SmartBookDbModel { id = "编辑副本", menus = new ObservableCollection<CoursewareBookMenu> { root } };
            bool finished = false;

            // The callback runs when the editor closes, here through CancelCommand.
            Editor.Show(book, () => finished = true);
            Assert.True(Editor.IsShow);
            // CurrentBookMenusbook holds copies, so every edit below stays off the book until it
            // is saved.
            var copy = Editor.CurrentBookMenusbook.Single();
            Assert.NotSame(root, copy);
            Assert.Equal("第一单元", copy.name);

            // The event appends a default sibling after the copy, and the command gives the copy
            // one default child whose CurrentNode is 1.
            MessengerHelper.Send(SmartBlockEvents.InsertSiblingNodes, copy);
            Editor.ClickTreeItemAddChildrenCommand.Execute(copy);
            Assert.Equal(new[] { "第一单元", "默认同级目录" }, Editor.CurrentBookMenusbook.Select(m => m.name));
            Assert.Equal("默认子目录", copy.menus.Single().name);
            Assert.Equal(1, copy.menus[0].CurrentNode);
            // The original root has no child, which shows the child went only to the copy.
            Assert.Empty(root.menus);

            Editor.ClickTreeItemDeleteCommand.Execute(copy.menus[0]);
            Assert.Empty(copy.menus);
            // After the child and the new sibling are deleted, CurrentdeleteBookMenus holds both,
            // including the sibling that was never saved.
            Editor.ClickTreeItemDeleteCommand.Execute(Editor.CurrentBookMenusbook[1]);
            Assert.Equal(2, Editor.CurrentdeleteBookMenus.Count);
            // Deleting the last remaining root is refused with a tip, and the list still holds one
            // menu.
            Editor.ClickTreeItemDeleteCommand.Execute(copy);
            Assert.Equal("删除失败，至少保留一个根目录...", TipManager.Content);
            Assert.Single(Editor.CurrentBookMenusbook);

            Editor.CancelCommand.Execute(null);
            Assert.False(Editor.IsShow);
            Assert.True(finished);
            // Cancelling runs the callback and leaves the book with its original root object.
            Assert.Same(root, book.menus.Single());
        }

        [Fact]
        public void DeletingAMenuWarnsOfCoursewareInItOrItsChildrenUnderAnyRoot()
        {
            var child = new CoursewareBookMenu { id = "4", name = "第二节", LocalId = "d" };
            // The courseware sits under the child of the second root, so the warning must look
            // below roots other than the first.
            child.files.Add(new SmartPresentationDbModel { sid = "子目录课件", menu_id = "4" });
            var book = new SmartBookDbModel { id = "删除提醒", menus = new ObservableCollection<CoursewareBookMenu>
            {
                new CoursewareBookMenu { id = "1", name = "第一单元", LocalId = "a", menus = new ObservableCollection<CoursewareBookMenu> { new CoursewareBookMenu { id = "2", name = "第一节", LocalId = "b" } } },
                new CoursewareBookMenu { id = "3", name = "第二单元", LocalId = "c", menus = new ObservableCollection<CoursewareBookMenu> { child } }
            } };

            // The child holding the courseware and then its parent root are each deleted in turn;
            // both must bring up the same warning.
            foreach (var delete in new System.Func<CoursewareBookMenu>[] { () => Editor.CurrentBookMenusbook[1].menus[0], () => Editor.CurrentBookMenusbook[1] })
            {
                // Show is called on each pass so that the second deletion starts from a fresh copy
                // of the tree.
                Editor.Show(book, null);
                Editor.ClickTreeItemDeleteCommand.Execute(delete());
                Editor.OkCommand.Execute(null);
                Assert.Equal("更改后该目录下课件也会一并被更改，将无法恢复。", SmallFilletDialogVM.Instance.Content);
                // Cancelling the dialog leaves the editor open, so it is closed once after the
                // loop.
                SmallFilletDialogVM.Instance.CancelCommand.Execute(null);
            }
            Editor.CancelCommand.Execute(null);
        }

        [Fact]
        public void OkRefusesDuplicateNamesThenSavesWithDeletedMenusAndReloads()
        {
            // The new book gets one menu from the create dialog, the courseware is placed under
            // it, and OpenBook waits for the page's two catalog reads.
            var book = NewBook("编辑目录的书");
            var file = NewCourseware(book, "旧目录下的课件");
            OpenBook(book);
            Editor.Show(book, null);
            var first = Editor.CurrentBookMenusbook[0];
            Editor.ClickTreeItemAddPeerCommand.Execute(first);
            // Giving the new peer the first root's name creates the duplicate that OK must refuse.
            Editor.CurrentBookMenusbook[1].name = first.name;

            Editor.OkCommand.Execute(null);
            Assert.Equal("书本目录不能重名,请修改后再试。", TipManager.Content);
            // The duplicate check runs before the confirmation dialog, so no dialog appears.
            Assert.False(SmallFilletDialogVM.Instance.IsShow);

            Editor.CurrentBookMenusbook[1].name = "第二单元";
            Editor.ClickTreeItemAddChildrenCommand.Execute(Editor.CurrentBookMenusbook[1]);
            // Deleting the first root, which holds the courseware, is what brings up the warning
            // on OK.
            Editor.ClickTreeItemDeleteCommand.Execute(first);
            Editor.OkCommand.Execute(null);
            Assert.Equal("确定更改该目录？", SmallFilletDialogVM.Instance.Title);
            Assert.Equal("更改后该目录下课件也会一并被更改，将无法恢复。", SmallFilletDialogVM.Instance.Content);
            // Confirming saves the catalog, and the page then reads it back twice.
            WaitForCatalog(book, 2, () => SmallFilletDialogVM.Instance.OkCommand.Execute(null));

            Assert.False(Editor.IsShow);
            var saved = book.menus.Single();
            Assert.Equal("第二单元", saved.name);
            // The saved root has a new numeric id, not "0", and its child's parent_id equals that
            // id parsed as an int.
            Assert.NotEqual("0", saved.id);
            Assert.Equal(int.Parse(saved.id), saved.menus.Single().parent_id);
            Assert.Equal(saved.id, new PresentationDbCommand(Editor).QueryBookById(book.id).menus.Single().id);
            // The courseware under the deleted root is no longer in the server's list for the
            // book.
            Assert.DoesNotContain(file.sid, Server("courseware/list", "{\"book_id\":\"" + book.id + "\"}"));
        }
    }
}
