namespace DalviTra
{
    /// <summary>
    /// 课程书本所在的分组
    /// </summary>
    public interface ICoursewareFolder
    {
        int id { get; }
    }
}
