/*
 * Packs a message id, data and callback into a MsgBase and sends it on the default messenger,
 * where every MsgBase subscriber receives it.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace DalviTra
{
    /// <summary>
    /// 发送消息，注册了该消息号的界面模型在 ProcessEvent 中处理
    /// </summary>
    public static class MessengerHelper
    {
        public static void Send(object msgId, object data = null, Action<object> callBack = null)
        {
            Messenger.Default.Send(new MsgBase { msgId = msgId, data = data, callBack = callBack });
        }
    }
}
