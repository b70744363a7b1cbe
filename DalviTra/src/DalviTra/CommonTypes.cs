/*
 * Shared value types: a marshaling layout for Windows Core Audio volume-change notifications, the
 * COM activation and audio-endpoint enumerations that go with it, plain enumerations for slide and
 * shape edits, animations, dialogs, downloads and drawn graphics, and a set of string command
 * names. None of the types holds behavior or state. The numbers matter most where they must match
 * native values.
 */
using System;
using System.Runtime.InteropServices;

namespace DalviTra
{
    /// <summary>
    /// Sequential layout keeps the field order of the native notification record: a GUID, a 4-byte
    /// BOOL, a float, a uint and then the trailing volume array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AUDIO_VOLUME_NOTIFICATION_DATA
    {
        public Guid EventContext;
        /// <summary>
        /// UnmanagedType.Bool marshals a 4-byte Win32 BOOL, so the following float starts at the
        /// offset the native record expects.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsMuted;
        [MarshalAs(UnmanagedType.R4)]
        public float MasterVolume;
        [MarshalAs(UnmanagedType.U4)]
        public uint ChannelCount;
        /// <summary>
        /// SizeConst = 1 matches the one-element array that ends the native record, so the
        /// marshaler copies exactly one float into ChannelVolumes whatever ChannelCount says.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.R4)]
        public float[] ChannelVolumes;
    }

    /// <summary>
    /// Numbered 0 to 15 without gaps: shape-level edits first, then slide-level edits, then the
    /// presentation-wide ratio.
    /// </summary>
    public enum ActionType
    {
        ShapeAdd = 0,
        ShapeDelete = 1,
        ShapeIndexChange = 2,
        ShapeTextChange = 3,
        ShapeCommonAttribute = 4,
        ShapeTextAttribute = 5,
        ShapeExtensionAttribute = 6,
        ShapeTotalAttribute = 7,
        SlideAdd = 8,
        SlideDelete = 9,
        SlideIndexChange = 10,
        SlideBackground = 11,
        SlideAnimation = 12,
        SlidePageAnimation = 13,
        SlideTimeLine = 14,
        PresentationRatio = 15,
    }

    public enum AnimationCondition
    {
        Click = 0,
        SameLastOne = 1,
        AfterLastOne = 2,
    }

    public enum AnimationDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        Top = 4,
    }

    public enum AnimationLocation
    {
        Start = 0,
        Action = 1,
        Disapear = 2,
    }

    public enum AnimationType
    {
        None = 0,
        MoveIn = 1,
        MoveOut = 2,
        Shake = 3,
    }

    public enum BookPageType
    {
        Animation = 0,
        Read = 1,
        Words = 2,
        Quiz = 3,
        Playlet = 4,
    }

    /// <summary>
    /// Each value is a distinct bit, so members can be combined with bitwise OR even though the
    /// enum has no Flags attribute; the uint base is needed because CLSCTX_PS_DLL at 0x80000000
    /// does not fit in an int.
    /// </summary>
    public enum CLSCTX : uint
    {
        CLSCTX_INPROC_SERVER = 0x1,
        CLSCTX_INPROC_HANDLER = 0x2,
        CLSCTX_LOCAL_SERVER = 0x4,
        CLSCTX_INPROC_SERVER16 = 0x8,
        CLSCTX_REMOTE_SERVER = 0x10,
        CLSCTX_INPROC_HANDLER16 = 0x20,
        CLSCTX_RESERVED1 = 0x40,
        CLSCTX_RESERVED2 = 0x80,
        CLSCTX_RESERVED3 = 0x100,
        CLSCTX_RESERVED4 = 0x200,
        CLSCTX_NO_CODE_DOWNLOAD = 0x400,
        CLSCTX_RESERVED5 = 0x800,
        CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
        CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
        CLSCTX_NO_FAILURE_LOG = 0x4000,
        CLSCTX_DISABLE_AAA = 0x8000,
        CLSCTX_ENABLE_AAA = 0x10000,
        CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
        CLSCTX_ACTIVATE_32_BIT_SERVER = 0x40000,
        CLSCTX_ACTIVATE_64_BIT_SERVER = 0x80000,
        CLSCTX_ENABLE_CLOAKING = 0x100000,
        CLSCTX_PS_DLL = 0x80000000,
    }

    public enum ClickResult
    {
        Yes = 0,
        No = 1,
        Cancel = 2,
    }

    /// <summary>
    /// A struct that holds only string constants, each a dotted command name; because they are
    /// const, the values are copied into each caller at compile time, so changing one needs the
    /// code that uses it rebuilt.
    /// </summary>
    public struct CommunicationModel
    {
        public const string TokenCommand = "auth.gettokeninfo";
        public const string ConnectFinishCommand = "connection.finish";
        public const string ConnectInterruptCommand = "connection.interrupt";
        public const string GetClassCommand = "group.getcurrentclass";
        public const string SwitchClassCommand = "group.switchclass";
        public const string LogOffCommand = "connection.disconnectnotify";
        public const string AddVolumeCommand = "volume.addvolume";
        public const string MinusVolumeCommand = "volume.minusvolume";
        public const string PrevPageCommand = "page.prevpage";
        public const string NextPageCommand = "page.nextpage";
        public const string SyncimageCommand = "media.syncimage";
        public const string RewardStudentCommand = "reward.rewardstudent";
        public const string VideoTextCommand = "oral.currentpagelist";
        public const string VideoTextShowCommand = "oral.showdetailpage";
        public const string VideoTextResultCommand = "oral.finishoraltest";
        public const string VideoTextHideCommand = "oral.closedetailpage";
    }

    /// <summary>
    /// With Flags, Ok | Cancel gives 3; no member is zero, so default(DialogResult) has no name.
    /// </summary>
    [Flags]
    public enum DialogResult
    {
        Ok = 1,
        Cancel = 2,
    }

    /// <summary>
    /// None is 0 and so is also the value of an unset field.
    /// </summary>
    public enum DownloadFileState
    {
        None = 0,
        IsDone = 1,
        IsFailure = 2,
    }

    /// <summary>
    /// Values match the Windows Core Audio EDataFlow constants, so they can be passed to native
    /// calls unchanged.
    /// </summary>
    public enum EDataFlow
    {
        eRender = 0,
        eCapture = 1,
        eAll = 2,
    }

    /// <summary>
    /// Values match the Windows Core Audio ERole constants; eConsole at 0 is the default.
    /// </summary>
    public enum ERole
    {
        eConsole = 0,
        eMultimedia = 1,
        eCommunications = 2,
    }

    public enum EventType
    {
        LESSION_PREPARATION = 0,
        LESSION_PREPARATION_END = 1,
        EDUCATION = 2,
        EDUCATION_END = 3,
        APPLICATION_OPEN = 4,
        LOGIN = 5,
        DOWNLOAD_COURSEWARE = 6,
        SYNC_COURSEWARE = 7,
    }

    public enum GraphicExtType
    {
        RectDialog = 0,
        CircleDialog = 1,
        Line = 2,
        LineArrow = 3,
        Rect = 4,
        Circle = 5,
        TriangleIsosceles = 6,
        TriangleRightAngled = 7,
        LadderType = 8,
        Parallelogram = 9,
        Icon = 10,
    }

    /// <summary>
    /// None at 0 is the default; the Dialog members come before the Shape members, and each group
    /// is in alphabetical order.
    /// </summary>
    public enum GraphicIconType
    {
        None = 0,
        DialogCircle = 1,
        DialogCloud = 2,
        DialogParaphrase = 3,
        DialogRect = 4,
        ShapeCloud = 5,
        ShapeDoubleSidedArrow = 6,
        ShapeHeart = 7,
        ShapeLadderType = 8,
        ShapeLightning = 9,
        ShapeOnewayArrow = 10,
        ShapeParallelogram = 11,
        ShapePentagon = 12,
        ShapeRect = 13,
        ShapeRhombus = 14,
        ShapeRing = 15,
        ShapeSector = 16,
        ShapeSquare = 17,
        ShapeStar = 18,
        ShapeTriangleIsosceles = 19,
        ShapeTriangleRightAngled = 20,
    }

    public enum GridTableType
    {
        GradNormal = 0,
        White = 1,
    }
}
