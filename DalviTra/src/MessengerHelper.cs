/*
 * Wraps the MVVM Light default messenger, using the message id as the token, so only recipients
 * registered for the same ushort id receive a send. Each send wraps its payload, an optional reply
 * callback and a tag in a MsgBase.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using DalviTra;

public class MsgBase
{
    public ushort msgId;
    public object data;
    /// <summary>
    /// Lets a recipient pass a result back to the sender.
    /// </summary>
    public Action<object> callBack;
    public object tag;
    public bool active;
}

public class MessengerHelper
{

    public static void Register(object recipient, ushort token, Action<MsgBase> action)
    {
        Messenger.Default.Register(recipient, token, action);
    }

    public static void Send(ushort msgId, object msg = null, Action<object> action = null, object tag = null)
    {
        try
        {
            var msgBase = new MsgBase();
            msgBase.msgId = msgId;
            msgBase.data = msg;
            msgBase.callBack = action;
            msgBase.tag = tag;
            msgBase.active = true;
            // Exceptions raised during delivery are caught below and logged with the id instead of
            // reaching the sender.
            Messenger.Default.Send(msgBase, msgId);
        }
        catch (Exception e)
        {
            LogHelper.Log("通知发送失败：" + msgId + "-->" + e.ToString());
        }
    }

    public static void UnRegister(object recipient)
    {
        Messenger.Default.Unregister(recipient);
    }

}
