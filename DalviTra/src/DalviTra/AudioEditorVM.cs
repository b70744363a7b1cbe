/*
 * Shows the repeat count and auto-play setting of the selected audio shapes as one value each.
 * Each getter and setter reads or writes the AudioExtStyle of every shape in
 * PrepareEditorVM.Instance.SelectShapeVMs.
 */
namespace DalviTra
{
    public class AudioEditorVM : EditorBaseVM
    {
        public static AudioEditorVM Instance;
        public AudioEditorVM()
        {
            Instance = this;
        }

        /// <summary>
        /// Returns the shared repeat count, or 0 when nothing is selected or any two shapes differ;
        /// counts 2 and 3 give 0. Each shape's style is cast to AudioExtStyle, so only audio shapes
        /// are expected in the selection.
        /// </summary>
        public int RepeatCount
        {
            get
            {
                int repeatCount = 0;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        repeatCount = (vm.Shape.extensionStyle as AudioExtStyle).RepeatCount;
                    }
                    if (repeatCount != (vm.Shape.extensionStyle as AudioExtStyle).RepeatCount)
                    {
                        repeatCount = 0;
                        break;
                    }
                }
                return repeatCount;
            }
            set
            {
                // Values below 1 are not stored, but the change notification still fires, so the
                // view reads the getter again.
                if (value >= 1)
                {
                    ActionManager.AddShapeExtensionAttributeAction(() =>
                    {
                        foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                        {
                            (vm.Shape.extensionStyle as AudioExtStyle).RepeatCount = value;
                        }
                    }, null);
                }
                this.RaisePropertyChanged("RepeatCount");
            }
        }

        /// <summary>
        /// Returns false when nothing is selected or the shapes disagree, so a mixed selection
        /// shows as off.
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                bool auto = false;
                for(int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        auto = (vm.Shape.extensionStyle as AudioExtStyle).AutoPlay;
                    }
                    if(auto != (vm.Shape.extensionStyle as AudioExtStyle).AutoPlay)
                    {
                        auto = false;
                        break;
                    }
                }
                return auto;
            }
            set
            {
                ActionManager.AddShapeExtensionAttributeAction(() =>
                {
                    foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        (vm.Shape.extensionStyle as AudioExtStyle).AutoPlay = value;
                    }
                }, null);
                this.RaisePropertyChanged("AutoPlay");
            }
        }

        /// <summary>
        /// Re-raises both computed properties so bound views query them again from the current
        /// selection.
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            this.RaisePropertyChanged("RepeatCount");
            this.RaisePropertyChanged("AutoPlay");
        }
    }
}
