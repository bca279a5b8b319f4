/*
 * Static shortcuts that forward each call to the LoadingVM singleton, so callers need not hold the
 * view model.
 */
using System;

namespace DalviTra
{
    /// <summary>
    /// 加载界面的快捷调用
    /// </summary>
    public static class LoadingManager
    {
        /// <summary>
        /// time is in seconds and 0 means no automatic hide. Passing close also shows the close
        /// button.
        /// </summary>
        public static void Show(string content, bool ifShowClose = false, int time = 0, Action close = null)
        {
            LoadingVM.Instance.Show(content, ifShowClose, time, close);
        }

        public static void Change(string content)
        {
            LoadingVM.Instance.Change(content);
        }

        public static void Hide()
        {
            LoadingVM.Instance.Hide();
        }

        public static void HideDelay(string content)
        {
            LoadingVM.Instance.HideDelay(content);
        }
    }
}
