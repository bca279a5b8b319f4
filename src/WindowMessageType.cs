/*
 * CourseKillComplete is also sent through the messenger when a tracked process exits.
 */
namespace DalviTra
{
    /// <summary>
    /// 与演示程序之间的消息
    /// </summary>
    public enum WindowMessageType
    {
        CourseKillComplete,
        DalviTraRename
    }
}
