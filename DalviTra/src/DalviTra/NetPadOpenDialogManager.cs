/*
 * A view model for a dialog that previews, creates, edits, saves and inserts a network drawing
 * pad. Show resets the dialog state, makes it visible and calls ToLoadNetPad. ToLoadNetPad waits
 * for a user pad token and then calls ToShowWeb, which sends an edit URL or a preview URL through
 * the messenger. Saving sends the current style out through the messenger, and the outcome comes
 * back through OnSaveResult. Load-finish messages arrive through the registration made in the
 * constructor. NetPadStyle, IsNew and IsEditting are shared by all of these steps and decide which
 * URL is built, and the static Instance lets other view models reach the dialog.
 */
using DalviTra.Helper;
using DalviTra.Main.Application.Prepare.ViewModel.Shapes.Detail.SubViewModel;
using System;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    /// <summary>
    /// 处理网路画板的页面加载数据
    /// </summary>
    public class NetPadOpenDialogManager : BaseVM
    {

        public NetPadOpenDialogManager()
        {
            // Each construction overwrites Instance, so static callers reach the most recently
            // constructed dialog.
            Instance = this;
            // The message data is cast directly to NePadLoadedResult, so a payload of any other
            // type throws InvalidCastException inside the handler.
            MessengerHelper.Register(this, MessengerKeys.DLG_REM_LOAD_FINISH, (msg) =>
             {
                 OnWebLoadedResult((NePadLoadedResult)msg.data);
             });
        }

        /// <summary>
        ///  画板加载的处理结果时
        /// </summary>
        /// <param name="data"></param>
        private void OnWebLoadedResult(NePadLoadedResult data)
        {
            // Load results only matter while editing; in preview mode they are dropped.
            if (!IsEditting) return;
            // Ids are compared as strings, so a new pad with id 0 matches only a result whose id
            // is "0".
            if (NetPadStyle.id.ToString() != data.id) return;
            if (data.IsSuccess)
            {
                // Only a successful load sends DLG_NEW_DATA; a failed load is ignored without a
                // message.
                MessengerHelper.Send(MessengerKeys.DLG_NEW_DATA);
            }
        }
        /// <summary>
        /// Set to true by the first successful save and not reset anywhere here; OnBack passes it
        /// to the resource dialog.
        /// </summary>
        private bool isUpdated = false;
        #region 命令
        private RelayCommand backCommand;
        private RelayCommand insertCommand;
        private RelayCommand editCommand;
        private RelayCommand saveCommand;
        private RelayCommand feedBackCommand;
        /// <summary>
        /// 返回按钮
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                // The command is created once and cached, so every binding gets the same
                // RelayCommand object.
                if (backCommand != null) return backCommand;
                else return backCommand = new RelayCommand(OnBack);
            }
        }
        /// <summary>
        /// 插入按钮
        /// </summary>
        public RelayCommand InsertCommand
        {
            get
            {
                if (insertCommand != null) return insertCommand;
                else return insertCommand = new RelayCommand(OnInsert);
            }
        }
        /// <summary>
        /// 编辑按钮
        /// </summary>
        public RelayCommand EditCommand
        {
            get
            {
                if (editCommand != null) return editCommand;
                else return editCommand = new RelayCommand(OnEdit);
            }
        }
        /// <summary>
        /// 保存画板按钮
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                if (saveCommand != null) return saveCommand;
                else return saveCommand = new RelayCommand(OnSave);
            }
        }
        public RelayCommand FeedBackCommand
        {
            get
            {
                if (feedBackCommand != null) return feedBackCommand;
                else return feedBackCommand = new RelayCommand(OnFeedBack);
            }
        }
        #endregion

        public static NetPadOpenDialogManager Instance { get; private set; }
        #region 属性

        /// <summary>
        /// Starts as an empty style rather than null, so bindings and ToShowWeb can read it before
        /// Show is called.
        /// </summary>
        private NetPadExtStyle netPadStyle = new NetPadExtStyle();
        /// <summary>
        /// 画板的数据
        /// </summary>
        public NetPadExtStyle NetPadStyle
        {
            get { return netPadStyle; }
            set
            {
                netPadStyle = value;
                RaisePropertyChanged("NetPadStyle");
            }
        }

        /// <summary>
        /// Starts Hidden; OnBack, and OnInsert after a successful insert, hide the dialog with
        /// Collapsed instead.
        /// </summary>
        private Visibility isShow = Visibility.Hidden;
        /// <summary>
        /// 打开弹框
        /// </summary>
        public Visibility IsShow
        {
            get { return isShow; }
            set
            {
                isShow = value;
                RaisePropertyChanged("IsShow");
            }
        }
        //是否是新建
        private bool isNew;
        /// <summary>
        /// 是否是新建
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        private bool isCanEdit = true;
        /// <summary>
        /// 是否能被编辑
        /// </summary>
        public bool IsCanEdit
        {
            get { return isCanEdit; }
            set
            {
                isCanEdit = value;
                RaisePropertyChanged("IsCanEdit");
            }
        }

        private bool isEditting;
        /// <summary>
        /// 是否是正在编辑
        /// </summary>
        public bool IsEditting
        {
            get { return isEditting; }
            set
            {
                isEditting = value;
                RaisePropertyChanged("IsEditting");
            }
        }

        /// <summary>
        /// 是否来自某一个图形
        /// </summary>
        private bool isFromShape;
        /// <summary>
        /// 是否来自某一个图形
        /// </summary>
        public bool IsFromShape
        {
            get { return isFromShape; }
            set
            {
                isFromShape = value;
                RaisePropertyChanged("IsFromShape");
            }
        }

        private string messageText;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string MessageText
        {
            get { return messageText; }
            set
            {
                messageText = value;
                RaisePropertyChanged("MessageText");
                // Setting the text also drives MessageIsShow: null or empty hides the message, and
                // any other text shows it.
                MessageIsShow = !string.IsNullOrEmpty(messageText);
            }
        }

        private bool messageIsShow;
        /// <summary>
        ///  信息是否显示。
        /// </summary>
        public bool MessageIsShow
        {
            get { return messageIsShow; }
            set { messageIsShow = value; RaisePropertyChanged("MessageIsShow"); }
        }
        #endregion

        #region 事件

        /// <summary>
        /// Holds only the callback from the latest Show call; it stays null when no callback was
        /// given.
        /// </summary>
        private event Action<NetPadExtStyle, bool> editFinishNotify;

        #endregion


        /// <summary>
        /// 展示
        /// </summary>
        /// <param name="style"></param>
        /// <param name="isFromShape">是否来自某一个图形</param>
        /// <param name="callback"></param>
        public void Show(NetPadExtStyle style, bool isFromShape = false, Action<NetPadExtStyle, bool> callback = null)
        {
            // Each Show replaces the previous callback, so a dialog opened earlier no longer gets
            // notified.
            editFinishNotify = callback;
            IsFromShape = isFromShape;
            MessageText = string.Empty;
            IsCanEdit = true;
            // A null style means a new pad: a fresh style is created and the dialog starts in
            // editing mode. A given style opens in preview mode.
            if (style == null)
            {
                NetPadStyle = new NetPadExtStyle();
                IsEditting = IsNew = true;
            }
            else
            {
                NetPadStyle = style;
                IsEditting = IsNew = false;
                // The comparison ignores case, so a jurisdiction of "Read-Only" lowercases to
                // "read-only" and disables editing.
                IsCanEdit = !NetPadStyle.jurisdiction.ToLower().Equals("read-only");
            }
            // The dialog becomes visible before the pad loads, because loading only finishes in
            // the asynchronous token callback.
            IsShow = Visibility.Visible;
            ToLoadNetPad();
        }

        #region 命令

        /// <summary>
        /// 返回
        /// </summary>
        private void OnBack()
        {
            //每次返回都要清空画板
            MessengerHelper.Send(MessengerKeys.DLG_RETURN);
            // Tells the resource dialog whether any save succeeded during this session.
            NetPadResourceDialogVM.Instance.Show(isUpdated);//画板是否被编辑过，是否被保存过
            IsNew = false;
            IsEditting = false;
            IsShow = Visibility.Collapsed;
        }

        /// <summary>
        /// 保存画板结果
        /// </summary>
        /// <param name="res"></param>
        internal void OnSaveResult(bool res, string info)
        {
            if (res)
            {
                isUpdated = true;
                var savedStyle = fastJSON.JSON.ToObject<NetPadExtStyle>(info);
                MessengerHelper.Send(MessengerKeys.DLG_RETURN);
                // If the JSON fails to parse or has id 0, only DLG_RETURN and isUpdated take
                // effect, and no message is shown.
                if (savedStyle != null && savedStyle.id != 0)
                {
                    // A light clone is stored, and thumbnail_url is held in url and cleared so the
                    // delayed step below can restore it.
                    NetPadStyle = CloneUtil.LightClone<NetPadExtStyle>(savedStyle);
                    string url = savedStyle.thumbnail_url;
                    NetPadStyle.thumbnail_url = null;
                    // When the dialog was opened from a shape, the new thumbnail is downloaded.
                    // Only a successful download restores the URL and local path and passes a
                    // clone to the callback with true; on failure the callback is not invoked.
                    if (IsFromShape)
                    {
                        NetPadStyle.thumbnail_local_path = string.Empty;
                        HttpDownloadHelper.DownloadFileToPresentation(url, (name, ifSuccess) =>
                        {
                            if (ifSuccess)
                            {
                                NetPadStyle.thumbnail_url = url;
                                NetPadStyle.thumbnail_local_path = name;
                                editFinishNotify?.Invoke(CloneUtil.LightClone<NetPadExtStyle>(NetPadStyle), true);
                            }
                        }, null, string.Empty, true, "");
                    }
                    MessageText = "保存成功";
                    // After 2000 ms the URL is restored. A pad opened from a shape closes the
                    // dialog. Otherwise the dialog stays open and, because IsEditting is now
                    // false, ToShowWeb sends the preview URL.
                    TimerHelper.Deley(2000, () =>
                    {
                        NetPadStyle.thumbnail_url = url;
                        IsShow = IsFromShape ? Visibility.Collapsed : Visibility.Visible;
                        IsNew = false;
                        IsEditting = false;
                        if (!IsFromShape)
                            ToShowWeb();
                    });

                }
            }
            else
            {
                // A failed save keeps the editing state, so the user can try again.
                MessageText = "保存失败";

            }
        }
        private void OnInsert()
        {
            // Only a saved pad with a nonzero id can be inserted. Its thumbnail is downloaded
            // first, and the shape is added and the dialog closed only if the download succeeds.
            if (NetPadStyle != null && NetPadStyle.id != 0)
            {
                HttpDownloadHelper.DownloadFileToPresentation(NetPadStyle.thumbnail_url, (name, ifSuccess) =>
                 {
                     if (ifSuccess)
                     {
                         NetPadStyle.thumbnail_local_path = name;
                         PrepareEditorVM.Instance.AddNewShape(ShapeFactory.GetNetPadShape(NetPadStyle));
                         IsShow = Visibility.Collapsed;
                     }
                 }, null, "", false, "");
            }
        }
        /// <summary>
        ///  编辑画板
        /// </summary>
        private void OnEdit()
        {
            // IsEditting must be set before loading, because ToShowWeb reads it to choose the edit
            // URL over the preview URL.
            IsEditting = true;
            ToLoadNetPad();
        }

        /// <summary>
        ///  加载网络画板并展示
        /// </summary>
        private void ToLoadNetPad()
        {
            //获取网络画板令牌
            UserDataUpdataManager.GetNetPadCode(() =>
            {
                try
                {
                    // Without a token no URL is sent, and the message text explains the failure.
                    if (string.IsNullOrEmpty(GlobalConfig.NetPadCode))
                    {
                        MessageText = "获取用户画板令牌失败，无法获取画板数据";
                        return;
                    }
                    ToShowWeb();
                }
                catch (System.Exception ex)
                {
                    // Exceptions from the token callback are logged and not rethrown, so the
                    // dialog stays open.
                    LogHelper.Log(ex);
                }
            });
        }

        private void ToShowWeb()
        {
            // This reads the backing field. A new pad is reset to id 0 with default heading,
            // summary and "shared" jurisdiction, so its URL is built with "0".
            if (isNew)   //新建画板的地址
            {
                netPadStyle.id = 0;
                netPadStyle.heading = "新建画板";
                netPadStyle.summary = netPadStyle.heading;
                netPadStyle.jurisdiction = "shared";
            }
            if (IsEditting)
            {
                // In editing mode the pad is loaded through DLG_REM_LOAD_URL, and the method
                // returns so no preview URL is sent.
                MessengerHelper.Send(MessengerKeys.DLG_REM_LOAD_URL, HttpParam.GetLocalNetPadURL(NetPadStyle.id.ToString(), IsEditting));
                return;
            }
            // Otherwise the same helper, given IsEditting false, builds the URL, and it is sent as
            // a preview.
            MessengerHelper.Send(MessengerKeys.DLG_REM_PREV_URL, HttpParam.GetLocalNetPadURL(NetPadStyle.id.ToString(), IsEditting));
        }



        /// <summary>
        /// 保存数据
        /// </summary>
        private void OnSave()
        {
            // Sends the current style out. The save outcome is reported back through the internal
            // OnSaveResult.
            MessengerHelper.Send(MessengerKeys.DLG_REM_INFO, netPadStyle);
        }

        /// <summary>
        /// 反馈
        /// </summary>
        private void OnFeedBack()
        {
            // Opens the feedback view through its static instance; this dialog's state does not
            // change.
            NetPadFeedBackViewModel.Instance.SetShow(true);
        }
        #endregion
    }
}
