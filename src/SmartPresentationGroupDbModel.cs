/*
 * Plain data holder with two integer properties and no logic.
 */
namespace DalviTra
{
    /// <summary>
    /// 课程书本分组
    /// </summary>
    public class SmartPresentationGroupDbModel : ICoursewareFolder
    {
        public int id { get; set; }

        public int parent_id { get; set; }
    }
}
