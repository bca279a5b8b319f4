namespace DalviTra
{
    /// <summary>
    /// 课件在文件存储上的一份资源："data" 为课件数据，"resource" 为素材
    /// </summary>
    public class PresentationResource
    {
        public string name { get; set; }

        public string url { get; set; }
    }
}
