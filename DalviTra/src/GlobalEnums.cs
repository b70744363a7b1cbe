/// <summary>
/// Global enumerations with no namespace: player states, request settings, school levels, subjects
/// and a family of event enums whose numbers form one sequence. In AudioPlayerState,
/// WaitingDelayTimeAndPausing is a value of its own, not a bit combination of two states. Each
/// event enum spans Initial up to, but not including, its MaxValue, which equals the next enum's
/// Initial: login 1–6, home 6–25, download 25–32, prepare 32–92, book reading 92–98, exercise
/// 98–108, play 108–118, shape dialog 118–120, common 120–128, net pad 128–138, toolbar type
/// 138–143, toolbar events 143–148, communication 148–160, progress from 160. Apart from those
/// shared boundaries, no two event members share a number, so adding a member means shifting every
/// later range.
/// </summary>
public enum AudioPlayerState
{
    NoStart = 0,
    Playing = 1,
    Pausing = 2,
    WaitingDelayTime = 3,
    WaitingDelayTimeAndPausing = 4,
}

public enum BookReadingEvents
{
    Initial = 92,
    ParagraphScroll = 93,
    ParagraphRecover = 94,
    ImageScroll = 95,
    ImageRecover = 96,
    WordRecover = 97,
    MaxValue = 98,
}

public enum CommonEvents
{
    Initial = 120,
    MainWindowStartLoading = 121,
    PageChanged = 122,
    ColorPickerSelect = 123,
    ToolMore = 124,
    ToolMaxOrNormalToggle = 125,
    ToolPrepareBack = 126,
    KeyCodeDown = 127,
    MaxValue = 128,
}

public enum CommunicationType
{
    Initial = 148,
    Syncimage = 149,
    RewardStudent = 150,
    NextPage = 151,
    PrevPage = 152,
    MinusVolume = 153,
    AddVolume = 154,
    ConnectState = 155,
    VideoTextShow = 156,
    VideoTextHide = 157,
    VideoTextResult = 158,
    VideoTextRtf = 159,
    MaxValue = 160,
}

/// <summary>
/// Starts at 25, the number HomeEvents.MaxValue also holds.
/// </summary>
public enum DownloadEvents
{
    Initial = 25,
    AnimReady = 26,
    Finish = 27,
    Failure = 28,
    Add = 29,
    Retry = 30,
    Remove = 31,
    MaxValue = 32,
}

public enum ExerciseQuestionEvents
{
    Initial = 98,
    SetSelectBookList = 99,
    SetBookTypeList = 100,
    AddBook = 101,
    DelBook = 102,
    ClearList = 103,
    Select = 104,
    Cancel = 105,
    ShowBook = 106,
    HideBook = 107,
    MaxValue = 108,
}

public enum HomeEvents
{
    Initial = 6,
    SelectPresentationGroup = 7,
    SelectPresentation = 8,
    EnterPresentation = 9,
    OnlineCoursewareUrl = 10,
    LiveUrl = 11,
    ShowExtensionWebUrl = 12,
    PresentationCopy = 13,
    PresentationPaste = 14,
    PresentationDelete = 15,
    PresentationNameChange = 16,
    PresentationGroupNameChange = 17,
    EmbedDalviTraFile = 18,
    EmbedPPTFile = 19,
    MouseDown = 20,
    MyCourseSizeChanged = 21,
    NewCourse = 22,
    ShowCourseLibWebUrl = 23,
    TeachingDataNoLogin = 24,
    /// <summary>
    /// MaxValue is exclusive here: 25 is already DownloadEvents.Initial.
    /// </summary>
    MaxValue = 25,
}

/// <summary>
/// Debug is 0, so an unset value reads as Debug.
/// </summary>
public enum HttpDebugType
{
    Debug = 0,
    Test = 1,
    Normal = 2,
}

public enum HttpUrlTypes
{
    Oauth = 0,
    Education = 1,
    FileUpload = 2,
    TempEducationDebug = 3,
    TempOauthDebug = 4,
}

public enum LoginEvents
{
    Initial = 1,
    PasswordShow = 2,
    TabChange = 3,
    LoginDone = 4,
    LogOff = 5,
    MaxValue = 6,
}

public enum NetPadEvents
{
    Initial = 128,
    ShowPreViewWeb = 129,
    ShowEditWeb = 130,
    CloseWeb = 131,
    Save = 132,
    ShowToCourse = 133,
    ShowFullWebUrl = 134,
    NotifyWebLoaded = 135,
    SetTitleSelected = 136,
    ShowNoUserInfo = 137,
    MaxValue = 138,
}

public enum PlayEvents
{
    Initial = 108,
    HideAlert = 109,
    PlayChooseAnimation = 110,
    StopChooseAnimation = 111,
    ChooseClass = 112,
    ChooseStudent = 113,
    ChooseEnd = 114,
    PlayEvaluateAnimation = 115,
    StopEvaluateAnimation = 116,
    EvaluateAnimationEnd = 117,
    MaxValue = 118,
}

/// <summary>
/// The widest range, with 32 to 91 in use and MaxValue at 92; a new member here needs every later
/// enum renumbered to keep the ranges apart.
/// </summary>
public enum PrepareEvents
{
    Initial = 32,
    EditorSizeChanged = 33,
    EditorMouseWheel = 34,
    ShapeMouseWheel = 35,
    ShapeTouchScale = 36,
    ShapeSizeChange = 37,
    SelectShape = 38,
    MultiSelectShape = 39,
    DragSelect = 40,
    UnSelectShape = 41,
    ReadingSelectArea = 42,
    SlideDragChange = 43,
    AttributeChange = 44,
    AttributeHide = 45,
    GraphicDragPointMaybeChange = 46,
    PlayAnimation = 47,
    StopAnimation = 48,
    TimelineNumberUpdate = 49,
    TimelineNumberSelect = 50,
    ShapeCopy = 51,
    ShapeDelete = 52,
    ShapePaste = 53,
    ShapeMove = 54,
    ShapeIndexToBefore = 55,
    ShapeIndexToAfter = 56,
    ShapeIndexToTop = 57,
    ShapeIndexToBottom = 58,
    SlideCopy = 59,
    SlidePaste = 60,
    SlideDelete = 61,
    SlideAdd = 62,
    SlideSortChange = 63,
    SlideIndexChange = 64,
    ReadingMakeUrl = 65,
    EditorDrop = 66,
    EditorDropText = 67,
    ShapeTextAttributeChange = 68,
    ShapeCommonAttributeChange = 69,
    ShapeExtensionAttributeChange = 70,
    TableColumeLineMove = 71,
    TableRowLineMove = 72,
    TableDragSelect = 73,
    TableMoveSelect = 74,
    TableTextBoxEnterEditor = 75,
    ShapeMouseUp = 76,
    RichBoxSelectionChange = 77,
    BookReadingPlayletSentenceStartPlay = 78,
    BookReadingPlayletSentenceScroll = 79,
    ChineseTextChange = 80,
    ChineseTextRemove = 81,
    ChineseTextKeyBack = 82,
    ChineseTextKeyLeft = 83,
    ChineseTextKeyRight = 84,
    ChineseFocusLeft = 85,
    ChineseFocusRight = 86,
    ChineseInputFocusIndexChange = 87,
    ChineseAnimationPlay = 88,
    ChineseAnimationStop = 89,
    ChineseWebLoaded = 90,
    ChineseWebUnloaded = 91,
    MaxValue = 92,
}

/// <summary>
/// The last range and the only event enum without a MaxValue; numbers above 162 belong to no event
/// enum.
/// </summary>
public enum ProgressMessengeEvent
{
    Initial = 160,
    PPTParseProgress = 161,
    PPTParseEnd = 162,
}

/// <summary>
/// Starts at 1, so 0, the default, has no named school type; SendCodeType also starts at 1.
/// </summary>
public enum SchoolType
{
    PrimarySchool = 1,
    JuniorHighSchool = 2,
    SeniorHighSchool = 3,
    College = 4,
}

public enum SendCodeType
{
    Register = 1,
    Forget = 2,
}

public enum ShapeDialogEvents
{
    Initial = 118,
    SetPosition = 119,
    MaxValue = 120,
}

public enum ToolBarEventsType
{
    Initial = 143,
    Add = 144,
    Cancel = 145,
    Callback = 146,
    NotifyUI = 147,
    MaxValue = 148,
}

public enum ToolBarType
{
    Initial = 138,
    Common = 139,
    English = 140,
    Chinese = 141,
    Mathematics = 142,
    MaxValue = 143,
}

/// <summary>
/// Empty at 0 is the default for an unset subject.
/// </summary>
public enum UserSubject
{
    Empty = 0,
    Math = 1,
    English = 2,
    Chinese = 3,
    Physics = 4,
    Chemistry = 5,
    Biology = 6,
    Politics = 7,
    Geography = 8,
    History = 9,
}
