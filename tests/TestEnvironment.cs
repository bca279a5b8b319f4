using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalviTra.Tests
{
    /// <summary>
    /// Starts the stand-in courseware server on a free loopback port and points the settings at it and at a
    /// temporary data folder, once for all tests.
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        private readonly WebApplication server;

        public static string ServerUrl { get; private set; }

        public TestEnvironment()
        {
            server = CoursewareServer.CoursewareServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            server.StartAsync().Wait();
            ServerUrl = server.Urls.First() + "/";
            AppSettings.ServerUrl = ServerUrl;
            AppSettings.FileStoreUrl = ServerUrl + "files/";
            AppSettings.DataFolder = Path.Combine(Path.GetTempPath(), "DalviTraTests", Guid.NewGuid().ToString("N"));
            AppSettings.PresentationExe = "dotnet";
            AppSettings.PresentationArgs = "\"" + Path.Combine(AppContext.BaseDirectory, "PresentationProgram.dll") + "\" \"{0}\"";
            AppSettings.UserId = 7;
            AppSettings.UserName = "测试老师";
            SynchronizationContext.SetSynchronizationContext(new UIThreadContext());
            new HomeTabSmart().RefreshShow();
            SynchronizationContext.SetSynchronizationContext(null);
        }

        /// <summary>
        /// The program's UI thread: the view models take it as theirs, so their callbacks run one after another.
        /// </summary>
        private class UIThreadContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

            public UIThreadContext()
            {
                new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var action in queue.GetConsumingEnumerable())
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }
        }

        public void Dispose()
        {
            server.StopAsync().Wait();
            try
            {
                Directory.Delete(AppSettings.DataFolder, true);
            }
            catch (IOException)
            {
                // A late background write; the folder is a temporary one.
            }
        }

        /// <summary>
        /// Waits until the condition holds; callbacks run on other threads here, so a failing read is retried.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                try
                {
                    if (condition())
                        return;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(20);
            }
            Assert.True(condition(), "condition not reached in time");
        }

        /// <summary>
        /// Starts an asynchronous call and returns what its callback is given.
        /// </summary>
        public static T Result<T>(Action<Action<T>> start)
        {
            var done = new TaskCompletionSource<T>();
            start(value => done.TrySetResult(value));
            Assert.True(done.Task.Wait(10000), "no callback in time");
            return done.Task.Result;
        }

        /// <summary>
        /// Sends a request straight to the stand-in server and returns its reply.
        /// </summary>
        public static string Server(string path, string json)
        {
            using (var client = new HttpClient())
            {
                var reply = client.PostAsync(ServerUrl + path, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
                return Newtonsoft.Json.Linq.JToken.Parse(reply.Content.ReadAsStringAsync().Result).ToString();
            }
        }

        /// <summary>
        /// A new book made through the create dialog, as the book list's NewBookCommand does.
        /// </summary>
        public static SmartBookDbModel NewBook(string name, int gradeIndex = 2)
        {
            var create = SmartBookCreateVM.Instance;
            return Result<SmartBookDbModel>(done =>
            {
                create.ShowWithCreate(0, done);
                create.Name = name;
                create.Preface = "简介";
                create.GradeSelect = create.GradeList[gradeIndex];
                create.OkCommand.Execute(null);
            });
        }

        /// <summary>
        /// A book opened on its page, with its first menu, and a courseware holding one file under that menu.
        /// </summary>
        public static SmartPresentationDbModel NewCourseware(SmartBookDbModel book, string name, string content = "课件内容")
        {
            var page = SmartBookDetailVM.Instance;
            var file = Result<SmartPresentationDbModel>(done => page.CreateSmartPresentation(name, book.id, book.menus[0], true, done));
            File.WriteAllText(Path.Combine(file.unzip_path, "page.txt"), content);
            return file;
        }

        /// <summary>
        /// Runs the action and waits until the book's menus have been read back from the server's catalog the
        /// given number of times.
        /// </summary>
        public static void WaitForCatalog(SmartBookDbModel book, int times, Action action)
        {
            int replaced = 0;
            System.ComponentModel.PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (e.PropertyName == "menus")
                    Interlocked.Increment(ref replaced);
            };
            book.PropertyChanged += handler;
            action();
            WaitFor(() => replaced >= times);
            book.PropertyChanged -= handler;
            Thread.Sleep(100);
        }

        /// <summary>
        /// Opens the book's page as the list's open button does; the page reads the catalog twice.
        /// </summary>
        public static SmartBookDetailVM OpenBook(SmartBookDbModel book)
        {
            WaitForCatalog(book, 2, () => SmartBookListVM.Instance.OpenClick.Execute(book));
            return SmartBookDetailVM.Instance;
        }
    }

    [CollectionDefinition("Tab")]
    public class TabCollection : ICollectionFixture<TestEnvironment>
    {
    }
}
