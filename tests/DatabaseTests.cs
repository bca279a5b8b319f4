/*
 * Runs PresentationDbCommand directly against the local database. The tests save and query books
 * by group, subject, grade and name, read a saved menu tree back, number unused file names, and
 * delete courseware and books. Each test uses its own ids and group numbers, so rows left by other
 * tests in the same data folder do not match its queries.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class DatabaseTests
    {
        private readonly PresentationDbCommand db = new PresentationDbCommand(SmartBookListVM.Instance);

        /// <summary>
        /// Saves a book with only these fields set.
        /// </summary>
        private void Book(string id, int group, int subject, int grade, string name)
        {
            db.SaveBook(new SmartBookDbModel { id = id, group_id = group, subject = subject, grade = grade, book_name = name });
        }

        [Fact]
        public void BooksAreFilteredByGroupSubjectAndGradeWithZeroForAllAndFoundByName()
        {
            Book("db1", 500, 1, 1, "语文上册");
            Book("db2", 500, 2, 2, "数学上册");
            Book("db3", 501, 1, 2, "语文下册");

            // With 0 for both subject and grade, group 500 returns both of its books, and db3 in
            // group 501 is left out.
            Assert.Equal(new[] { "db1", "db2" }, db.QueryBookByGroupId(500, 0, 0).Select(b => b.id).OrderBy(i => i));
            Assert.Equal(new[] { "db2" }, db.QueryBookByGroupId(500, 0, 2).Select(b => b.id));
            Assert.Equal(new[] { "db1" }, db.QueryBookByGroupId(500, 1, 0).Select(b => b.id));
            // A name search spans groups: both books containing "语文" match, and grade 2 narrows
            // them to db3.
            Assert.Equal(new[] { "db1", "db3" }, db.QueryBookByName("语文", 0).Select(b => b.id).OrderBy(i => i));
            Assert.Equal(new[] { "db3" }, db.QueryBookByName("语文", 2).Select(b => b.id));
            // A literal "%" finds no book, so the name is not treated as a LIKE wildcard.
            Assert.Empty(db.QueryBookByName("%", 0));
        }

        [Fact]
        public void ABooksMenusSurviveASaveAndARead()
        {
            var child = new CoursewareBookMenu { id = "12", name = "第一节", parent_id = 11 };
            var root = new CoursewareBookMenu { id = "11", name = "第一单元", menus = new ObservableCollection<CoursewareBookMenu> { child } };
            // The file on the menu is not saved with the book, so it does not come back when the
            // book is read.
            root.files.Add(new SmartPresentationDbModel { sid = "不保存" });
            db.SaveBook(new SmartBookDbModel { id = "db-menus", menus = new ObservableCollection<CoursewareBookMenu> { root } });

            var read = db.QueryBookById("db-menus").menus.Single();
            Assert.Equal("第一单元", read.name);
            Assert.Equal(11, read.menus.Single().parent_id);
            Assert.Empty(read.files);
            // Passing false as the third argument reads the book without its menus, and passing 3
            // instead of 0 as the second finds nothing.
            Assert.Empty(db.QueryBookById("db-menus", 0, false).menus);
            Assert.Null(db.QueryBookById("db-menus", 3));
        }

        [Fact]
        public void AnUnusedNameGetsTheFirstFreeNumberInItsGroup()
        {
            foreach (string name in new[] { "教案", "教案(1)", "教案(3)" })
            {
                db.UpdatePresentaionToDb(new SmartPresentationDbModel { sid = "name-" + name, name = name, group_id = 600 });
            }

            // Group 600 holds 教案, 教案(1) and 教案(3), so the first free number, 2, is used to fill
            // the gap.
            Assert.Equal("教案(2)", PresentationDbNameCheckCommand.GetUnusedFileNameByGroupId(SmartBookListVM.Instance, 600, "教案"));
            Assert.Equal("学案", PresentationDbNameCheckCommand.GetUnusedFileNameByGroupId(SmartBookListVM.Instance, 600, "学案"));
            // A name that is unused in its group comes back unchanged, even when another group
            // already uses it.
            Assert.Equal("教案", PresentationDbNameCheckCommand.GetUnusedFileNameByGroupId(SmartBookListVM.Instance, 601, "教案"));
        }

        [Fact]
        public void DeletedCoursewareAndBooksLeaveTheirBook()
        {
            db.SaveBook(new SmartBookDbModel { id = "db-del" });
            db.UpdatePresentaionToDb(new SmartPresentationDbModel { sid = "del-1", book_id = "db-del" });
            db.UpdatePresentaionToDb(new SmartPresentationDbModel { sid = "del-2", book_id = "db-del" });

            db.DeletePresentaionFromDb("del-1");
            Assert.Equal("del-2", db.QueryPresentationByBookId("db-del").Single().sid);

            // Deleting the book also leaves no courseware listed under its id.
            db.DeleteBook("db-del");
            Assert.Null(db.QueryBookById("db-del"));
            Assert.Empty(db.QueryPresentationByBookId("db-del"));
        }
    }
}
