/*
 * Plain carrier sent by MessengerHelper; receivers match msgId by equality.
 */
using System;

namespace DalviTra
{
    /// <summary>
    /// 界面间传递的消息：消息号、数据和可选的回调
    /// </summary>
    public class MsgBase
    {
        public object msgId;
        public object data;
        public Action<object> callBack;
    }
}
