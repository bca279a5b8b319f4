/*
 * Identifies which tab page a view model or a host-loaded tab item belongs to.
 */
namespace DalviTra
{
    public enum HomeTabType
    {
        HomeTabSmart
    }
}
