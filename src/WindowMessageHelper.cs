/*
 * Writes into the standard input that PresentationStartManager redirected at launch; untracked
 * sids are ignored.
 */
namespace DalviTra
{
    /// <summary>
    /// 给打开了该课件的演示程序发一行消息：消息类型和内容
    /// </summary>
    public static class WindowMessageHelper
    {
        public static void SendToDalviTraPresentation(WindowMessageType type, string content, string sid)
        {
            var process = PresentationStartManager.GetProcess(sid);
            if (process == null)
                return;
            // The enum prints its member name, for example "DalviTraRename Lesson 2".
            process.StandardInput.WriteLine(type + " " + content);
            process.StandardInput.Flush();
        }
    }
}
