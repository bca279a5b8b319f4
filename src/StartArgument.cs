/*
 * WindowAskHelper reads PresentationId from it as the courseware sid.
 */
namespace DalviTra
{
    /// <summary>
    /// 演示程序打开课件的参数
    /// </summary>
    public class StartArgument
    {
        public string PresentationId { get; set; }

        public int PresentationType { get; set; }
    }
}
