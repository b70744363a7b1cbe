/*
 * Shows the repetition count and sentence spacing of the selected exercise shapes as single
 * values. A shape may carry either an ExerciseExtStyle or an ExerciseQExtStyle, and both are read
 * and written the same way. A shape with neither style reads as 0 and is skipped when writing.
 */
namespace DalviTra
{
    public class ExerciseEditorVM : EditorBaseVM
    {
        public static ExerciseEditorVM Instance;
        public ExerciseEditorVM()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns the common count, or 0 when nothing is selected or the shapes disagree. A shape
        /// without an exercise style counts as 0, so it forces a result of 0 unless every other
        /// shape is 0 too.
        /// </summary>
        public int Times
        {
            get
            {
                int times = 0;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    int t = 0;
                    if (vm.Shape.extensionStyle is ExerciseExtStyle ex)
                    {
                        t = ex.Times;
                    }
                    else if(vm.Shape.extensionStyle is ExerciseQExtStyle exQ)
                    {
                        t = exQ.Times;
                    }
                    if (i == 0)
                    {
                        times = t;
                    }
                    if (times != t)
                    {
                        times = 0;
                        break;
                    }
                }
                return times;
            }
            set
            {
                // Values below 1 are ignored; valid values are applied through ActionManager, and
                // the notification fires in either case.
                if (value >= 1)
                {
                    ActionManager.AddShapeExtensionAttributeAction(() =>
                    {
                        foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                        {
                            if (vm.Shape.extensionStyle is ExerciseExtStyle ex)
                            {
                                ex.Times = value;
                            }
                            else if (vm.Shape.extensionStyle is ExerciseQExtStyle exQ)
                            {
                                exQ.Times = value;
                            }
                        }
                    }, null);
                }
                this.RaisePropertyChanged("Times");
            }
        }

        /// <summary>
        /// Uses -1 rather than 0 to mark a mixed or empty selection, because a spacing can read as
        /// 0. Each SentenceSpace is compared as its integer value, and a shape without an exercise
        /// style reads as 0.
        /// </summary>
        public int Space
        {
            get
            {
                int space = -1;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    int s = 0;
                    if (vm.Shape.extensionStyle is ExerciseExtStyle ex)
                    {
                        s = (int)(ex.Space);
                    }
                    else if (vm.Shape.extensionStyle is ExerciseQExtStyle exQ)
                    {
                        s = (int)(exQ.Space);
                    }
                    if (i == 0)
                    {
                        space = s;
                    }
                    if (space != s)
                    {
                        space = -1;
                        break;
                    }
                }
                return space;
            }
            set
            {
                // Negative values are ignored; other values are cast back to SentenceSpace for
                // every selected exercise shape.
                if (value >= 0)
                {
                    ActionManager.AddShapeExtensionAttributeAction(() =>
                    {
                        foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                        {
                            if (vm.Shape.extensionStyle is ExerciseExtStyle ex)
                            {
                                ex.Space = (SentenceSpace)value;
                            }
                            else if (vm.Shape.extensionStyle is ExerciseQExtStyle exQ)
                            {
                                exQ.Space = (SentenceSpace)value;
                            }
                        }
                    }, null);
                }
                this.RaisePropertyChanged("Space");
            }
        }

        /// <summary>
        /// Re-raises both computed properties so the view reads them again from the current
        /// selection.
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            this.RaisePropertyChanged("Times");
            this.RaisePropertyChanged("Space");
        }
    }
}
