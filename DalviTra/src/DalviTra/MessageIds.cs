/*
 * 消息ID：各模块使用的名称不同，数值统一取自 GlobalEnums.cs 中同义的事件，
 * 发送方与接收方使用同一个数值；GlobalEnums 中没有同义事件的，从 163 开始另取。
 */
namespace DalviTra
{
    /// <summary>
    /// 编辑、播放界面的消息
    /// </summary>
    public static class MsgID
    {
        public const ushort ChangePage = 122;                       // CommonEvents.PageChanged
        public const ushort PageClose = 126;                        // CommonEvents.ToolPrepareBack
        public const ushort KeyDown = 127;                          // CommonEvents.KeyCodeDown
        public const ushort EditorLayoutSizeChange = 33;            // PrepareEvents.EditorSizeChanged
        public const ushort EditorMouseWheelScroll = 34;            // PrepareEvents.EditorMouseWheel
        public const ushort EditingShapeUpdate = 44;                // PrepareEvents.AttributeChange
        public const ushort DoSlideAnimation = 47;                  // PrepareEvents.PlayAnimation
        public const ushort EditorDoCopy = 51;                      // PrepareEvents.ShapeCopy
        public const ushort EditorDoDelete = 52;                    // PrepareEvents.ShapeDelete
        public const ushort EditorDoPaste = 53;                     // PrepareEvents.ShapePaste
        public const ushort EditorDoMoveUp = 55;                    // PrepareEvents.ShapeIndexToBefore
        public const ushort EditorDoMoveDown = 56;                  // PrepareEvents.ShapeIndexToAfter
        public const ushort EditorDoMoveTop = 57;                   // PrepareEvents.ShapeIndexToTop
        public const ushort EditorDoMoveBottom = 58;                // PrepareEvents.ShapeIndexToBottom
        public const ushort AddOutSideResourceToOpenFile = 66;      // PrepareEvents.EditorDrop
        public const ushort AddOutSideResourceToOpenTextFile = 67;  // PrepareEvents.EditorDropText
        public const ushort SaveShapeStyle = 76;                    // PrepareEvents.ShapeMouseUp
        public const ushort OutsideRightMenuOpen = 163;
        public const ushort BookPageChanged = 122;                  // CommonEvents.PageChanged
        public const ushort ReadToWordChanged = 93;                 // BookReadingEvents.ParagraphScroll
        public const ushort ReadFingListGoTop = 94;                 // BookReadingEvents.ParagraphRecover
        public const ushort ReadProgressChanged = 95;               // BookReadingEvents.ImageScroll
        public const ushort ReadFingListRecoverSelect = 97;         // BookReadingEvents.WordRecover
    }

    /// <summary>
    /// 形状（表格、画板）视图模型的消息
    /// </summary>
    public static class MessageID
    {
        public const ushort KeyDown = 127;                          // CommonEvents.KeyCodeDown
        public const ushort TableColumDragChange = 71;              // PrepareEvents.TableColumeLineMove
        public const ushort TableRowDragChange = 72;                // PrepareEvents.TableRowLineMove
        public const ushort TableMutiSelect = 73;                   // PrepareEvents.TableDragSelect
        public const ushort TableSingleSelect = 74;                 // PrepareEvents.TableMoveSelect
        public const ushort TableCaremaTo = 75;                     // PrepareEvents.TableTextBoxEnterEditor
        public const ushort UpdateNetPadOpenState = 133;            // NetPadEvents.ShowToCourse
        public const ushort OpenShapeFace = 134;                    // NetPadEvents.ShowFullWebUrl
        public const ushort UpdateNetPadSnapshot = 137;             // NetPadEvents.ShowNoUserInfo
    }

    /// <summary>
    /// 形状（表格、画板）视图的消息
    /// </summary>
    public static class MSGID
    {
        public const ushort GridTableColDefineMove = 71;            // PrepareEvents.TableColumeLineMove
        public const ushort GridTableRowDefineMove = 72;            // PrepareEvents.TableRowLineMove
        public const ushort GridTable_SelectMuti = 73;              // PrepareEvents.TableDragSelect
        public const ushort GridTable_MoveSelectStart = 74;         // PrepareEvents.TableMoveSelect
        public const ushort GridTable_SelectTextBox = 75;           // PrepareEvents.TableTextBoxEnterEditor
        public const ushort Prepare_NetPad_Show = 133;              // NetPadEvents.ShowToCourse
        public const ushort Main_Prepare_ShowNetPadFullScreen = 134; // NetPadEvents.ShowFullWebUrl
        public const ushort Prepare_NetPad_LoadedResult = 135;      // NetPadEvents.NotifyWebLoaded
        public const ushort Main_NotLogin = 137;                    // NetPadEvents.ShowNoUserInfo
    }

    /// <summary>
    /// 幻灯片列表和底部工具条的消息
    /// </summary>
    public static class MessageId
    {
        public const ushort Prepare_Draging = 43;                   // PrepareEvents.SlideDragChange
        public const ushort Slide_CopySlide = 59;                   // PrepareEvents.SlideCopy
        public const ushort Slide_PasteSlide = 60;                  // PrepareEvents.SlidePaste
        public const ushort Slide_DeleteSlide = 61;                 // PrepareEvents.SlideDelete
        public const ushort Slide_AddSlide = 62;                    // PrepareEvents.SlideAdd
        public const ushort Slide_SlideRefresh = 63;                // PrepareEvents.SlideSortChange
        public const ushort Prepare_TopToolbarShow = 64;            // PrepareEvents.SlideIndexChange
        public const ushort Main_PageChanged = 122;                 // CommonEvents.PageChanged
    }

    /// <summary>
    /// 编辑界面视图的消息
    /// </summary>
    public static class MessageType
    {
        public const ushort SliderSizeChangeLimit = 33;             // PrepareEvents.EditorSizeChanged
        public const ushort GoNextPrevious = 34;                    // PrepareEvents.EditorMouseWheel
        public const ushort SelectElement = 40;                     // PrepareEvents.DragSelect
        public const ushort UnSelectElement = 41;                   // PrepareEvents.UnSelectShape
        public const ushort PlayAnimation = 47;                     // PrepareEvents.PlayAnimation
        public const ushort StopAnimation = 48;                     // PrepareEvents.StopAnimation
        public const ushort OpenFile = 66;                          // PrepareEvents.EditorDrop
        public const ushort AddHtmlPage = 67;                       // PrepareEvents.EditorDropText
        public const ushort EndSpacialInput = 76;                   // PrepareEvents.ShapeMouseUp
        public const ushort PageChange = 122;                       // CommonEvents.PageChanged
        public const ushort SwitchPlayLocationByKey = 125;          // CommonEvents.ToolMaxOrNormalToggle
        public const ushort CancelVisualHost = 164;
    }

    /// <summary>
    /// 我的课件界面的消息
    /// </summary>
    public static class MessageIds
    {
        public const ushort UIEVENT_USERCOURSEWARE_BRINGINTOVIEW = 8;        // HomeEvents.SelectPresentation
        public const ushort UIEVENT_USERCOURSEWARE_ADD_FROM_OUTSIDE_PATH = 18; // HomeEvents.EmbedDalviTraFile
        public const ushort UIEVENT_IMPORT_PPT_FILE_SUCEED = 19;             // HomeEvents.EmbedPPTFile
        public const ushort UIEVENT_USERCOURSEWARE_HIDE_RIGHTMEU = 20;       // HomeEvents.MouseDown
        public const ushort UIEVENT_USERCOURSEWARE_RESZIE_HEADLIST = 21;     // HomeEvents.MyCourseSizeChanged
    }

    /// <summary>
    /// 画板编辑、预览窗口的消息
    /// </summary>
    public static class MessengerKeys
    {
        public const ushort DLG_REM_PREV_URL = 129;                 // NetPadEvents.ShowPreViewWeb
        public const ushort DLG_REM_LOAD_URL = 130;                 // NetPadEvents.ShowEditWeb
        public const ushort DLG_RETURN = 131;                       // NetPadEvents.CloseWeb
        public const ushort DLG_REM_INFO = 132;                     // NetPadEvents.Save
        public const ushort DLG_REM_LOAD_FINISH = 135;              // NetPadEvents.NotifyWebLoaded
        public const ushort DLG_NEW_DATA = 165;
    }

    /// <summary>
    /// 手机遥控的消息
    /// </summary>
    public static class DalviTraMsgConst
    {
        public const ushort OnGetRemoteOperationPicture = 149;      // CommunicationType.Syncimage
        public const ushort OnGetRemoteRewardStudent = 150;         // CommunicationType.RewardStudent
        public const ushort OnPageTurnNext = 151;                   // CommunicationType.NextPage
        public const ushort OnPageTurnPrev = 152;                   // CommunicationType.PrevPage
        public const ushort OnVolumeMinus = 153;                    // CommunicationType.MinusVolume
        public const ushort OnVolumeAdd = 154;                      // CommunicationType.AddVolume
        public const ushort OnConnectedStateChange = 155;           // CommunicationType.ConnectState
        public const ushort OnSetVoicePageIndex = 156;              // CommunicationType.VideoTextShow
        public const ushort OnShowOrHideVoiceEvaluationPage = 157;  // CommunicationType.VideoTextHide
        public const ushort OnGetCoursewareEvalResult = 158;        // CommunicationType.VideoTextResult
    }

    /// <summary>
    /// 形状框的消息
    /// </summary>
    public enum MessengerType
    {
        ScaleShape = 35,            // PrepareEvents.ShapeMouseWheel
        TouchScaleShape = 36,       // PrepareEvents.ShapeTouchScale
        ChangeShapeSize = 37,       // PrepareEvents.ShapeSizeChange
        LeftDownShape = 38,         // PrepareEvents.SelectShape
        CtrlDownShape = 39,         // PrepareEvents.MultiSelectShape
        PlayShapeAnimation = 47,    // PrepareEvents.PlayAnimation
        StopShapeAnimation = 48,    // PrepareEvents.StopAnimation
        MoveShape = 54,             // PrepareEvents.ShapeMove
        LeftUpShape = 76,           // PrepareEvents.ShapeMouseUp
    }

    /// <summary>
    /// 撤销、恢复后刷新编辑区的消息
    /// </summary>
    public enum Mediator
    {
        PrepareEditor_RefreshSelect = 166,
        PrepareEditor_RefreshMedia = 167,
    }

    /// <summary>
    /// 动画编辑的消息
    /// </summary>
    public enum MessageENUM
    {
        ShapeAnimator = 47,         // PrepareEvents.PlayAnimation
        AnimatorChange = 49,        // PrepareEvents.TimelineNumberUpdate
        AnimateIndexChange = 50,    // PrepareEvents.TimelineNumberSelect
    }
}
