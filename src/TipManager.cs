/*
 * The static properties raise StaticPropertyChanged, the event WPF watches for bindings to static
 * properties, so a view can bind Content and IsShow directly.
 */
using System;
using System.ComponentModel;

namespace DalviTra
{
    /// <summary>
    /// 轻提示：显示一段文字，片刻后自动消失，不阻挡操作；Content 保留最后一条提示
    /// </summary>
    public static class TipManager
    {
        private static string content;
        private static bool isShow;

        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        public static string Content
        {
            get { return content; }
            private set
            {
                content = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs("Content"));
            }
        }

        public static bool IsShow
        {
            get { return isShow; }
            private set
            {
                isShow = value;
                StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs("IsShow"));
            }
        }

        public static void Tips(string text)
        {
            Content = text;
            IsShow = true;
            // The shared key "Tips" makes each new tip cancel the pending hide, so the latest tip
            // stays up for the full 2000 ms.
            TimerHelper.Deley(2000, () => IsShow = false, "Tips");
        }
    }
}
