/*
 * Builds a MEF container from HomeTabSmart alone and resolves it under the IHomeTabItem contract.
 * Showing the tab brings up the book list or, if a book page was open, that page again; hiding it
 * hides both. Clearing the tab's data makes the next show start from the list.
 */
using System.ComponentModel.Composition.Hosting;
using Xunit;
using static DalviTra.Tests.TestEnvironment;

namespace DalviTra.Tests
{
    [Collection("Tab")]
    public class TabTests
    {
        [Fact]
        public void MefFindsTheTabWhichShowsTheListFirstThenTheLastPage()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(HomeTabSmart)));
            var tab = container.GetExportedValue<IHomeTabItem>("IHomeTabItem");
            Assert.IsType<HomeTabSmart>(tab);

            ((IHomeTabItemNeedClear)tab).HomeDataClear();
            tab.RefreshShow();
            Assert.True(SmartBookListVM.Instance.IfShow);

            var page = OpenBook(NewBook("标签页的书"));
            tab.RefreshHide();
            Assert.False(page.IfShow);
            Assert.False(SmartBookListVM.Instance.IfShow);
            // Showing again brings back the open book's page, which reads its catalog once.
            WaitForCatalog(page.Book, 1, () => tab.RefreshShow());
            Assert.True(page.IfShow);

            ((IHomeTabItemNeedClear)tab).HomeDataClear();
            // Clearing hides the page, so the next show returns to the list.
            Assert.False(page.IfShow);
            tab.RefreshShow();
            Assert.True(SmartBookListVM.Instance.IfShow);
            Assert.False(page.IfShow);
        }
    }
}
