/*
 * Book members that database queries return; PresentationDbCommand fills them with
 * SmartBookDbModel.
 */
namespace DalviTra
{
    /// <summary>
    /// 课程书本
    /// </summary>
    public interface ICoursewareBook
    {
        string id { get; }

        int update_time { get; }

        int grade { get; }
    }
}
