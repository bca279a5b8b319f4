/*
 * content is true when that process has the asked courseware open.
 */
namespace DalviTra
{
    /// <summary>
    /// 一个演示程序进程的回答
    /// </summary>
    public class WindowAskAnswer
    {
        public bool content { get; set; }

        public int process_id { get; set; }
    }
}
