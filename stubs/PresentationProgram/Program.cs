// Stand-in for the presentation program (not in this repository): it prints the courseware folder it was
// started on and each message line the tab sends it, and ends when its input closes.
using System;

namespace PresentationProgram
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("opened " + string.Join(" ", args));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("message " + line);
            }
        }
    }
}
