/*
 * Singleton state for the loading overlay: its text, its visibility and an optional close button
 * with its action. Show, Hide and HideDelay each bump showVersion. Each delayed hide remembers the
 * version it was scheduled under, so a timer from an earlier showing does nothing once another
 * Show or Hide has happened. RegisterExportView subscribes the overlay once to the messenger and
 * turns the export open, progress and over messages into overlay updates.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace DalviTra
{
    /// <summary>
    /// 加载界面：遮住tab页显示一段文字，可带关闭按钮，可在 time 秒后自动隐藏
    /// </summary>
    public class LoadingVM : ViewModelBase
    {
        protected static LoadingVM instance;

        public static LoadingVM Instance
        {
            get { return instance ?? (instance = new LoadingVM()); }
        }

        private string content;
        private bool isShow;
        private bool ifShowClose;
        private Action closeAction;
        private int showVersion;
        private bool isExportRegistered;

        public string Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }

        public bool IsShow
        {
            get { return isShow; }
            set { Set(ref isShow, value); }
        }

        public bool IfShowClose
        {
            get { return ifShowClose; }
            set { Set(ref ifShowClose, value); }
        }

        private RelayCommand closeCommand;

        /// <summary>
        /// 关闭按钮：有关闭回调时交给回调，否则直接隐藏
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                // The command is built on first read. It looks up closeAction only when pressed,
                // so it follows whichever Show set it last.
                return closeCommand ?? (closeCommand = new RelayCommand(() =>
                {
                    if (closeAction != null)
                        closeAction();
                    else
                        Hide();
                }));
            }
        }

        public void Show(string text, bool ifShowClose = false, int time = 0, Action close = null)
        {
            int version = ++showVersion;
            Content = text;
            // A close action forces the button on so that the action can be reached.
            IfShowClose = ifShowClose || close != null;
            closeAction = close;
            IsShow = true;
            if (time > 0)
            {
                TimerHelper.Deley(time * 1000, () =>
                {
                    // Example: Show with time 3 takes version 5. If Hide runs after 2 seconds,
                    // showVersion becomes 6, so the timer at 3 seconds sees 5 ≠ 6 and leaves the
                    // newer state alone.
                    if (version == showVersion)
                        Hide();
                });
            }
        }

        public void Change(string text)
        {
            Content = text;
        }

        public void Hide()
        {
            showVersion++;
            // Cleared so that a later button press falls back to a plain hide.
            closeAction = null;
            IsShow = false;
        }

        /// <summary>
        /// 显示结果文字，片刻后隐藏
        /// </summary>
        public void HideDelay(string text)
        {
            Show(text);
            // Read after Show has already incremented, so this timer belongs to the result text.
            // Show gets no time here, so only this 1.5 second timer hides it.
            int version = showVersion;
            TimerHelper.Deley(1500, () =>
            {
                if (version == showVersion)
                    Hide();
            });
        }

        /// <summary>
        /// 导出书本时的进度消息由加载界面显示
        /// </summary>
        public void RegisterExportView()
        {
            // Every InitActionMenu call reaches here, so this guard keeps the subscription single.
            if (isExportRegistered)
                return;
            isExportRegistered = true;
            Messenger.Default.Register<MsgBase>(this, OnExportMessage);
        }

        private void OnExportMessage(MsgBase msg)
        {
            // Every MsgBase arrives here. Ids other than the three export ones match no case and
            // are ignored.
            switch (msg.msgId)
            {
                case HomeEvents.PRESENTATION_EXPORT_VIEW_STATUS_OPEN:
                    Show("正在导出课程，请等待...", true, close: () =>
                    {
                        // Closing during an export invokes the sender's callback with null and
                        // then hides the overlay.
                        msg.callBack?.Invoke(null);
                        Hide();
                    });
                    break;
                case HomeEvents.PRESENTATION_EXPORT_VIEW_PROGRESS:
                    // msg.data is formatted with its ToString, so a data value of 42 shows as the
                    // text followed by 42%.
                    Change(string.Format("正在导出课程，请等待...{0}%", msg.data));
                    break;
                case HomeEvents.PRESENTATION_EXPORT_VIEW_OVER:
                    HideDelay("课程导出完成");
                    break;
            }
        }
    }
}
