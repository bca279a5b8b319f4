namespace DalviTra
{
    /// <summary>
    /// 课件打开方式
    /// </summary>
    public enum CousewareOpenType
    {
        Auto
    }
}
