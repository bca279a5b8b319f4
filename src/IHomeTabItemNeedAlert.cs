/*
 * The host pairs each alert model from GetHomeAlertVMs with the view that GetHomeAlertView returns
 * for it.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 有弹窗的tab页：宿主取得弹窗模型，在其 IsShow 打开时显示对应的视图
    /// </summary>
    public interface IHomeTabItemNeedAlert
    {
        List<IHomeAlert> GetHomeAlertVMs();

        UserControl GetHomeAlertView(IHomeAlert vm);
    }
}
