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
            import.Show(book, Path.Combine(AppSettings.DataFolder, "不存在.pptx"));
            import.PreviewMouseDownCommand.Execute(book.menus[0]);
            import.OkCommand.Execute(null);

            WaitFor(() => book.menus[0].files.Count == 1);
            System.Threading.Thread.Sleep(300);
            Assert.True(import.IsShow);
            Assert.NotEqual("导入成功", TipManager.Content);
            Assert.Equal(0, ((SmartPresentationDbModel)book.menus[0].files[0]).is_synchro);
            import.CancelCommand.Execute(null);
        }
    }
}
