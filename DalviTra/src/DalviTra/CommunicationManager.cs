/*
 * Connects the socket layer to the rest of the app. A static constructor subscribes to
 * SocketManager's message and connection-state events. Messages are dropped unless the main window
 * shows the play page, and accepted ones are handled on the UI dispatcher. Each message is parsed
 * as a request, where its command picks a handler that usually acknowledges first and then
 * broadcasts through MessengerHelper, and it is parsed again as a response. Outgoing messages go
 * through the SendResponseData and SendRequestData helpers, which stamp the command and time and
 * hand JSON to the socket.
 */
using fastJSON;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// 客户端通信类
    /// </summary>
    public class CommunicationManager
    {
        #region 属性
        //是否连接
        public static bool IsConnected { get { return SocketManager.Instance.IsConnected; } }
        #endregion

        #region 命令
        /// <summary>
        /// Command names here carry no req./resp. prefix. HandleRequestMsg strips "req." before
        /// matching, and the send helpers add the right prefix back when serializing.
        /// </summary>
        const string Command_syncimage = "media.syncimage";
        const string ResCommand_syncimage = "resp.media.syncimage";
        const string Command_rewardstudent = "reward.rewardstudent";
        const string ResCommand_rewardstudent = "resp.reward.rewardstudent";
        const string Command_addvolume = "volume.addvolume";
        const string ResCommand_addvolume = "resp.volume.addvolume";
        const string Command_minusvolume = "volume.minusvolume";
        const string ResCommand_minusvolume = "resp.volume.minusvolume";
        const string Command_getcurrentclass = "group.getcurrentclass";
        const string ResCommand_getcurrentclass = "resp.group.getcurrentclass";
        const string Command_nextpage = "page.nextpage";
        const string ResCommand_nextpage = "resp.page.nextpage";
        const string Command_prevpage = "page.prevpage";
        const string ResCommand_prevpage = "resp.page.prevpage";
        const string Command_currentpagelist = "oral.currentpagelist";
        const string ResCommand_currentpagelist = "resp.oral.currentpagelist";
        const string Command_showdetailpage = "oral.showdetailpage";
        const string ResCommand_showdetailpage = "resp.oral.showdetailpage";
        const string Command_finishoraltest = "oral.finishoraltest";
        const string ResCommand_finishoraltest = "resp.oral.finishoraltest";
        const string Command_closedetailpage = "oral.closedetailpage";
        const string ResCommand_closedetailpage = "resp.oral.closedetailpage";
        const string Command_interrupt = "connection.interrupt";
        const string ResCommand_interrupt = "resp.connection.interrupt";
        const string Command_disconnectnotify = "connection.disconnectnotify";
        const string ResCommand_disconnectnotify = "resp.connection.disconnectnotify";
        const string Command_gettokeninfo = "auth.gettokeninfo";
        const string ResCommand_gettokeninfo = "resp.auth.gettokeninfo";
        #endregion

        #region 构造器
        /// <summary>
        /// A static constructor runs once, before the first use of any member of this class.
        /// Incoming messages are therefore handled only after something has touched
        /// CommunicationManager, for example IsConnected or StartConnect.
        /// </summary>
        static CommunicationManager()
        {
            SocketManager.Instance.MessageReceivedEvent += Instance_MessageReceivedEvent;
            SocketManager.Instance.NotifyConnectionStateEvent += Instance_NotifyConnectionStateEvent;
        }
        #endregion

        #region 建立连接
        /// <summary>
        /// 开始连接
        /// </summary>
        public static void StartConnect(Action<bool> callback = null)
        {
            // When already connected, the callback gets true at once and Connect is not called;
            // otherwise it receives whatever Connect reports. A null callback is allowed on both
            // paths.
            if (!SocketManager.Instance.IsConnected)
            {
                SocketManager.Instance.Connect((success) =>
                {
                    if (callback != null) callback.Invoke(success);
                });
            }
            else
            {
                if (callback != null) callback.Invoke(true);
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public static void LogOff()
        {
            // Log-off waits one second. Listeners are then told the connection is down, and the
            // disconnect notice is handed to the socket before the 100 ms timer that disposes the
            // socket is started.
            TimerHelper.Deley(1000, () =>
            {
                LogHelper.Log("主动断开socket连接");
                Instance_NotifyConnectionStateEvent(false);
                // Sends no payload: the default null argument leaves the envelope's empty
                // dictionary as data, and the command is serialized as
                // "resp.connection.disconnectnotify".
                SendResponseData<ResponseTokenModel>(Command_disconnectnotify);
                TimerHelper.Deley(100, () =>
                {
                    SocketManager.Instance.Dispose();
                });
            });
        }
        #endregion

        #region 触发消息 - 事件
        /// <summary>
        /// 连接状态通知
        /// </summary>
        private static void Instance_NotifyConnectionStateEvent(bool isConnected)
        {
            Console.WriteLine($"连接状态通知：{isConnected}");
            // LogOff also calls this directly, so listeners see false before the socket is
            // disposed.
            MessengerHelper.Send(DalviTraMsgConst.OnConnectedStateChange, isConnected);
        }

        /// <summary>
        /// 收到数据
        /// </summary>
        private static void Instance_MessageReceivedEvent(string msg)
        {
            // Messages that arrive while another page is shown are discarded, not queued, so such
            // a command is neither acknowledged nor acted on.
            if (MainWindowVM.Instance.CurrentPage != PageType.PlayPage)
            {
                return;
            }
            // Both handlers, and the MessengerHelper listeners they reach, run on the UI thread;
            // BeginInvoke returns without waiting for them.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Every message goes to both handlers. Each one parses it separately and catches
                // its own exceptions, so an unknown or malformed command is ignored.
                HandleRequestMsg(msg);
                HandleResponseMsg(msg);
            }));
        }
        #endregion

        #region 请求消息

        /// <summary>
        /// 因为ios客户端外出前后台切换时会发送多条重复数据所以采用时间戳比较
        /// </summary>
        static long lastAppcommandSendTime = 0;
        /// <summary>
        /// Runs the action only when send_time_miles differs from the stamp of the last request
        /// that passed this check, and then records the new stamp. Example: syncimage stamped 5000
        /// runs; a repeat stamped 5000 is acknowledged but skipped; nextpage stamped 5001 runs; a
        /// third syncimage stamped 5000 then runs again, because only the latest stamp is kept.
        /// Different commands sharing one stamp also count as repeats. A stamp of 0 is skipped
        /// until another stamp has been seen, because the field starts at 0.
        /// </summary>
        private static void CheckNotDeal(RequestBaseModel remoteRequest, Action action)
        {
            if (remoteRequest.base_info.send_time_miles != lastAppcommandSendTime)
            {
                lastAppcommandSendTime = remoteRequest.base_info.send_time_miles;
                action.Invoke();
            }
        }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        private static void HandleRequestMsg(string msg)
        {
            // A parse failure or a null field, such as a message without base_info, ends in the
            // catch and is only written to the console.
            try
            {
                RequestBaseModel remoteRequest = JSON.ToObject<RequestBaseModel>(msg);
                // Replace removes every occurrence of "req.", not only a leading one. For
                // "req.page.nextpage" it yields "page.nextpage", which matches Command_nextpage.
                string command = remoteRequest.base_info.command.Replace("req.", "");
                switch (command)
                {
                    case Command_syncimage://收到图片
                        // The acknowledgement is sent before the repeat check, so every delivery
                        // is answered while the action runs once. The reply reuses the stripped
                        // command, which gets "resp." when serialized.
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            RequestSyncimageModel model = JSON.ToObject<RequestSyncimageModel>(msg);
                            // An empty image_url is still logged but not broadcast.
                            if (!string.IsNullOrEmpty(model.image_url))
                            {
                                MessengerHelper.Send(DalviTraMsgConst.OnGetRemoteOperationPicture, model.image_url);
                            }
                            LogHelper.Log($"接收到图片：{model.image_url}");
                        });
                        break;
                    case Command_rewardstudent://奖励学生
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            RequestRewardStudentModel model = JSON.ToObject<RequestRewardStudentModel>(msg);
                            MessengerHelper.Send(DalviTraMsgConst.OnGetRemoteRewardStudent, model);
                            LogHelper.Log($"奖励学生：{model.sname}");
                        });
                        break;
                    case Command_addvolume://单课件模式时音量放大
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            MessengerHelper.Send(DalviTraMsgConst.OnVolumeAdd);
                        });
                        break;
                    case Command_minusvolume://单课件模式时音量缩小
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            MessengerHelper.Send(DalviTraMsgConst.OnVolumeMinus);
                        });
                        break;
                    case Command_getcurrentclass://获取当前班级
                        // Answered on every delivery without the repeat check. The class id is 0
                        // when no class is selected.
                        SendResponseData<ResponseClassModel>(command, new ResponseClassModel()
                        {
                            current_class_id = SelectClassManager.CurrentClass == null ? 0 : SelectClassManager.CurrentClass.class_id
                        });
                        break;
                    case Command_nextpage://翻页（下一页）
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            MessengerHelper.Send(DalviTraMsgConst.OnPageTurnNext);
                        });
                        break;
                    case Command_prevpage://翻页（上一页）
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            MessengerHelper.Send(DalviTraMsgConst.OnPageTurnPrev);
                        });
                        break;
                    case Command_currentpagelist://请求获取视频评分页面列表
                        // Builds the reply from the current slide's voice-evaluation shapes. Each
                        // shape's RTF is converted to plain text and trimmed, and shapes whose
                        // text ends up empty are left out. With no slide loaded the reply carries
                        // an empty list. No repeat check applies here.
                        List<ResponseVideoTextModel> responseVideos = new List<ResponseVideoTextModel>();
                        if (PrepareEditorVM.Instance.Slide != null)
                        {
                            foreach (Shape shape in PrepareEditorVM.Instance.Slide.GetVoiceEvaluationList())
                            {
                                string text = RtfHelper.RtfToString(shape.TextRange.Rtf);
                                if (text != null) text = text.Trim();
                                if (!string.IsNullOrEmpty(text))
                                {
                                    responseVideos.Add(new ResponseVideoTextModel() { id = shape.id, text = text });
                                }
                            }
                        }
                        SendResponseData(command, responseVideos);
                        break;
                    case Command_showdetailpage://语音评测：请求展示语音文字内容接口
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            RequestVideoTextShowModel model = JSON.ToObject<RequestVideoTextShowModel>(msg);
                            MessengerHelper.Send(DalviTraMsgConst.OnSetVoicePageIndex, model.id);
                        });
                        break;
                    case Command_finishoraltest://发送语音测试评分数据
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            RequestVideoTextResultModel model = JSON.ToObject<RequestVideoTextResultModel>(msg);
                            MessengerHelper.Send(DalviTraMsgConst.OnGetCoursewareEvalResult, model.yzs);
                        });
                        break;
                    case Command_closedetailpage://语音评测关闭详情页
                        SendResponseData<ResponseBaseModel>(command);
                        CheckNotDeal(remoteRequest, () =>
                        {
                            MessengerHelper.Send(DalviTraMsgConst.OnShowOrHideVoiceEvaluationPage);
                        });
                        break;
                    case Command_interrupt://收到中断命令
                        SendResponseData<ResponseBaseModel>(command);
                        break;
                    case Command_disconnectnotify://断开连接通知
                        // The peer's disconnect notice starts the same delayed sequence as a local
                        // log-off, including sending a disconnect notice back. It gets no separate
                        // acknowledgement.
                        LogOff();
                        break;
                    case Command_gettokeninfo:
                        // Without a non-empty access token the request gets no reply at all.
                        // Otherwise the token is sent after 300 ms, and heartbeats start 3 s after
                        // that send.
                        if (UserInfo.Token != null && !string.IsNullOrEmpty(UserInfo.Token.access_token))
                        {
                            TimerHelper.Deley(300, () =>
                            {
                                SendResponseData(command, new ResponseTokenModel() { token = UserInfo.Token.access_token });

                                TimerHelper.Deley(3000, () =>
                                {
                                    HeartBeatManager.Start();
                                }, "TokenCommand-StartSendHeartBeat");
                            }, "TokenCommand-SendToken");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        #endregion

        #region 回复消息
        /// <summary>
        /// 处理回复消息
        /// </summary>
        private static void HandleResponseMsg(string msg)
        {
            try
            {
                // The same message is parsed again as a response. Only "connection.finish" is
                // matched, and its case does nothing, so responses trigger no action here.
                ResponseBaseModel remoteResponse = JSON.ToObject<ResponseBaseModel>(msg);
                string command = remoteResponse.base_info.command.Replace("resp.", "");
                switch (command)
                {
                    case "connection.finish"://收到结束消息
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }


        #endregion

        #region 发送回复数据
        /// <summary>
        /// 发送回复数据封装
        /// </summary>
        public static void SendResponseData<T>(string command, T data = default(T))
        {
            // The ResponseBaseModel constructor supplies code 0, a success message and an empty
            // dictionary as data. A null data, which includes the default argument for reference
            // types, leaves that empty dictionary in place.
            ResponseBaseModel responseData = new ResponseBaseModel();
            responseData.base_info.command = command;
            responseData.base_info.send_time_miles = TimeHelper.GetTimeStamp(true);
            string json = responseData.ToJsonString(data);
            SocketManager.Instance.Send(json);
        }

        /// <summary>
        /// 发送回复数据
        /// </summary>
        public static void SendResponseData(string command)
        {
            ResponseBaseModel responseData = new ResponseBaseModel();
            responseData.base_info.command = command;
            responseData.base_info.send_time_miles = TimeHelper.GetTimeStamp(true);
            var json = responseData.ToJsonString();
            SocketManager.Instance.Send(json);
        }
        #endregion

        #region 发送请求数据
        /// <summary>
        /// 发送请求数据
        /// </summary>
        public static void SendRequestData<T>(string command, T request = null) where T : RequestBaseModel
        {
            // A null request falls back to a bare RequestBaseModel that carries only the command.
            // Otherwise the caller's object is changed in place: its command and timestamp are
            // overwritten before serialization.
            if (request == null)
            {
                SendRequestData(command);
                return;
            }
            request.base_info.command = command;
            request.base_info.send_time_miles = TimeHelper.GetTimeStamp(true);
            var json = request.ToJsonString();
            SocketManager.Instance.Send(json);
        }


        /// <summary>
        /// 发送请求数据
        /// </summary>
        public static void SendRequestData(string command)
        {
            RequestBaseModel request = new RequestBaseModel();
            request.base_info.command = command;
            request.base_info.send_time_miles = TimeHelper.GetTimeStamp(true);
            var json = request.ToJsonString();
            SocketManager.Instance.Send(json);
        }
        #endregion

    }
}
