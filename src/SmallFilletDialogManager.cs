/*
 * Static shortcuts that forward to the shared SmallFilletDialogVM instance, which shows the dialog
 * and later reports the clicked button as a ClickResult.
 */
using System;

namespace DalviTra
{
    /// <summary>
    /// 确认弹窗的快捷调用
    /// </summary>
    public static class SmallFilletDialogManager
    {
        public static void Show(string content, string ok, string cancel, Action<ClickResult> callback)
        {
            SmallFilletDialogVM.Instance.Show(content, ok, cancel, callback);
        }

        public static void Show(string title, string content, string ok, string cancel, Action<ClickResult> callback)
        {
            SmallFilletDialogVM.Instance.Show(title, content, ok, cancel, callback);
        }
    }
}
