/*
 * Data for one context menu entry: a display name, an optional tip and a separator flag, built
 * through Common.
 */
namespace DalviTra
{
    /// <summary>
    /// 右键菜单的一项，line 时其后有分隔线
    /// </summary>
    public class ListAlertItem
    {
        public string Name { get; set; }

        public string Tip { get; set; }

        public bool line { get; set; }

        public static ListAlertItem Common(string name, string tip = "", bool line = false)
        {
            return new ListAlertItem { Name = name, Tip = tip, line = line };
        }
    }
}
