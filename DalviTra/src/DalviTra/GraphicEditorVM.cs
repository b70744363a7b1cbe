/*
 * Edits the line width and line color of the selected graphic shapes, storing them in each shape's
 * text attributes: width in TextRange.FontSize and color in TextRange.TextFillColor. Writes go
 * through ActionManager.AddShapeTextAttributeAction. The color command opens a color picker, and
 * the picked color is written back through LineColor.
 */
namespace DalviTra
{
    public class GraphicEditorVM : EditorBaseVM
    {
        public static GraphicEditorVM Instance;
        public GraphicEditorVM()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns the shared width, or 1 when nothing is selected or the widths differ; widths 3
        /// and 5 give 1.
        /// </summary>
        public int LineWidth
        {
            get
            {
                int lineWidth = 1;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        lineWidth = vm.Shape.TextRange.FontSize;
                    }
                    if (lineWidth != vm.Shape.TextRange.FontSize)
                    {
                        lineWidth = 1;
                        break;
                    }
                }
                return lineWidth;
            }
            set
            {
                // The width change is tagged with the ShapeTextAttributeLineWidth name, while the
                // color change below passes null.
                ActionManager.AddShapeTextAttributeAction(() =>
                {
                    foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        vm.Shape.TextRange.FontSize = value;
                    }
                }, ShapeTextAttributeType.ShapeTextAttributeLineWidth.ToString());
                this.RaisePropertyChanged("LineWidth");
            }
        }

        /// <summary>
        /// Returns the shared color string, or "#00000000" when nothing is selected or the colors
        /// differ; the strings are compared exactly.
        /// </summary>
        public string LineColor
        {
            get
            {
                string lineColor = "#00000000";
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        lineColor = vm.Shape.TextRange.TextFillColor;
                    }
                    if (lineColor != vm.Shape.TextRange.TextFillColor)
                    {
                        lineColor = "#00000000";
                        break;
                    }
                }
                return lineColor;
            }
            set
            {
                ActionManager.AddShapeTextAttributeAction(() =>
                {
                    foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        vm.Shape.TextRange.TextFillColor = value;
                    }
                }, null);
                this.RaisePropertyChanged("LineColor");
            }
        }

        GalaSoft.MvvmLight.Command.RelayCommand lineColorClick;
        public GalaSoft.MvvmLight.Command.RelayCommand LineColorClick
        {
            get
            {
                if (lineColorClick == null)
                {
                    lineColorClick = new GalaSoft.MvvmLight.Command.RelayCommand(LineColorClickEvent);
                }
                return lineColorClick;
            }
        }
        /// <summary>
        /// The picker's callback assigns through the LineColor setter, so a picked color goes
        /// through ActionManager to every selected shape and is re-notified.
        /// </summary>
        public void LineColorClickEvent()
        {
            ColorPickerControlVM.Instance.Show((color) =>
            {
                LineColor = color;
            }, false);
        }

        /// <summary>
        /// Re-raises both computed properties so bound views read them again from the current
        /// selection.
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            this.RaisePropertyChanged("LineWidth");
            this.RaisePropertyChanged("LineColor");
        }
    }
}
