/*
 * Plain holder for one dropdown entry; it raises no change notifications.
 */
namespace DalviTra
{
    /// <summary>
    /// 下拉框的一项
    /// </summary>
    public class ComboxItemModel
    {
        public string Name { get; set; }

        public string Id { get; set; }
    }
}
