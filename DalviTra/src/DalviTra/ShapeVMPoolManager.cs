/*
 * Pools shape view models so editor shapes reuse existing view model objects instead of creating
 * new ones. Each shape type has its own private list, and ShapeVMList holds every view model
 * created here. ShowOneShapeVM takes the first free view model of the matching type, or creates
 * and registers one, binds the shape, sets Sort from the slide and calls OnDataLoaded; recycling
 * calls OnUnUsed and rebinds the view model to a blank shape of the same type. A view model whose
 * IfCanUse is false is treated as free.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>
    /// 形状复用管理类
    /// </summary>
    public class ShapeVMPoolManager
    {
        /// <summary>
        /// View models are added on creation and never removed in this class; recycled ones stay
        /// here as free entries.
        /// </summary>
        public static ObservableCollection<ShapeBaseVM> ShapeVMList = new ObservableCollection<ShapeBaseVM>();

        /// <summary>
        /// Per-type lists chosen by GetSaveShapeVMList; a recycled view model stays in the list of
        /// its own type.
        /// </summary>
        private static List<ShapeBaseVM> audioShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> exerciseShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> exerciseQShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> fourlineShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> imageShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> gifShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> readingShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> textShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> videoShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> wordShapeVMList = new List<ShapeBaseVM>();

        private static List<ShapeBaseVM> graphicShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> gridTableShapeVMList = new List<ShapeBaseVM>();

        private static List<ShapeBaseVM> questionTrunkShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> questionArrowShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> questionTargetShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> questionAnswerShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> questionResetShapeVMList = new List<ShapeBaseVM>();

        private static List<ShapeBaseVM> bookReadingShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> netPadShapeVMList = new List<ShapeBaseVM>();
        private static List<ShapeBaseVM> chineseCharacterShapeVMList = new List<ShapeBaseVM>();

        public static ShapeBaseVM ShowOneShapeVM(Shape shape)
        {
            // Null or msoNone shapes get no view model, and null is returned.
            if (shape == null || shape.shapeType == ShapeType.msoNone)
                return null;
            //先找不被使用的
            var vm = GetShapeVMFromCache(shape);
            if (vm == null)
            {
                vm = CreateShapeVM(shape);
            }
            // Sort is set only when the editor has a current slide with shapes, otherwise the
            // previous value stays. Example: a shape third in the slide's collection gets Sort 2.
            if (PrepareEditorVM.Instance.Slide != null && PrepareEditorVM.Instance.Slide.shapes != null)
            {
                vm.Sort = PrepareEditorVM.Instance.Slide.shapes.IndexOf(shape);
            }
            vm.OnDataLoaded();
            return vm;
        }
        /// <summary>
        /// 回收所有形状
        /// </summary>
        public static void RecycleAllShapeFrame()
        {
            foreach (var one in ShapeVMList)
            {
                if (!one.IfCanUse)
                    continue;
                // Passes false so the sort refresh is skipped for each view model while all of
                // them are being recycled.
                RecycleOneShapeVM(one,false);
            }
        }

        public static void RecycleOneShapeVM(Shape shape)
        {
            foreach (var one in ShapeVMList)
            {
                // Only an in-use view model bound to that shape is recycled, and the search stops
                // at the first match.
                if (one.Shape == shape && one.IfCanUse)
                {
                    RecycleOneShapeVM(one);
                    return; 
                }
            }
        }

        public static void RecycleOneShapeVM(ShapeBaseVM vm, bool ifUpdataSort = true)
        {
            // OnUnUsed runs before the shape is swapped, so it still sees the old shape.
            vm.OnUnUsed();
            // Rebinding to a blank shape of the same type drops the link to the removed shape, so
            // later lookups by that shape no longer match this view model.
            vm.Shape = ShapeFactory.BlankShape(vm.Shape.shapeType);
            if (ifUpdataSort)
                ShapeSortIndexManager.ResetShapeVMSort();
        }
        /// <summary>
        /// Maps each supported shape type to its pool list; any other type yields null, which
        /// GetShapeVMFromCache treats as an empty cache.
        /// </summary>
        private static List<ShapeBaseVM> GetSaveShapeVMList(Shape shape)
        {
            switch (shape.shapeType)
            {
                case ShapeType.msoTextBox:
                    return textShapeVMList;
                case ShapeType.msoPicture:
                    return imageShapeVMList;
                case ShapeType.msoGif:
                    return gifShapeVMList;
                case ShapeType.msoAudio:
                    return audioShapeVMList;
                case ShapeType.msoVideo:
                    return videoShapeVMList;
                case ShapeType.msoFourLine:
                    return fourlineShapeVMList;
                case ShapeType.msoReading:
                    return readingShapeVMList;
                case ShapeType.msoExercise:
                    return exerciseShapeVMList;
                case ShapeType.msoExerciseQ:
                    return exerciseQShapeVMList;
                case ShapeType.msoWord:
                    return wordShapeVMList;
                case ShapeType.msoGridTable:
                    return gridTableShapeVMList;
                case ShapeType.msoGraphic:
                    return graphicShapeVMList;
                case ShapeType.msoQuestionTrunk:
                    return questionTrunkShapeVMList;
                case ShapeType.msoQuestionArrow:
                    return questionArrowShapeVMList;
                case ShapeType.msoQuestionTarget:
                    return questionTargetShapeVMList;
                case ShapeType.msoQuestionAnswer:
                    return questionAnswerShapeVMList;
                case ShapeType.msoQuestionReset:
                    return questionResetShapeVMList;
                case ShapeType.msoBookReading:
                    return bookReadingShapeVMList;
                case ShapeType.msoNetPad:
                    return netPadShapeVMList;
                case ShapeType.msoChineseCharacter:
                    return chineseCharacterShapeVMList;
            }
            return null;
        }
        private static ShapeBaseVM GetShapeVMFromCache(Shape shape)
        {
            ShapeBaseVM result = null;
            var shapeVMList = GetSaveShapeVMList(shape);
            if (shapeVMList != null)
            {
                foreach (var one in shapeVMList)
                {
                    // Takes the first free entry in list order and binds the shape to it; IfCanUse
                    // itself is not changed here.
                    if (!one.IfCanUse)
                    {
                        result = one;
                        result.Shape = shape;
                        break;
                    }
                }
            }
            return result;
        }
        private static ShapeBaseVM CreateShapeVM(Shape shape)
        {
            ShapeBaseVM vm = null;
            //根据shape类型创建vm
            switch (shape.shapeType)
            {
                case ShapeType.msoAudio:
                    vm = new AudioShapeVM();
                    break;
                case ShapeType.msoExercise:
                    vm = new ExerciseShapeVM();
                    break;
                case ShapeType.msoExerciseQ:
                    vm = new ExerciseQShapeVM();
                    break;
                case ShapeType.msoFourLine:
                    vm = new FourLineShapeVM();
                    break;
                case ShapeType.msoGif:
                    vm = new GifShapeVM();
                    break;
                case ShapeType.msoGridTable:
                    vm = new GridTableShapeVM();
                    break;
                case ShapeType.msoPicture:
                    vm = new ImageShapeVM();
                    break;
                case ShapeType.msoReading:
                    vm = new ReadingShapeVM();
                    break;
                case ShapeType.msoTextBox:
                    vm = new TextShapeVM();
                    break;
                case ShapeType.msoVideo:
                    vm = new VideoShapeVM();
                    break;
                case ShapeType.msoWord:
                    vm = new WordShapeVM();
                    break;
                case ShapeType.msoQuestionTrunk:
                    vm = new QuestionTrunkShapeVM();
                    break;
                case ShapeType.msoQuestionArrow:
                    vm = new QuestionArrowShapeVM();
                    break;
                case ShapeType.msoQuestionTarget:
                    vm = new QuestionTargetShapeVM();
                    break;
                case ShapeType.msoQuestionAnswer:
                    vm = new QuestionAnswerShapeVM();
                    break;
                case ShapeType.msoQuestionReset:
                    vm = new QuestionResetShapeVM();
                    break;
                case ShapeType.msoGraphic:
                    vm = new GraphicShapeVM();
                    break;
                case ShapeType.msoBookReading:
                    vm = new BookReadingShapeVM();
                    break;
                case ShapeType.msoNetPad:
                    vm = new NetPadShapeVM();
                    break;
                case ShapeType.msoChineseCharacter:
                    vm = new ChineseCharacterShapeVM();
                    break;
                // Unsupported types return null here without registering anything.
                default:
                    return null;
            }
            if (vm != null)
            {
                vm.Shape = shape;
                // A new view model goes into both its type list and ShapeVMList, which is how
                // later calls find it for reuse and for sorting.
                GetSaveShapeVMList(shape).Add(vm);
                ShapeVMList.Add(vm);
            }
            return vm;
        }
    }
}
