// Stand-in for the courseware server and its file store (not in this repository).
// Start: dotnet run --project stubs/CoursewareServer -- --urls http://127.0.0.1:5080
namespace CoursewareServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CoursewareServer.Create(args).Run();
        }
    }
}
