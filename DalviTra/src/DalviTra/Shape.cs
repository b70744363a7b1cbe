/*
 * One slide element: its type, media reference, shape style, and an optional extension style whose
 * concrete class goes with the type. It also holds the text paragraphs. Read-only If* properties
 * classify the type for the editor, GetShapeName gives a display label, and TextRange is a
 * shortcut to the first run of the first paragraph.
 */
using System;
using PPTParse;
using System.Collections.Generic;

namespace DalviTra
{
    public class Shape : BaseModel
    {
        public int id { get; set; }

        public ShapeType shapeType { get; set; }

        public string media { get; set; }

        private ShapeStyle _shapeStyle;

        public ShapeStyle shapeStyle
        {
            get { return _shapeStyle; }
            set {
                _shapeStyle = value;
                RaisePropertyChanged("shapeStyle");
            }
        }

        private ExtensionStyle _extensionStyle;

        public ExtensionStyle extensionStyle
        {
            get { return _extensionStyle; }
            set
            {
                _extensionStyle = value;
                RaisePropertyChanged("extensionStyle");
            }
        }

        public List<TextParagraph> textParagraphs { get; set; }

        [JsonIgnore]
        public TextRange TextRange
        {
            get {
                // Returns null when there is no paragraph or the first paragraph has no runs, so
                // callers must check.
                if (textParagraphs != null &&textParagraphs.Count>0&& textParagraphs[0].textRangeList!=null &&textParagraphs[0].textRangeList.Count>0)
                    return textParagraphs[0].textRangeList[0];
                return null;
            }
            set {
                // The setter builds whatever is missing, so assignment always succeeds. With
                // textParagraphs null it creates one paragraph holding just value; otherwise it
                // replaces only the first run and keeps the others.
                if (textParagraphs == null || textParagraphs.Count == 0)
                    textParagraphs = new List<TextParagraph> { new TextParagraph() };
                if (textParagraphs[0].textRangeList == null)
                    textParagraphs[0].textRangeList = new List<TextRange>();
                if (textParagraphs[0].textRangeList.Count == 0)
                    textParagraphs[0].textRangeList.Add(value);
                else
                    textParagraphs[0].textRangeList[0] = value;
                RaisePropertyChanged("TextRange");
            }
        }

        [JsonIgnore]
        public bool IfQuestionType
        {
            get
            {
                //判断元素是否是题目类型
                if (shapeType == ShapeType.msoQuestionTrunk || shapeType == ShapeType.msoQuestionAnswer || shapeType == ShapeType.msoQuestionReset || shapeType == ShapeType.msoQuestionArrow || shapeType == ShapeType.msoQuestionTarget)
                {
                    return true;
                }
                return false;
            }
        }

        [JsonIgnore]
        public bool IfTextType
        {
            get {
                //判断元素是否是文本类型
                if (shapeType == ShapeType.msoTextBox || shapeType == ShapeType.msoFourLine || shapeType == ShapeType.msoGridTable)
                {
                    return true;
                }
                // A graphic counts as text unless it is a line or an arrowed line. Its
                // extensionStyle must be a GraphicExtStyle: any other type makes the as cast null
                // and the .type access throws, while a null extensionStyle gives false.
                if (shapeType == ShapeType.msoGraphic && extensionStyle != null && (extensionStyle as GraphicExtStyle).type != GraphicExtType.Line && (extensionStyle as GraphicExtStyle).type != GraphicExtType.LineArrow)
                {
                    return true;
                }
                return false;
            }
        }

        //判断元素是否是图形类型
        [JsonIgnore]
        public bool IfGraphicType
        {
            get
            {
                return shapeType == ShapeType.msoGraphic;
            }
        }

        //编辑时需要弹出控制框进行编辑
        [JsonIgnore]
        public bool IfNeedCtrl
        {
            get {
                // Only grid tables report true.
                if (shapeType == ShapeType.msoGridTable)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Display label per shape type. Both exercise types share one label, the five question
        /// part types share another, and every unlisted type falls to the generic default.
        /// </summary>
        public String GetShapeName()
        {
            switch (shapeType)
            {
                case ShapeType.msoAudio:
                    return "音频";
                case ShapeType.msoVideo:
                    return "视频";
                case ShapeType.msoWord:
                    return "课内单词";
                case ShapeType.msoTextBox:
                    return "文本";
                case ShapeType.msoFourLine:
                    return "四线三格";
                case ShapeType.msoPicture:
                    return "图片";
                case ShapeType.msoGif:
                    return "动图";
                case ShapeType.msoReading:
                    return "点读";
                case ShapeType.msoExercise:
                    return "练习题";
                case ShapeType.msoExerciseQ:
                    return"练习题";
                case ShapeType.msoQuestionTrunk:
                case ShapeType.msoQuestionArrow:
                case ShapeType.msoQuestionTarget:
                case ShapeType.msoQuestionAnswer:
                case ShapeType.msoQuestionReset:
                    return "题目";
                default:
                    return "元素";
            }
        }
    }
}
