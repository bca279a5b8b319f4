namespace DalviTra
{
    /// <summary>
    /// 年级选项，id 为0时为全部年级
    /// </summary>
    public class SelectionGrade
    {
        public int id { get; set; }

        public string name { get; set; }
    }
}
