/*
 * Drives the restore dialog, which is opened through a messenger event that carries a callback.
 * The test filters the books by grade, picks a book and then one of its menus, and finally checks
 * that the callback receives the menu and the book id. A tip is checked at each step where a
 * choice is still missing.
 */
using System.Linq;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class RestoreTests
    {
        [Fact]
        public void RestorePicksABookByGradeThenAMenuAndCallsBack()
        {
            // GradeList[5] in the create dialog gives grade 6, which matches GradeData[6] in the
            // filter below.
            var book = NewBook("还原目标", 5);
            var restore = SmartCoursewareRestoreVM.Instance;
            object picked = null;

            // Restoring hands its result to this callback rather than returning it.
            MessengerHelper.Send(HomeEvents.RestoreSmartCourseware, null, obj => picked = obj);
            Assert.True(restore.IsShow);
            restore.LoadedCommand.Execute(null);
            WaitFor(() => restore.CoursewareBooks.Any(b => b.id == book.id));

            restore.SelectedGrade = restore.GradeData[6];
            Assert.All(restore.CoursewareBooks, b => Assert.Equal(6, b.grade));
            restore.NextStepCommand.Execute(null);
            // Going on without a chosen book only shows a tip.
            Assert.Equal("请选择书本", TipManager.Content);

            restore.SelectedCoursewareBook = restore.CoursewareBooks.First(b => b.id == book.id);
            restore.NextStepCommand.Execute(null);
            Assert.True(restore.ShowTreeView);
            // The book has only the one menu made by the create dialog.
            WaitFor(() => restore.CoursewareBookMenus.Count == 1);
            restore.RestoreCommand.Execute(null);
            Assert.Equal("请先选择还原路径", TipManager.Content);

            var menu = restore.CoursewareBookMenus[0];
            restore.SelectedMenuCommand.Execute(menu);
            restore.RestoreCommand.Execute(null);
            // The callback gets an object array holding the chosen menu and the book's id, and the
            // dialog closes.
            Assert.Equal(new object[] { menu, book.id }, (object[])picked);
            Assert.False(restore.IsShow);
        }
    }
}
