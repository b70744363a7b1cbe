namespace DalviTra
{
    /// <summary>
    /// 元素类型
    /// </summary>
    public enum ShapeType
    {
        msoNone = 0,
        msoTextBox = 1,
        msoPicture = 2,
        msoGif = 3,
        msoAudio = 4,
        msoVideo = 5,
        msoFourLine = 6,
        msoReading = 7,
        msoExercise = 8,
        msoExerciseQ = 9,
        msoWord = 10,
        msoGridTable = 11,
        msoGraphic = 12,
        msoQuestionTrunk = 13,
        msoQuestionArrow = 14,
        msoQuestionTarget = 15,
        msoQuestionAnswer = 16,
        msoQuestionReset = 17,
        msoBookReading = 18,
        msoNetPad = 19,
        msoChineseCharacter = 20,
    }

    /// <summary>
    /// 课件的特殊类型
    /// </summary>
    public enum PresentationType
    {
        Normal = 0,
        DaMei = 1,
    }

    /// <summary>
    /// 文本属性的合并标签
    /// </summary>
    public enum ShapeTextAttributeType
    {
        ShapeTextAttributeLineWidth = 0,
    }

    /// <summary>
    /// 语音评测单词结果 (YZSWordModel.type)
    /// </summary>
    public enum ReadResultType
    {
        True = 1,
        False = 2,
    }

    /// <summary>
    /// 下载任务状态 (DownloadDBModel.state)
    /// </summary>
    public enum DownloadState
    {
        None = 0,
        Success = 1,
        Error = 2,
    }

    /// <summary>
    /// 句间停顿：读完后停顿音频时长的几倍 (AudioPlayer.Play 的 space)
    /// </summary>
    public enum SentenceSpace
    {
        normalSpace = 1,
    }

    /// <summary>
    /// 单词发音：英式、美式
    /// </summary>
    public enum TranslatePlayType
    {
        ENG = 0,
        USA = 1,
    }
}
