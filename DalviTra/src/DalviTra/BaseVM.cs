using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// viewmodel基类：按消息ID注册，收到消息后交给 ProcessEvent 处理
    /// </summary>
    public class BaseVM : ViewModelBase
    {
        /// <summary>
        /// 注册要接收的消息
        /// </summary>
        public void Register(List<ushort> msgIds)
        {
            foreach (var msgId in msgIds)
            {
                MessengerHelper.Register(this, msgId, ProcessEvent);
            }
        }

        /// <summary>
        /// 接收消息，子类重写
        /// </summary>
        public virtual void ProcessEvent(MsgBase msg)
        {
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void Send(ushort msgId, object data = null, Action<object> callBack = null, object tag = null)
        {
            MessengerHelper.Send(msgId, data, callBack, tag);
        }
    }

    /// <summary>
    /// 右侧属性编辑器的viewmodel基类
    /// </summary>
    public class EditorBaseVM : BaseVM
    {
        /// <summary>
        /// 选中的形状变化后刷新全部属性
        /// </summary>
        public virtual void RaiseProperty()
        {
        }
    }
}
