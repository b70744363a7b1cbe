using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 右侧属性栏的viewmodel：按选中的形状决定显示哪些属性编辑器，并编辑文本属性
    /// </summary>
    public class AttributeListVM : BaseVM
    {
        public static AttributeListVM Instance = new AttributeListVM();

        //上次刷新时的页面和选中的形状
        Slide lastSlide;
        List<ShapeBaseVM> lastSelect = new List<ShapeBaseVM>();

        public AttributeListVM()
        {
            Register(new List<ushort>
            {
                MsgID.EditingShapeUpdate,
                (ushort)MessageENUM.AnimatorChange
            });
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            switch (msg.msgId)
            {
                //形状有变化
                case MsgID.EditingShapeUpdate:
                    UpdateShow();
                    break;
                //动画有增删或调整了顺序
                case (ushort)MessageENUM.AnimatorChange:
                    if (IfShowAnimate && AnimateEditorVM.Instance != null)
                    {
                        AnimateEditorVM.Instance.RaiseProperty();
                    }
                    PrepareEditorVM.Instance.ResetAnimationIndex();
                    break;
            }
        }

        #region 显示哪些属性编辑器

        bool ifShowSlide, ifShowAnimate, ifShowText, ifShowGraphic, ifShowAudio, ifShowGridTable, ifShowExercise, ifShowReading;

        /// <summary>
        /// 没有选中形状：页面动画和动画顺序
        /// </summary>
        public bool IfShowSlide { get { return ifShowSlide; } set { ifShowSlide = value; RaisePropertyChanged("IfShowSlide"); } }
        /// <summary>
        /// 动画（页面或选中的形状）
        /// </summary>
        public bool IfShowAnimate { get { return ifShowAnimate; } set { ifShowAnimate = value; RaisePropertyChanged("IfShowAnimate"); } }
        /// <summary>
        /// 文本属性
        /// </summary>
        public bool IfShowText { get { return ifShowText; } set { ifShowText = value; RaisePropertyChanged("IfShowText"); } }
        /// <summary>
        /// 线条属性
        /// </summary>
        public bool IfShowGraphic { get { return ifShowGraphic; } set { ifShowGraphic = value; RaisePropertyChanged("IfShowGraphic"); } }
        /// <summary>
        /// 音频属性
        /// </summary>
        public bool IfShowAudio { get { return ifShowAudio; } set { ifShowAudio = value; RaisePropertyChanged("IfShowAudio"); } }
        /// <summary>
        /// 表格属性
        /// </summary>
        public bool IfShowGridTable { get { return ifShowGridTable; } set { ifShowGridTable = value; RaisePropertyChanged("IfShowGridTable"); } }
        /// <summary>
        /// 练习题属性
        /// </summary>
        public bool IfShowExercise { get { return ifShowExercise; } set { ifShowExercise = value; RaisePropertyChanged("IfShowExercise"); } }
        /// <summary>
        /// 点读属性
        /// </summary>
        public bool IfShowReading { get { return ifShowReading; } set { ifShowReading = value; RaisePropertyChanged("IfShowReading"); } }
        bool ifShowNetPad;
        /// <summary>
        /// 画板属性（编辑画板）
        /// </summary>
        public bool IfShowNetPad { get { return ifShowNetPad; } set { ifShowNetPad = value; RaisePropertyChanged("IfShowNetPad"); } }

        /// <summary>
        /// 按当前页和选中的形状刷新属性栏；ifForce 为真时（撤销、恢复替换了属性对象）即使选中没变也重新读取动画列表
        /// </summary>
        public void UpdateShow(bool ifForce = false)
        {
            var editor = PrepareEditorVM.Instance;
            if (editor == null)
            {
                return;
            }
            var vms = editor.SelectShapeVMs;
            bool ifSame = !ifForce && lastSlide == editor.Slide && lastSelect.SequenceEqual(vms);
            lastSlide = editor.Slide;
            lastSelect = vms.ToList();

            bool ifAll(params ShapeType[] types) => vms.Count > 0 && vms.All(vm => types.Contains(vm.ShapeType));
            IfShowSlide = editor.Slide != null && vms.Count == 0;
            IfShowAnimate = editor.Slide != null;
            IfShowText = vms.Count > 0 && vms.All(vm => vm.Shape.IfTextType);
            IfShowGraphic = ifAll(ShapeType.msoGraphic);
            IfShowAudio = ifAll(ShapeType.msoAudio);
            IfShowGridTable = ifAll(ShapeType.msoGridTable);
            IfShowExercise = ifAll(ShapeType.msoExercise, ShapeType.msoExerciseQ);
            IfShowReading = ifAll(ShapeType.msoReading);
            IfShowNetPad = vms.Count == 1 && ifAll(ShapeType.msoNetPad);

            if (IfShowAnimate && AnimateEditorVM.Instance != null)
            {
                AnimateEditorVM.Instance.IfSlideAnimator = vms.Count == 0;
                AnimateEditorVM.Instance.RaiseProperty();
            }
            if (IfShowSlide && !ifSame)
            {
                AnimateOrderVM.Instance?.RaiseProperty();
            }
            if (IfShowText)
            {
                foreach (var name in new[] { "FontSize", "FontName", "FontColor", "TextFillColor", "Bold", "Italic", "Underline", "Align", "Anchor", "LineSpacing", "Opacity", "IfVoiceEvaluation" })
                {
                    RaisePropertyChanged(name);
                }
            }
            if (IfShowGraphic)
            {
                GraphicEditorVM.Instance?.RaiseProperty();
            }
            if (IfShowAudio)
            {
                AudioEditorVM.Instance?.RaiseProperty();
            }
            if (IfShowGridTable)
            {
                GridTableEditorVM.Instance?.RaiseProperty();
            }
            if (IfShowExercise)
            {
                ExerciseEditorVM.Instance?.RaiseProperty();
            }
            if (IfShowReading)
            {
                ReadingEditorVM.Instance?.RaiseProperty();
            }
            editor.ResetAnimationIndex();
        }

        #endregion

        #region 文本属性

        /// <summary>
        /// 字号
        /// </summary>
        public int FontSize
        {
            get { return ShapeTextRangeChangeManager.GetFontSize(); }
            set { ShapeTextRangeChangeManager.SetFontSize(value); RaisePropertyChanged("FontSize"); }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public string FontName
        {
            get { return ShapeTextRangeChangeManager.GetFontName(); }
            set { ShapeTextRangeChangeManager.SetFontName(value); RaisePropertyChanged("FontName"); }
        }

        /// <summary>
        /// 文字颜色
        /// </summary>
        public string FontColor
        {
            get { return ShapeTextRangeChangeManager.GetFontColor(); }
            set { ShapeTextRangeChangeManager.SetFontColor(value); RaisePropertyChanged("FontColor"); }
        }

        /// <summary>
        /// 文字背景颜色
        /// </summary>
        public string TextFillColor
        {
            get { return ShapeTextRangeChangeManager.GetTextFillColor(); }
            set { ShapeTextRangeChangeManager.SetTextFillColor(value); RaisePropertyChanged("TextFillColor"); }
        }

        /// <summary>
        /// 加粗
        /// </summary>
        public bool Bold
        {
            get { return ShapeTextRangeChangeManager.GetIfBold(); }
            set { ShapeTextRangeChangeManager.SetIfBold(value); RaisePropertyChanged("Bold"); }
        }

        /// <summary>
        /// 倾斜
        /// </summary>
        public bool Italic
        {
            get { return ShapeTextRangeChangeManager.GetIfItalic(); }
            set { ShapeTextRangeChangeManager.SetIfItalic(value); RaisePropertyChanged("Italic"); }
        }

        /// <summary>
        /// 下划线
        /// </summary>
        public bool Underline
        {
            get { return ShapeTextRangeChangeManager.GetIfUnderline(); }
            set { ShapeTextRangeChangeManager.SetIfUnderline(value); RaisePropertyChanged("Underline"); }
        }

        /// <summary>
        /// 水平对齐 l c r
        /// </summary>
        public string Align
        {
            get { return ShapeTextRangeChangeManager.GetAlign(); }
            set { ShapeTextRangeChangeManager.SetAlign(value); RaisePropertyChanged("Align"); }
        }

        /// <summary>
        /// 垂直对齐 u m b
        /// </summary>
        public string Anchor
        {
            get { return ShapeTextRangeChangeManager.GetAnchor(); }
            set { ShapeTextRangeChangeManager.SetAnchor(value); RaisePropertyChanged("Anchor"); }
        }

        /// <summary>
        /// 行距
        /// </summary>
        public float LineSpacing
        {
            get { return ShapeTextRangeChangeManager.GetLineSpacing(); }
            set { ShapeTextRangeChangeManager.SetLineSpacing(value); RaisePropertyChanged("LineSpacing"); }
        }

        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity
        {
            get { return ShapeTextRangeChangeManager.GetOpacity(); }
            set { ShapeTextRangeChangeManager.SetOpacity(value); RaisePropertyChanged("Opacity"); }
        }

        /// <summary>
        /// 上课时语音测评
        /// </summary>
        public bool IfVoiceEvaluation
        {
            get { return ShapeTextRangeChangeManager.GetIfVoiceEvaluation(); }
            set { ShapeTextRangeChangeManager.SetIfVoiceEvaluation(value); RaisePropertyChanged("IfVoiceEvaluation"); }
        }

        RelayCommand<string> alignClick;
        /// <summary>
        /// 对齐按钮：l c r 为水平，u m b 为垂直
        /// </summary>
        public RelayCommand<string> AlignClick
        {
            get
            {
                return alignClick ?? (alignClick = new RelayCommand<string>(align =>
                {
                    if (align == "u" || align == "m" || align == "b")
                    {
                        Anchor = align;
                    }
                    else
                    {
                        Align = align;
                    }
                }));
            }
        }

        RelayCommand editNetPadClick;
        /// <summary>
        /// 编辑选中的画板
        /// </summary>
        public RelayCommand EditNetPadClick
        {
            get { return editNetPadClick ?? (editNetPadClick = new RelayCommand(() => (PrepareEditorVM.Instance.SelectShapeVMs.FirstOrDefault() as NetPadShapeVM)?.OnEdit())); }
        }

        RelayCommand fontColorClick;
        /// <summary>
        /// 选文字颜色
        /// </summary>
        public RelayCommand FontColorClick
        {
            get { return fontColorClick ?? (fontColorClick = new RelayCommand(() => ColorPickerControlVM.Instance.Show(color => FontColor = color, true))); }
        }

        RelayCommand textFillColorClick;
        /// <summary>
        /// 选文字背景颜色
        /// </summary>
        public RelayCommand TextFillColorClick
        {
            get { return textFillColorClick ?? (textFillColorClick = new RelayCommand(() => ColorPickerControlVM.Instance.Show(color => TextFillColor = color, true))); }
        }

        #endregion
    }
}
