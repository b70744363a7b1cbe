/*
 * Wraps the MVVM Light default messenger. Send packs an id, optional payload and optional callback
 * into a MsgBase and delivers it with the id as token, so only recipients registered under that
 * same token receive it. UnRegister drops every registration of a recipient.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using DalviTra;

namespace PPTParse
{
    public class MsgBase
    {
        public ushort msgId;
        public object data;
        public System.Action<object> callBack;
    }

    public class MessengerHelper
    {
        public static void Register(object recipient, ushort token, Action<MsgBase> action)
        {
            Messenger.Default.Register(recipient, token, action);
        }

        public static void Send(ushort msgId, object msg = null, Action<object> action = null)
        {
            try
            {
                MsgBase msgBase = new MsgBase();
                msgBase.msgId = msgId;
                msgBase.data = msg;
                msgBase.callBack = action;
                Messenger.Default.Send(msgBase, msgId);
            }
            catch (Exception e)
            {
                // Any exception raised while sending is logged with the message id and not
                // rethrown.
                LogHelper.Log("通知发送失败：" + msgId + "-->" + e.ToString());
            }
        }

        public static void UnRegister(object recipient)
        {
            Messenger.Default.Unregister(recipient);
        }
    }
}
