/*
 * Drives a dialog that lets the user browse canvas templates, either from their own saved list or
 * by picking a leaf in a category tree filtered by school grade, and then insert, open, create or
 * delete one. Opening the dialog first merges a per-user JSON cache into the list, then fetches an
 * access code, the category tree and the user's own list in that order. Results from the two HTTP
 * lists arrive asynchronously, so each callback checks CurrentCategory and IsMyNetPad and drops
 * data when the user has switched views since the request. Paging, loading text and retry state
 * are shared fields that the property setters reset or reload, so changing PageNo, CurrentCategory
 * or IsMyNetPad can trigger a request.
 */
using fastJSON;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DalviTra.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 画板素材对话框的VM层
    /// </summary>
    public class NetPadResourceDialogVM : BaseVM
    {
        /// <summary>
        /// 最后一次点击毫秒时间
        /// </summary>
        private long lastClickTime = 0;
        /// <summary>
        /// 画板数据缓存Key
        /// </summary>
        private const string DBNETPADKEY = "MyNetPad-";

        /// <summary>
        /// Number of templates asked for per page; every list request passes it as the page size.
        /// </summary>
        private const int PAGESIZE = 10;

        /// <summary>
        /// 关闭所有弹窗的消息id
        /// </summary>
        private const ushort CLOSE_ALL_DIALOG = 5;

        /// <summary>
        /// Sets the static Instance to the newest VM and creates the collections before hooking
        /// CollectionChanged, because the handler reads NetPadExtsList; it also subscribes to the
        /// close-all-dialogs message handled in ProcessEvent.
        /// </summary>
        public NetPadResourceDialogVM()
        {
            // Each construction overwrites Instance, so the static accessor points to whichever VM
            // was built last.
            Instance = this;
            NetPadExtsList = new ObservableCollection<NetPadExtStyle>();
            CategoryTreeList = new List<NetPadCategory>();
            GradeList = new List<ComboxItemModel>();

            // The handler is attached only to this first collection; the list is later filled and
            // cleared in place rather than replaced, so IsShowNetPadList follows its count.
            this.NetPadExtsList.CollectionChanged += NetPadExtsList_CollectionChanged;

            Register(new List<ushort>() {
                   CLOSE_ALL_DIALOG
                });
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <param name="isNeedUpdate"></param>
        public void Show(bool isNeedUpdate = true)
        {
            // With isNeedUpdate false the dialog only becomes visible and keeps its current list,
            // mode and page.
            IsShow = Visibility.Visible;
            if (isNeedUpdate)
            {
                // IsMyNetPad is set to true before LoadData so that InitDataByDB merges the cache
                // into the list instead of clearing it first; setting it also resets the page
                // fields when the value changes.
                IsMyNetPad = true;
                // Clearing the category makes any category response still in flight discard its
                // data and fall back to "my" mode.
                CurrentCategory = null;
                LoadData();
            }
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);

            switch (msg.msgId)
            {
                case CLOSE_ALL_DIALOG:
                    // On the close-all message only the list is emptied; visibility and mode are
                    // left as they are.
                    NetPadExtsList?.Clear();
                    break;
            }
        }

        /// <summary>
        /// 从数据库读取画板数据
        /// </summary>
        private void InitDataByDB()
        {
            try
            {
                // The key includes the current user's id, so each user reads only their own cached
                // list.
                string data = ConfigCommand.Instance.Get(DBNetPadKey);
                // A missing or empty cache leaves the list untouched.
                if (data == null || string.IsNullOrEmpty(data) == true)
                {
                    return;
                }

                List<NetPadExtStyle> temp = JSON.ToObject<List<NetPadExtStyle>>(data);
                if (temp?.Count > 0)
                {
                    // In category mode the list holds category results, so it is cleared before
                    // the cache replaces it; in "my" mode cached items are merged into what is
                    // already shown.
                    if (IsMyNetPad == false)
                    {
                        NetPadExtsList.Clear();
                    }

                    foreach (var item in temp)
                    {
                        // Items already present by id are skipped, so calling this twice (as Show
                        // then OnMyNetpad does) adds no duplicates.
                        if (NetPadExtsList.Any(p => p.id == item.id) == false)
                        {
                            // A light clone is added, so the shown item is a separate object from
                            // the one deserialized from the cache.
                            NetPadExtsList.Add(CloneUtil.LightClone(item));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(e);
            }
        }

        /// <summary>
        /// 把数据缓存到数据库中
        /// </summary>
        private void SaveDataToDB()
        {
            // Serialisation and the write run through AsynHelper, and the list is read when the
            // work runs; errors are logged and not shown to the user.
            AsynHelper.AsynDo(() =>
            {
                try
                {
                    string data = JSON.ToJSON(NetPadExtsList);
                    // An empty serialisation is not written, so a previously stored cache is kept
                    // in that case.
                    if (string.IsNullOrEmpty(data) == false)
                    {
                        ConfigCommand.Instance.Set<string>(DBNetPadKey, data);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log(e);
                }
            });
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The cache is loaded synchronously first so saved templates show before any network
            // reply.
            InitDataByDB();

            //先获取画板令牌再去获取数据
            UserDataUpdataManager.GetNetPadCode(() =>
            {
                try
                {
                    // Without an access code, neither categories nor the user's list are
                    // requested, and the message is shown to the user.
                    if (string.IsNullOrEmpty(GlobalConfig.NetPadCode))
                    {
                        MessageText = "获取用户画板令牌失败，无法获取画板数据";
                        return;
                    }

                    // Categories are requested before switching to "my" view; both requests run in
                    // parallel because each only starts an HTTP call.
                    LoadNetPadCategoryData();
                    OnMyNetpad();
                }
                catch (Exception e)
                {
                    LogHelper.Log(e);
                }
            });
        }

        /// <summary>
        /// 画板令牌失效时
        /// </summary>
        /// <param name="strData"></param>
        private void CodePastDue(string strData)
        {
            // Only a response body containing the marker text "错误code" counts as an expired code;
            // it then requests a new code and tells the user to reopen the dialog rather than
            // retrying the failed request.
            if(!string.IsNullOrEmpty(strData) && strData.Contains("错误code"))
            {
                TipManager.Tips("画板令牌已过期,正在重新获取，请稍等");
                UserDataUpdataManager.GetNetPadCode(() =>
                {
                    TipManager.Tips("画板令牌已更新,请重新打开画板");
                });
            }
        }

        /// <summary>
        /// 获取我的画板资源
        /// </summary>
        private void LoadMyNetPadResource()
        {
            // Sets the loading text and hides retry before the request, so the pager is hidden
            // while it runs.
            SetLoadString();
            HttpHelper.Get(HttpParam.GetMyNetPadURL(PageSize, PageNo), false,
                (st, model) =>
                {
                    try
                    {
                        var responseData = model.GetData<RootNetPadData>();
                        // A response without a data array is ignored silently, leaving the loading
                        // text in place.
                        if (responseData!=null && responseData.response.content.data!=null)
                        {
                            //如果分类是空的，说明当前选项是网络的，所以不做网络请求
                            if (CurrentCategory != null || IsMyNetPad == false)
                            {
                                //这里是因为：当返回结果的时候，用户就点击了其他的，所以导致不用数据
                                return;
                            }

                            // A fresh page replaces the whole list, so paging shows one page at a
                            // time.
                            NetPadExtsList.Clear();
                            // last_page from the server drives TotalPage, and through it whether
                            // the pager shows.
                            TotalPage = responseData.response.content.last_page;

                            foreach (var item in responseData.response.content.data)
                            {
                                NetPadExtsList.Add(item);
                            }

                            // Only "my" results are written to the cache; category results never
                            // are.
                            SaveDataToDB();

                            SetLoadFinishString();
                        }
                    }
                    catch (Exception e)
                    {
                        // Parse errors clear the list and let CodePastDue check whether the body
                        // is an expired-code reply.
                        SetLoadFailString();

                        NetPadExtsList?.Clear();
                        CodePastDue(model.data as string);
                        LogHelper.Log(e);
                    }
                },
                (msg, response) =>
                {
                    // The failure text and retry button are set even when the response is stale,
                    // since they are shared by both views.
                    SetLoadFailString();

                    //如果分类是空的，说明当前选项是网络的，所以不做网络请求
                    if (CurrentCategory != null || IsMyNetPad == false)
                    {
                        //这里是因为：当返回结果的时候，用户就点击了其他的，所以导致不用数据
                        return;
                    }

                    // The server's message is only shown when the user is still on "my" view.
                    MessageText = msg;
                    NetPadExtsList?.Clear();
                });
        }

        /// <summary>
        /// 重置树的目前状态
        /// </summary>
        /// <param name="categoryList"></param>
        private void ResetTreeState(List<NetPadCategory> categoryList)
        {
            // Clears IsSelected depth-first through every level of the tree; null or empty lists
            // are skipped.
            if (categoryList?.Count>0)
            {
                foreach (var item in categoryList)
                {
                    item.IsSelected = false;
                    if (item.childrens?.Count>0)
                    {
                        ResetTreeState(item.childrens);
                    }
                }
            }
        }

        /// <summary>
        /// 加载画板资源分类数据
        /// </summary>
        private void LoadNetPadCategoryData()
        {
            // The category tree is fetched only once: if a root with children and a grade list
            // already exist, nothing is requested.
            if (NepadCategoryRoot?.childrens.Count > 0)
            {
                if (GradeList?.Count > 0)
                {
                    return;
                }
            }


            HttpRquestHelper.Get(HttpParam.GetNetPadResource(),
                response =>
                {
                    try 
                    {
                        // The body is parsed here rather than through GetData; a parse error is
                        // reported through CodePastDue.
                        var result = fastJSON.JSON.ToObject<RootNetPadCategory>(response.Data);
                        if (result != null)
                        {
                            if (result.response?.content?.Count > 0)
                            {
                                try
                                {
                                    // Only the first content entry is used as the tree root; its
                                    // children become the grade choices.
                                    NepadCategoryRoot = result.response?.content[0];

                                    if (NepadCategoryRoot?.childrens?.Count > 0)
                                    {
                                        var tempList = NepadCategoryRoot?.childrens?.Select(p =>
                                        {
                                            return new ComboxItemModel()
                                            {
                                                Id = p.id,
                                                Name = p.name
                                            };
                                        }).ToList();

                                        // The existing grade list is cleared and refilled in
                                        // place.
                                        GradeList.Clear();
                                        //重新按照：小学、初中、其他排序
                                        for (int i = 0; i < tempList.Count; i++)
                                        {
                                            // The loop moves "小学" to the front and puts "初中" right
                                            // after it, while other grades keep their server order
                                            // at the end. Server order [其他, 初中, 小学] gives [其他],
                                            // then 初中 goes to index -1+1=0 since 小学 is not there
                                            // yet: [初中, 其他], then 小学 to 0: [小学, 初中, 其他].
                                            if (tempList[i].Name.Equals("小学"))
                                            {
                                                GradeList.Insert(0, tempList[i]);
                                            }
                                            else if (tempList[i].Name.Equals("初中"))
                                            {
                                                //由于小学是已经插进list中的
                                                var model = GradeList.FirstOrDefault(p => p.Name.Equals("小学"));
                                                // If 小学 has not been added yet, model is null and
                                                // IndexOf returns -1, so 初中 is inserted at index 0.
                                                int index = GradeList.IndexOf(model);

                                                GradeList.Insert(index + 1, tempList[i]);
                                            }
                                            else
                                            {
                                                GradeList.Add(tempList[i]);
                                            }
                                        }

                                        // Choosing the first grade runs the CurrentGradeModel
                                        // setter, which builds CategoryTreeList for that grade.
                                        CurrentGradeModel = GradeList[0];
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Log(ex.Message);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any outer failure passes the raw body to CodePastDue for the
                        // expired-code check.
                        CodePastDue(response.Data);
                        Console.WriteLine(ex.Message);
                    }
                }, null);
        }

        /// <summary>
        /// 通过画板资源分类id获取模板资源数据
        /// </summary>
        /// <param name="id"></param>
        private void LoadNetPadResourceByCategoryId(string id)
        {
            // Category requests use the same loading and retry texts as "my" requests.
            SetLoadString();
            HttpHelper.Get(HttpParam.GetNetPadCategoryURL(id, PageSize, PageNo), false,
                (st, model) =>
                {
                    try
                    {
                        var responseData = model.GetData<RootNetPadData>();
                        if (responseData != null && responseData.response.content.data!=null)
                        {
                            //如果分类是空的，说明当前选项是网络的，所以不做网络请求
                            if (CurrentCategory == null)
                            {
                                // A null category means the user went back to "my" view meanwhile,
                                // so the reply is dropped and the mode is set back to "my".
                                IsMyNetPad = true;
                                return;
                            }

                            // Setting the mode to false resets totalPage and pageNo only on an
                            // actual change, which happens on the first category reply after "my"
                            // view.
                            IsMyNetPad = false;
                            NetPadExtsList.Clear();
                            TotalPage = responseData.response.content.last_page;
                            foreach (var item in responseData.response.content.data)
                            {
                                NetPadExtsList.Add(item);
                            }

                            // Category results end loading like "my" results but are not saved
                            // with SaveDataToDB.
                            SetLoadFinishString();
                        }
                    }
                    catch (Exception e)
                    {
                        SetLoadFailString();
                        NetPadExtsList?.Clear();
                        LogHelper.Log(e);
                        // A parse failure clears the list and checks the body for an expired-code
                        // reply.
                        CodePastDue(model.data as string);
                    }
                },
                (msg, res) =>
                {
                    SetLoadFailString();

                    //如果分类是空的，说明当前选项是网络的，所以不做网络请求
                    if (CurrentCategory == null)
                    {
                        // As in the success path, a response that arrives after returning to "my"
                        // view only restores the mode.
                        IsMyNetPad = true;
                        return;
                    }

                    MessageText = msg;
                    NetPadExtsList.Clear();
                });
        }

        /// <summary>
        /// 重新加载当前类型的数据
        /// </summary>
        private void OnRetry()
        {
            // Retry also requests the category tree, which returns at once if it is already
            // loaded.
            LoadNetPadCategoryData();
            if(IsMyNetPad == true)
            {
                LoadMyNetPadResource();
                return;
            }

            // Category mode retries the current category's current page, so currentCategory must
            // be set here.
            LoadNetPadResourceByCategoryId(currentCategory.id);
        }

        private void SetLoadString()
        {
            // A non-empty MsgText makes IsLoading true and hides the pager.
            MsgText = "加载中...";
            IsShowRetry = false;
        }
        private void SetLoadFailString()
        {
            // The failure text is non-empty too, so IsLoading stays true and the pager stays
            // hidden until a load succeeds; the retry button is shown instead.
            MsgText = "加载失败，请检查网络后";
            IsShowRetry = true;
        }
        private void SetLoadFinishString()
        {
            // A null text ends loading, so IsShowPage depends only on TotalPage.
            MsgText = null;
            IsShowRetry = false;
        }

        /// <summary>
        /// 画板列表变化时，更新列表是否展示
        /// </summary>
        private void NetPadExtsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove or clear, so the list panel hides whenever the collection
            // becomes empty.
            IsShowNetPadList = NetPadExtsList?.Count > 0;
        }

        /// <summary>
        /// Index of the item from the last single click, used with lastClickTime to detect a double
        /// click; -1 means no pending click.
        /// </summary>
        private int lastIndex=-1;
        /// <summary>
        /// Pages are numbered from 1; the setters that change mode or category write this field
        /// directly so that the PageNo setter, which would start a request, is not run.
        /// </summary>
        private int pageNo = 1;
        /// <summary>
        /// 当前选中的画板资源分类
        /// </summary>
        public NetPadCategory CurrentCategory
        {
            get { return currentCategory; }
            set
            {
                // Only a change is handled, so clicking the same category again does not reload
                // it.
                if (currentCategory != value)
                {
                    currentCategory = value;
                    //在这里进行调用，防止中间多调几次
                    if(currentCategory != null)
                    {
                        // Only leaf categories load templates; selecting a branch just stores it
                        // as current.
                        if(currentCategory.childrens ==null || currentCategory.childrens.Count == 0)
                        {
                            // The page fields are reset directly, without notification, so the
                            // load below asks for page 1 and does not trigger a second request
                            // through PageNo.
                            totalPage = 0;
                            pageNo = 1;

                            CurrentTitle = currentCategory.name;
                            LoadNetPadResourceByCategoryId(currentCategory.id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中的画板模板列表
        /// </summary>
        public ObservableCollection<NetPadExtStyle> NetPadExtsList
        {
            get { return netPadExtsList; }
            set
            {
                // Replacing the collection raises a change but does not move the CollectionChanged
                // handler from the constructor to the new list.
                if (netPadExtsList!=value)
                {
                    netPadExtsList = value;
                    RaisePropertyChanged(() => NetPadExtsList);
                }
            }
        }

        /// <summary>
        /// 画板资源分类列表
        /// </summary>
        public NetPadCategory NepadCategoryRoot { get; private set; }

        /// <summary>
        /// 画板资源树分类列表
        /// </summary>
        public List<NetPadCategory> CategoryTreeList
        {
            // The tree list is replaced whole when the grade changes; nodes are not edited in
            // place.
            get { return categoryTreeList; }
            set
            {
                if (categoryTreeList!=value)
                {
                    categoryTreeList = value;
                    RaisePropertyChanged(() => CategoryTreeList);
                }
            }
        }

        /// <summary>
        /// 当前选中的画板模板
        /// </summary>
        public int SelectedNetPadIndex 
        {
            get { return selectedNetPadIndex; }
            set 
            {
                // -1 is the starting value and stands for no selection; OnDeleteEvent and
                // OnSingelClick write the index found from an item id.
                if (selectedNetPadIndex != value)
                {
                    selectedNetPadIndex = value;
                    RaisePropertyChanged(() => SelectedNetPadIndex);
                }
            }
        }

        /// <summary>
        /// 级别列表
        /// </summary>
        public List<ComboxItemModel> GradeList 
        {
            // Items are added and removed in place by LoadNetPadCategoryData, which raises no
            // change for this List.
            get { return gradeList; }
            set 
            {
                if (gradeList!=value)
                {
                    gradeList = value;
                    RaisePropertyChanged(() => GradeList);
                }
            }
        }

        /// <summary>
        /// 当前级别选择值
        /// </summary>
        public ComboxItemModel CurrentGradeModel 
        {
            get { return currentGradeModel; }
            set 
            {
                // Picking a grade rebuilds the tree from the root held in NepadCategoryRoot; no
                // request is made.
                if (currentGradeModel!=value)
                {
                    currentGradeModel = value;
                    RaisePropertyChanged(() => CurrentGradeModel);

                    // The grade is matched to a root child by id; if none matches, the tree is
                    // left as it is.
                    var model = NepadCategoryRoot?.childrens?.FirstOrDefault(p => p.id == currentGradeModel.Id);
                    if (model != null)
                    {
                        if (model?.childrens?.Count > 0)
                        {
                            // The tree shown is the children of the grade's first child, not the
                            // grade's direct children.
                            CategoryTreeList = model.childrens?[0].childrens;
                            CategoryTreeList.ForEach(p =>
                            {
                                // Every top-level node of the new tree is marked as a root.
                                p.is_root = true;
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除弹窗是否展示
        /// </summary>
        public bool DeleteIsShow 
        {
            get { return deleteIsShow; }
            set 
            {
                // Set to true by OnDeleteEvent to ask for confirmation and back to false after a
                // successful delete.
                deleteIsShow = value;
                RaisePropertyChanged(() => DeleteIsShow);
            }
        }
        /// <summary>
        /// 删除画板确认
        /// </summary>
        public bool? DeleteIsOk 
        {
            get { return deleteIsOk; }
            set 
            {
                // Delete runs only when the value changes to true, so setting true twice in a row
                // without another value between deletes once.
                if (deleteIsOk != value)
                {
                    deleteIsOk = value;
                    RaisePropertyChanged(() => DeleteIsOk);
                    // The value is read with .Value, so this branch expects a non-null value.
                    if (deleteIsOk.Value == true)
                    {
                        ToDeleteNetPad();
                    }
                }
            }
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string MessageText 
        {
            get { return messageText; }
            set 
            {
                // Any non-empty text also turns the message display on, and null or empty turns it
                // off.
                messageText = value;
                RaisePropertyChanged(() => MessageText);
                MessageIsShow = !string.IsNullOrEmpty(messageText);
            }
        }

        /// <summary>
        /// 消息提示是否显示
        /// </summary>
        public bool MessageIsShow
        {
            get { return messageIsShow; }
            set
            {
                messageIsShow = value;
                RaisePropertyChanged(() => MessageIsShow);
            }
        }

        /// <summary>
        /// 窗体是否显示
        /// </summary>
        public Visibility IsShow 
        {
            get { return isShow; }
            set 
            {
                // Raised on every assignment; Show, NewAddNetPadBtnEvent, OnOpen and a successful
                // insert switch it.
                isShow = value;
                RaisePropertyChanged(() => IsShow);
            }
        }

        /// <summary>
        /// 是否展示画板列表
        /// </summary>
        public bool IsShowNetPadList 
        {
            get { return isShowNetPadList; }
            set 
            {
                // Kept in step with the list count by NetPadExtsList_CollectionChanged.
                isShowNetPadList = value;
                RaisePropertyChanged(() => IsShowNetPadList);
            }
        }

        /// <summary>
        /// 是否是我的画板
        /// </summary>
        public bool IsMyNetPad
        {
            get { return isMyNetPad; }
            set
            {
                // Only a real change resets paging; setting the same mode again keeps the current
                // page.
                if (isMyNetPad!=value)
                {
                    isMyNetPad = value;
                    RaisePropertyChanged(() => IsMyNetPad);

                    // The fields are written directly so no load is triggered; the caller starts
                    // the next request itself.
                    totalPage = 0;
                    pageNo = 1;
                }
            }
        }

        /// <summary>
        /// 当前标题
        /// </summary>
        public string CurrentTitle
        {
            get { return currentTitle; }
            set
            {
                if (currentTitle!=value)
                {
                    currentTitle = value;
                    RaisePropertyChanged(() => CurrentTitle);
                }
            }
        }

        /// <summary>
        /// 一共多少页
        /// </summary>
        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                // Also raises IsShowPage, whose value depends on the total.
                if (totalPage!=value)
                {
                    totalPage = value;
                    RaisePropertyChanged(() => TotalPage);
                    RaisePropertyChanged(() => IsShowPage);
                }
            }
        }

        /// <summary>
        /// 当前页数
        /// </summary>
        public int PageNo
        {
            get { return pageNo; }
            set
            {
                if (pageNo!=value)
                {
                    // Each page change starts a request for that page in the current mode;
                    // category mode reads currentCategory.id, so a category must be set there.
                    pageNo = value;
                    RaisePropertyChanged(() => PageNo);
                    if (IsMyNetPad == true)
                    {
                        LoadMyNetPadResource();
                    }
                    else
                    {
                        LoadNetPadResourceByCategoryId(currentCategory.id);
                    }
                }
            }
        }

        /// <summary>
        /// 页码大小
        /// </summary>
        public int PageSize { get { return PAGESIZE; } }

        /// <summary>
        /// 本地数据库量缓存数据Key
        /// </summary>
        public string DBNetPadKey => string.Format("{0}{1}", DBNETPADKEY,UserInfo.User.user_id);

        /// <summary>
        /// 提示文字内容
        /// </summary>
        public string MsgText
        {
            get { return msgText; }
            set
            {
                // IsLoading and IsShowPage are computed from this text, so both are raised with
                // it.
                if (msgText!=value)
                {
                    msgText = value;
                    RaisePropertyChanged(() => MsgText);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => IsShowPage);
                }
            }
        }

        /// <summary>
        /// 该弹窗是否正在加载数据
        /// </summary>
        public bool IsLoading { get => (string.IsNullOrEmpty(MsgText) == false); }

        /// <summary>
        /// 是否显示重试
        /// </summary>
        public bool IsShowRetry 
        {
            get { return isShowRetry; }
            set 
            {
                if (isShowRetry!=value)
                {
                    isShowRetry = value;
                    RaisePropertyChanged(() => IsShowRetry);
                }
            }
        }

        /// <summary>
        /// 当前是否有翻页按钮
        /// </summary>
        public bool IsShowPage { get { return IsLoading == false && TotalPage > 1; } }

        #region 属性变量
        /// <summary>
        /// Static reference to the last constructed VM, for code that reaches the dialog without
        /// holding it.
        /// </summary>
        private static NetPadResourceDialogVM m_instance;
        public static NetPadResourceDialogVM Instance
        {
            get { return m_instance; }
            private set { m_instance = value; }
        }
        /// <summary>
        /// Starts hidden; Show makes it visible.
        /// </summary>
        private Visibility isShow = Visibility.Hidden;
        private NetPadCategory currentCategory;
        private ObservableCollection<NetPadExtStyle> netPadExtsList;
        private List<NetPadCategory> categoryTreeList;
        /// <summary>
        /// -1 until an item is chosen.
        /// </summary>
        private int selectedNetPadIndex=-1;
        private List<ComboxItemModel> gradeList;
        private ComboxItemModel currentGradeModel;

        private bool deleteIsShow;
        /// <summary>
        /// Nullable so it can start unset; only a change to true starts a delete.
        /// </summary>
        private bool? deleteIsOk;

        private string messageText;
        private bool messageIsShow;
        private bool isShowNetPadList;
        private bool isMyNetPad;//是否是我的画板

        private string currentTitle;
        private int totalPage;
        private string msgText;
        private bool isShowRetry;
        #endregion

        #region 绑定事件
        /// <summary>
        /// 新建画板按钮的触发事件
        /// </summary>
        private RelayCommand newAddCommand;
        public RelayCommand NewAddCommand
        {
            get
            {
                if (newAddCommand == null)
                {
                    // Commands are created on first read and then reused.
                    newAddCommand = new RelayCommand((NewAddNetPadBtnEvent));
                }
                return newAddCommand;
            }
        }

        /// <summary>
        /// 插入画板按钮的触发事件
        /// </summary>
        private RelayCommand<int> insertCommand;
        public RelayCommand<int> InsertCommand
        {
            get
            {
                if (insertCommand == null)
                {
                    // The command parameter is the template id, not a list index.
                    insertCommand = new RelayCommand<int>((id) => InsertNetPadBtnEvent(id));
                }
                return insertCommand;
            }
        }

        /// <summary>
        /// 删除回调函数
        /// </summary>
        private RelayCommand<int> onDeleteComand;
        public RelayCommand<int> OnDeleteCommand
        {
            get
            {
                if (onDeleteComand == null)
                {
                    // Takes a template id; the confirmation flow uses the index found from it.
                    onDeleteComand = new RelayCommand<int>((id) => OnDeleteEvent(id));
                }
                return onDeleteComand;
            }
        }

        /// <summary>
        /// 画板单击命令
        /// </summary>
        private RelayCommand singleClickCommand;
        public RelayCommand SingleClickCommand
        {
            get
            {
                if (singleClickCommand == null)
                {
                    // Takes no parameter and works on SelectedNetPadIndex, which the view is
                    // expected to set before the click.
                    singleClickCommand = new RelayCommand((OnSingelClick));
                }
                return singleClickCommand;
            }
        }

        /// <summary>
        /// 点击树的item事件
        /// </summary>
        private RelayCommand<object> clickTreeItemCommand;
        public RelayCommand<object> ClickTreeItemCommand
        {
            get
            {
                if (clickTreeItemCommand == null)
                {
                    // The parameter is tested with as, so anything that is not a NetPadCategory is
                    // ignored.
                    clickTreeItemCommand = new RelayCommand<object>(OnClickTreeItem);
                }
                return clickTreeItemCommand;
            }
        }

        /// <summary>
        /// 我的画板单击事件
        /// </summary>
        private RelayCommand myNetpadCommand;
        public RelayCommand MyNetpadCommand
        {
            get
            {
                if (myNetpadCommand == null)
                {
                    myNetpadCommand = new RelayCommand((OnMyNetpad));
                }
                return myNetpadCommand;
            }
        }

        /// <summary>
        /// 重新加载当前类型的数据
        /// </summary>
        private RelayCommand retryCommand;
        public RelayCommand RetryCommand
        {
            get
            {
                if (retryCommand==null)
                {
                    // Retry reuses the current mode, page and category.
                    retryCommand = new RelayCommand(OnRetry);
                }
                return retryCommand;
            }
        }

        #endregion

        #region 点击事件
        /// <summary>
        /// 通过画板id找到树控件中对应的model
        /// </summary>
        /// <param name="list"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private NetPadCategory findItemById(List<NetPadCategory> list, string id)
        {
            // Searches each level before going deeper into the children of that level's nodes in
            // order, and returns the first match or null when nothing matches or the list is null
            // or empty.
            if (list == null || list.Count == 0) return null;
            NetPadCategory model = list.FirstOrDefault(p => p.id == id);
            if (model == null)
            {
                foreach (NetPadCategory item in list)
                {
                    if (item.childrens?.Count > 0)
                    {
                        model = findItemById(item.childrens, id);
                        if (model != null)
                            break;
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// 新增画板的点击事件
        /// </summary>
        private void NewAddNetPadBtnEvent()
        {
            // Acts only while the dialog is visible, so a second click after hiding does nothing;
            // the editor dialog opens with no template.
            if (IsShow == Visibility.Visible)
            {
                IsShow = Visibility.Collapsed;
                NetPadOpenDialogManager.Instance.Show(null, false,null);
            }
        }
        /// <summary>
        /// 插入按钮的点击事件
        /// </summary>
        private void InsertNetPadBtnEvent(int id)
        {
            try
            {
                // The id is mapped to an item and its index so the insert also updates the
                // selection.
                var selectedModel = NetPadExtsList.FirstOrDefault(p => p.id == id);
                if (selectedModel != null)
                {
                    SelectedNetPadIndex = NetPadExtsList.IndexOf(selectedModel);
                }

                if (selectedModel != null)
                {
                    //先把文件下载到user/presentation文件下
                    HttpDownloadHelper.DownloadFileToPresentation(selectedModel.thumbnail_url, (name, ifSuccess) =>
                    {
                        if (ifSuccess)
                        {
                            //因为这个服务器请求的图片地址有问题
                            selectedModel.thumbnail_local_path = name;
                            PrepareEditorVM.Instance.AddNewShape(ShapeFactory.GetNetPadShape(selectedModel));
                            // The dialog hides only after the shape has been added.
                            IsShow = Visibility.Collapsed;
                        }
                    });
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        private void OnDeleteEvent(int id)
        {
            // If the id is not in the list, model is null, IndexOf returns -1 and the check below
            // stops the confirmation.
            var model = NetPadExtsList.FirstOrDefault(p => p.id == id);
            this.SelectedNetPadIndex = NetPadExtsList.IndexOf(model);
            if (this.SelectedNetPadIndex > -1 && this.SelectedNetPadIndex < NetPadExtsList.Count)
            {
                DeleteIsShow = true;
            }
        }
        /// <summary>
        /// 删除素材
        /// </summary>
        private void ToDeleteNetPad()
        {
            // Deletes the item at SelectedNetPadIndex as set by OnDeleteEvent, so the index must
            // still point into the list.
            var netPadInfo = NetPadExtsList[SelectedNetPadIndex];
            if (netPadInfo != null)
            {
                HttpRquestHelper.Delete(HttpParam.GetDeleteNetPadURL(netPadInfo.id),
                    response =>
                    {
                        try
                        {
                            var rootModel = fastJSON.JSON.ToObject<DeleteNetpadRoot>(response.Data);
                            // Only the reply text "成功" counts as success; any other parsed reply
                            // leaves the confirmation open with no message.
                            if (rootModel.response.content == "成功")
                            {
                                DeleteIsShow = false;
                                MessageText = "删除成功";
                                // After deleting, the user's list is reloaded, which also
                                // refreshes the cache through SaveDataToDB.
                                LoadMyNetPadResource();
                            }
                        }
                        catch(Exception e)
                        {
                            CodePastDue(response.Data);
                            LogHelper.Log(e);
                        }
                    },
                    response =>
                    {
                        // A failed request shows a message but leaves the confirmation open.
                        MessageText = "删除失败";
                    },
                    HttpParam.DeleteNetPadById(netPadInfo.id.ToString()));
            }
            else
            {
                Console.WriteLine("删除失败，未选中任何画板数据");
                MessageText = "删除失败，未选中任何画板数据";
            }
        }

        /// <summary>
        /// 打开画板
        /// </summary>
        private void OnOpen()
        {
            // Opens the selected template in the editor dialog and hides this one; it runs only
            // while visible and reads NetPadExtsList at SelectedNetPadIndex.
            if (IsShow == Visibility.Visible)
            {
                IsShow = Visibility.Collapsed;
                NetPadOpenDialogManager.Instance.Show(NetPadExtsList[SelectedNetPadIndex], false,null);
            }
        }

        /// <summary>
        /// 单击列表
        /// </summary>
        private void OnSingelClick()
        {
            // Timestamp in the units of TimeHelper.GetTimeStamp(false), which lastClickTime's
            // comment gives as milliseconds.
            long time = TimeHelper.GetTimeStamp(false);

            // Two clicks on the same index less than 300 apart count as a double click: a click at
            // 1000 then one at 1250 gives 250 and opens; one at 1400 gives 400 and becomes a new
            // first click. A zero or negative gap never opens.
            if ((time-lastClickTime > 0) && (time-lastClickTime<300) && (lastIndex==this.SelectedNetPadIndex))
            {
                // State is reset after opening, so a third quick click starts a new pair.
                lastIndex = -1;
                lastClickTime = 0;
                OnOpen();
            }
            else
            {
                // Any click that is not the second of a pair is recorded as a possible first
                // click.
                lastClickTime = time;
                lastIndex = this.SelectedNetPadIndex;
            }
        }

        /// <summary>
        /// 点击树的节点：叶子节点选中分类，其余展开或收起
        /// </summary>
        /// <param name="item"></param>
        private void OnClickTreeItem(object item)
        {
            var model = item as NetPadCategory;
            if (model != null)
            {
                if (model.childrens == null || model.childrens.Count == 0)
                {
                    // Setting CurrentCategory on a leaf starts its first-page load through the
                    // setter.
                    CurrentCategory = model;
                }
                else
                {
                    // Branch nodes only toggle expansion and do not change the current category.
                    model.IsExpanded = !model.IsExpanded;
                }
            }
        }

        /// <summary>
        /// 我的画板
        /// </summary>
        private void OnMyNetpad()
        {
            CurrentTitle = "我的画板";
            // Runs while IsMyNetPad may still be false, so coming from a category view clears its
            // results and shows the cached list before the request.
            InitDataByDB();
            // Tree selection is cleared so no category looks selected in "my" view.
            ResetTreeState(CategoryTreeList);
            IsMyNetPad = true;
            // Clearing the category after switching mode loads nothing through the setter and
            // makes pending category replies drop their data.
            CurrentCategory = null;
            LoadMyNetPadResource();
        }
        #endregion
    }
}
