/*
 * Declares a one-method interface that tab pages implement to clear their own data.
 */
namespace DalviTra
{
    /// <summary>
    /// 退出班级时需要清理数据的tab页
    /// </summary>
    public interface IHomeTabItemNeedClear
    {
        void HomeDataClear();
    }
}
