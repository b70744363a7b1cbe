/*
 * Keeps a linear undo/redo history for the slide editor. Editor code records changes through
 * AddAction or one of the wrapper methods, which run a caller-supplied delegate between two
 * fastJSON deep-copy snapshots of the selected shapes' style, text or extension data and store
 * both snapshots with the live targets. BackAction and ForwardAction move through one static list
 * with a cursor, ActionIndex, and reapply the old or new value for the entry's ActionType. They
 * then select the affected slide and refresh the attribute panel and the toolbar buttons.
 * Recording while undone entries exist discards them, and back-to-back entries with the same type
 * and combine tag are folded into one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>
    /// Static holder of the history with no instance members, so all callers share one list and one
    /// cursor.
    /// </summary>
    public class ActionManager
    {
        /// <summary>
        /// Recorded actions in the order they were applied; entries after ActionIndex are undone
        /// ones that ForwardAction can replay until the next recording truncates them.
        /// </summary>
        private static List<ActionItem> ActionList = new List<ActionItem>();
        /// <summary>
        /// 数目+1才是总数
        /// </summary>
        private static int ActionIndex = -1;

        /// <summary>
        /// Cached combine-tag suffix built by GetTag; it stays fixed until ClearTag empties it, so
        /// it names the slide and selection that were current when it was first built.
        /// </summary>
        private static string tag = "";

        /// <summary>
        /// 用来判断合并属性操作
        /// </summary>
        /// <returns></returns>
        private static string GetTag()
        {
            // Built only when empty. Example: slide id 7 with selected shapes 3 and 5 gives
            // ",Slide-7,Shape-,3,5"; a null Slide leaves the slide part empty through the ?.
            // operator and string concatenation.
            if (string.IsNullOrEmpty(tag))
            {
                tag = ",Slide-" + PrepareEditorVM.Instance.Slide?.id + ",Shape-";
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    tag += "," + PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.id;
                }
            }
            return tag;
        }
        /// <summary>
        /// Makes the next GetTag call rebuild from the current slide and selection, which starts a
        /// new merge group for the selection-based wrappers.
        /// </summary>
        public static void ClearTag()
        {
            tag = "";
        }

        /// <summary>
        /// Undo is possible while the cursor points at an applied entry; -1 means nothing is
        /// applied.
        /// </summary>
        public static bool CanBack()
        {
            if (ActionIndex >= 0)
                return true;
            return false;
        }
        /// <summary>
        /// Redo is possible while entries exist after the cursor. Example: with Count 4,
        /// ActionIndex 1 gives true and ActionIndex 3 gives false.
        /// </summary>
        public static bool CanForward()
        {
            if (ActionIndex < ActionList.Count - 1)
                return true;
            return false;
        }
        /// * ShapeAdd,
        //* ShapeDelete,
        //* ShapeIndexChange,
        //* ShapeTextChange,
        //* ShapeCommonAttribute,
        //* ShapeTotalAttribute,
        //* ShapeTextAttribute,
        //* ShapeExtensionAttribute,
        //* SlideAdd,
        //* SlideDelete,
        //* SlideIndexChange,
        //* SlideBackground,
        //* SlideAnimation
        public static void AddAction(ActionType type, object target, object newValue = null, object oldValue = null, string combinetag = null)
        {
            // Records against the slide currently selected in the slide list.
            AddAction(type, SlideListVM.Instance.CurrentIndex, target, newValue, oldValue, combinetag);
        }

        /// <summary>
        /// target, newValue and oldValue are untyped; BackAction and ForwardAction cast them per
        /// ActionType, so callers must store the types each branch expects, e.g. List&lt;Shape&gt;
        /// with List&lt;int&gt; positions for ShapeAdd and ShapeDelete, boxed ints for
        /// SlideIndexChange, and a two-element string array for SlideBackground.
        /// </summary>
        public static void AddAction(ActionType type, int slideIndex, object target, object newValue = null, object oldValue = null, string combinetag = null)
        {
            // Recording after an undo drops the redo tail. Example: Count 5 and ActionIndex 2
            // removes 5 - 1 - 2 = 2 entries starting at index 3. With ActionIndex -1 the whole
            // list is removed.
            if (ActionList.Count > 0 && ActionIndex < ActionList.Count - 1)
            {
                ActionList.RemoveRange(ActionIndex + 1, ActionList.Count - 1 - ActionIndex);
            }

            //如果是可以合并的属性更改，那么合并原先的更改
            if (ActionList.Count > 0 && !string.IsNullOrEmpty(combinetag) && type == ActionList[ActionList.Count - 1].type
                && combinetag == ActionList[ActionList.Count - 1].combinetag)
            {
                // After the truncation above, the last entry is the one at ActionIndex, so only
                // the most recent applied action can absorb a merge. A merge keeps that entry's
                // oldValue, target and slideIndex and takes only the latest newValue, so one undo
                // returns to the state before the whole run of edits; the cursor and toolbar are
                // left unchanged.
                ActionList[ActionList.Count - 1].newValue = newValue;
            }
            else
            {
                // A null or empty combinetag always lands here, so such actions are never merged.
                ActionList.Add(new ActionItem() { type = type, target = target, oldValue = oldValue, newValue = newValue, slideIndex = slideIndex, combinetag = combinetag });
                // The cursor moves onto the new entry, which is the last one after the truncation.
                ActionIndex++;
                TopToolBarVM.Instance.ResetBackAndForwardButton();
            }
        }

        /// <summary>
        /// Runs action between two deep-copy snapshots of each selected shape's shapeStyle, so the
        /// caller's edit is captured as old and new values. The three lists are filled by index
        /// from SelectShapeVMs, and undo and redo pair target[i] with the snapshot at i. A null or
        /// empty tagStart records an entry that never merges.
        /// </summary>
        public static void AddShapeCommonAttributeAction(Action action, string tagStart = null)
        {
            List<ShapeStyle> oldValue = new List<ShapeStyle>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                // A deep copy, so later edits to the live style do not alter the stored old value.
                oldValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.shapeStyle));
            }
            // The delegate performs the actual edit; if it throws, the exception propagates and
            // nothing is recorded.
            action();
            List<ShapeStyle> newValue = new List<ShapeStyle>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                newValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.shapeStyle));
            }
            List<Shape> target = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                target.Add(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape);
            }
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + GetTag();
            AddAction(ActionType.ShapeCommonAttribute, target, newValue, oldValue, combineTag);
        }

        /// <summary>
        /// Single-shape form for a shape passed in directly; the merge tag uses the shape's id
        /// instead of GetTag, so repeated edits of one shape merge whatever the cached selection
        /// tag holds.
        /// </summary>
        public static void AddShapeCommonAttributeActionWithShape(Shape shape, Action action, string tagStart = null)
        {
            List<ShapeStyle> oldValue = new List<ShapeStyle> { fastJSON.JSON.DeepCopy(shape.shapeStyle) };
            action();
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + shape.id;
            AddAction(ActionType.ShapeCommonAttribute, new List<Shape> { shape }, new List<ShapeStyle> { fastJSON.JSON.DeepCopy(shape.shapeStyle) }, oldValue, combineTag);
        }


        /// <summary>
        /// Same snapshot pattern as AddShapeCommonAttributeAction, applied to each selected shape's
        /// TextRange and recorded as ShapeTextAttribute.
        /// </summary>
        public static void AddShapeTextAttributeAction(Action action, string tagStart = null)
        {
            List<TextRange> oldValue = new List<TextRange>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                oldValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.TextRange));
            }
            action();
            List<TextRange> newValue = new List<TextRange>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                newValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.TextRange));
            }
            List<Shape> target = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                target.Add(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape);
            }
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + GetTag();
            AddAction(ActionType.ShapeTextAttribute, target, newValue, oldValue, combineTag);
        }

        /// <summary>
        /// Single-shape TextRange form; the old value is deep-copied before action runs, and the
        /// merge tag is tagStart followed by the shape id.
        /// </summary>
        public static void AddShapeTextAttributeActionWithShape(Shape shape, Action action, string tagStart = null)
        {
            List<TextRange> oldValue = new List<TextRange> { fastJSON.JSON.DeepCopy(shape.TextRange) };
            action();
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + shape.id;
            AddAction(ActionType.ShapeTextAttribute, new List<Shape> { shape }, new List<TextRange> { shape.TextRange }, oldValue, combineTag);
        }


        /// <summary>
        /// Same snapshot pattern for extensionStyle, recorded as ShapeExtensionAttribute; undoing
        /// or redoing such an entry also sends a media refresh when the first target is a graphic.
        /// </summary>
        public static void AddShapeExtensionAttributeAction(Action action, string tagStart = null)
        {
            List<ExtensionStyle> oldValue = new List<ExtensionStyle>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                oldValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.extensionStyle));
            }
            action();
            List<ExtensionStyle> newValue = new List<ExtensionStyle>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                newValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape.extensionStyle));
            }
            List<Shape> target = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                target.Add(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape);
            }
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + GetTag();
            AddAction(ActionType.ShapeExtensionAttribute, target, newValue, oldValue, combineTag);
        }

        /// <summary>
        /// Single-shape extensionStyle form with a shape-id merge tag.
        /// </summary>
        public static void AddShapeExtensionAttributeActionWithShape(Shape shape, Action action, string tagStart = null)
        {
            List<ExtensionStyle> oldValue = new List<ExtensionStyle> { fastJSON.JSON.DeepCopy(shape.extensionStyle) };
            action();
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + shape.id;
            AddAction(ActionType.ShapeExtensionAttribute, new List<Shape> { shape }, new List<ExtensionStyle> { fastJSON.JSON.DeepCopy(shape.extensionStyle) }, oldValue, combineTag);
        }


        /// <summary>
        /// Snapshots whole Shape objects; undo and redo copy back only the shapeStyle, TextRange
        /// and extensionStyle parts that are non-null in the snapshot.
        /// </summary>
        public static void AddShapeTotalAttributeAction(Action action, string tagStart = null)
        {
            List<Shape> oldValue = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                oldValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape));
            }
            action();
            List<Shape> newValue = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                newValue.Add(fastJSON.JSON.DeepCopy(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape));
            }
            List<Shape> target = new List<Shape>();
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                target.Add(PrepareEditorVM.Instance.SelectShapeVMs[i].Shape);
            }
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + GetTag();
            AddAction(ActionType.ShapeTotalAttribute, target, newValue, oldValue, combineTag);
        }

        /// <summary>
        /// Single-shape whole-Shape form; both snapshots are deep copies, taken before and after
        /// action.
        /// </summary>
        public static void AddShapeTotalAttributeActionWithShape(Shape shape, Action action, string tagStart = null)
        {
            List<Shape> oldValue = new List<Shape> { fastJSON.JSON.DeepCopy(shape) };
            action();
            string combineTag = null;
            if (!string.IsNullOrEmpty(tagStart))
                combineTag = tagStart + shape.id;
            AddAction(ActionType.ShapeTotalAttribute, new List<Shape> { shape }, new List<Shape> { fastJSON.JSON.DeepCopy(shape) }, oldValue, combineTag);
        }

        /// <summary>
        /// Records the current slide's animation timeline before and after action. A null timeLine
        /// yields an empty collection, so undoing from that state sets timeLine to an empty
        /// collection rather than null. No combine tag is passed, so timeline entries never merge.
        /// </summary>
        public static void AddSlideTimelineAction(Action action)
        {
            ObservableCollection<ZAnimation> oldValue = new ObservableCollection<ZAnimation>();
            if (PrepareEditorVM.Instance.Slide.timeLine != null)
            {
                foreach (var item in PrepareEditorVM.Instance.Slide.timeLine)
                {
                    oldValue.Add(fastJSON.JSON.DeepCopy(item));
                }
            }

            action();

            ObservableCollection<ZAnimation> newValue = new ObservableCollection<ZAnimation>();
            if (PrepareEditorVM.Instance.Slide.timeLine != null)
            {
                foreach (var item in PrepareEditorVM.Instance.Slide.timeLine)
                {
                    newValue.Add(fastJSON.JSON.DeepCopy(item));
                }
            }
            // The Slide object itself is the target, while slideIndex comes from the slide list's
            // current index through the shorter overload.
            AddAction(ActionType.SlideAnimation, PrepareEditorVM.Instance.Slide, newValue, oldValue);
        }

        /// <summary>
        /// Undoes the entry at the cursor. The cursor is decremented before the switch, so if
        /// applying the entry throws, the catch logs it and the entry still counts as undone. With
        /// nothing to undo, only the toolbar refresh runs.
        /// </summary>
        public static void BackAction()
        {
            try
            {
                if (CanBack())
                {
                    ActionItem item = ActionList[ActionIndex];
                    ActionIndex--;
                    // Each branch casts target and values with as; a value stored with another
                    // type becomes null, and the resulting exception is caught below.
                    switch (item.type)
                    {
                        case ActionType.ShapeAdd:
                            {
                                // Undoing an add removes each recorded shape from its slide's
                                // shape list and returns its view model to the pool, then selects
                                // that slide.
                                Slide s = PrepareVM.Instance.Presentation.slides[item.slideIndex];
                                foreach (var shape in item.target as List<Shape>)
                                {
                                    s.shapes.Remove(shape);
                                    ShapeVMPoolManager.RecycleOneShapeVM(shape);
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshSelect, null, null, null);
                                break;
                            }
                        case ActionType.ShapeDelete:
                            {
                                Slide s = PrepareVM.Instance.Presentation.slides[item.slideIndex];
                                List<Shape> shapes = item.target as List<Shape>;
                                // For a delete, newValue holds the positions the shapes had before
                                // removal.
                                List<int> shapeIndexes = item.newValue as List<int>;
                                shapes.Sort((s1, s2) => s.shapes.IndexOf(s1) - s.shapes.IndexOf(s2));
                                // Ascending positions keep each insert valid: deleting positions 1
                                // and 3 from [A,B,C,D] leaves [A,C]; inserting B at 1 gives
                                // [A,B,C], then D at 3 gives [A,B,C,D]. Inserting at 3 first would
                                // throw on the two-element list.
                                shapeIndexes.Sort((i1, i2) => i1 - i2);

                                //删除，那么撤回时应该从小到大加，索引可以保证是正确的
                                //并不是CurrentSlide
                                if (item.slideIndex == SlideListVM.Instance.CurrentIndex)
                                {
                                    for (int i = 0; i < shapes.Count; i++)
                                    {
                                        // On the slide shown in the editor, AddNewShape places the
                                        // shape at its recorded position through the editor view
                                        // model.
                                        PrepareEditorVM.Instance.AddNewShape(shapes[i], shapeIndexes[i], false);
                                    }
                                    MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshSelect, null, null, null);
                                }
                                else
                                {
                                    for (int i = 0; i < shapes.Count; i++)
                                    {
                                        // Other slides get only their model list updated, by a
                                        // direct insert at the recorded position.
                                        s.shapes.Insert(shapeIndexes[i], shapes[i]);
                                    }
                                    //只是刷新操作界面
                                    SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                }
                                break;
                            }
                        case ActionType.ShapeIndexChange:
                            {
                                List<Shape> shapes = item.target as List<Shape>;
                                List<int> oldValue = item.oldValue as List<int>;
                                // oldValue holds the shapes' previous z-order positions, which are
                                // handed to ExchangeShapesIndex for the recorded slide.
                                ShapeSortIndexManager.ExchangeShapesIndex(PrepareVM.Instance.Presentation.slides[item.slideIndex], shapes, oldValue, false);
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                break;
                            }
                        // Text edits store whole RTF strings; undo writes the old string back onto
                        // the stored TextRange.
                        case ActionType.ShapeTextChange:
                            (item.target as TextRange).Rtf = item.oldValue as String;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            break;
                        // Only non-null parts of the snapshot are assigned, so a part that was
                        // null in the snapshot stays as it is on the live shape.
                        case ActionType.ShapeTotalAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<Shape> temp = item.oldValue as List<Shape>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    if (temp[i].shapeStyle != null)
                                    {
                                        target[i].shapeStyle = temp[i].shapeStyle;
                                    }
                                    if (temp[i].TextRange != null)
                                    {
                                        target[i].TextRange = temp[i].TextRange;
                                    }
                                    if (temp[i].extensionStyle != null)
                                    {
                                        target[i].extensionStyle = temp[i].extensionStyle;
                                    }
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        // Style, text and extension undo assign the stored snapshot object at the
                        // same index onto the live shape; a snapshot list shorter than target
                        // throws, and the catch logs it.
                        case ActionType.ShapeCommonAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<ShapeStyle> temp = item.oldValue as List<ShapeStyle>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].shapeStyle = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        case ActionType.ShapeTextAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<TextRange> temp = item.oldValue as List<TextRange>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].TextRange = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        case ActionType.ShapeExtensionAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<ExtensionStyle> temp = item.oldValue as List<ExtensionStyle>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].extensionStyle = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                // Only the first target's type decides the media refresh, and
                                // Count is checked first so an empty target list skips it.
                                AttributeListVM.Instance.UpdateShow(true);
                                //动画画面要刷新
                                if (target.Count > 0 && target[0].shapeType == ShapeType.msoGraphic)
                                    MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshMedia, null, null, null);
                                break;
                            }
                        // Undoing a slide add removes its item and keeps the selection on the same
                        // slide. Example: with five slides, current 3 and removed 1, current
                        // becomes 2; removing the current slide 2 selects 1. A view model not
                        // found in the list (-1) leaves CurrentIndex untouched.
                        case ActionType.SlideAdd:
                            {
                                SlideItemVM slideItemVM = item.target as SlideItemVM;
                                int removedIndex = SlideListVM.Instance.SlideItemVMs.IndexOf(slideItemVM);
                                int currentIndex = SlideListVM.Instance.CurrentIndex;
                                slideItemVM.Remove();
                                if (currentIndex >= removedIndex && removedIndex != -1)
                                    SlideListVM.Instance.CurrentIndex = currentIndex - 1;
                                break;
                            }
                        // Undoing a delete assigns the recorded position to the item's Sort and
                        // selects that position; ForwardAction uses the same two steps to redo a
                        // SlideAdd.
                        case ActionType.SlideDelete:
                            (item.target as SlideItemVM).Sort = item.slideIndex;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            break;
                        // Undo drags from the new position back to the old one; both values are
                        // unboxed with (int), so they must be stored as boxed ints.
                        case ActionType.SlideIndexChange:
                            SlideListVM.Instance.DragChange((int)item.newValue, (int)item.oldValue, false);
                            break;
                        // Cases without braces share one scope across the switch, so their locals
                        // need distinct names. The background array holds the color at 0 and the
                        // image at 1.
                        case ActionType.SlideBackground:
                            Slide backgroundSlide = item.target as Slide;
                            string[] background = item.oldValue as string[];
                            backgroundSlide.BackgroundColor = background[0];
                            backgroundSlide.BackgroundImage = background[1];
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                        // The stored collection itself becomes the timeline; it is not copied
                        // again here.
                        case ActionType.SlideAnimation:
                            Slide timelineSlide = item.target as Slide;
                            timelineSlide.timeLine = item.oldValue as ObservableCollection<ZAnimation>;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                        // The page-level animation is stored as one ZAnimation and swapped in from
                        // oldValue.
                        case ActionType.SlidePageAnimation:
                            Slide pageAnimationSlide = item.target as Slide;
                            pageAnimationSlide.slideAnimation = item.oldValue as ZAnimation;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                    }
                }
                // Runs whether or not an entry was undone, so the buttons reflect the new cursor;
                // it is skipped when an exception reaches the catch.
                TopToolBarVM.Instance.ResetBackAndForwardButton();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that the undo
                // failed.
                LogHelper.Log("行为回退失败" + ex.ToString());
            }
        }

        /// <summary>
        /// Redo mirrors BackAction: the cursor is incremented before the entry is read, so it ends
        /// on the replayed entry even when applying it throws.
        /// </summary>
        public static void ForwardAction()
        {
            try
            {
                if (CanForward())
                {
                    ActionIndex++;
                    ActionItem item = ActionList[ActionIndex];
                    switch (item.type)
                    {
                        case ActionType.ShapeAdd:
                            {
                                Slide s = PrepareVM.Instance.Presentation.slides[item.slideIndex];
                                List<Shape> shapes = item.target as List<Shape>;
                                // For an add, newValue holds the positions the shapes were added
                                // at; they are inserted in ascending order for the same reason as
                                // when undoing a delete.
                                List<int> shapeIndexes = item.newValue as List<int>;

                                shapes.Sort((s1, s2) => s.shapes.IndexOf(s1) - s.shapes.IndexOf(s2));
                                shapeIndexes.Sort((i1, i2) => i1 - i2);
                                //只添加当前页面的
                                if (item.slideIndex == SlideListVM.Instance.CurrentIndex)
                                {
                                    for (int i = 0; i < shapes.Count; i++)
                                    {
                                        PrepareEditorVM.Instance.AddNewShape(shapes[i], shapeIndexes[i], false);
                                    }
                                    MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshSelect, null, null, null);
                                }
                                else
                                {
                                    for (int i = 0; i < shapes.Count; i++)
                                    {
                                        s.shapes.Insert(shapeIndexes[i], shapes[i]);
                                    }
                                    //只是刷新操作界面
                                    SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                }

                                break;
                            }
                        // Redoing a delete removes the shapes again and recycles their view
                        // models, as undoing an add does.
                        case ActionType.ShapeDelete:
                            {
                                Slide s = PrepareVM.Instance.Presentation.slides[item.slideIndex];
                                foreach (var shape in item.target as List<Shape>)
                                {
                                    s.shapes.Remove(shape);
                                    ShapeVMPoolManager.RecycleOneShapeVM(shape);
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshSelect, null, null, null);
                                break;
                            }
                        case ActionType.ShapeIndexChange:
                            {
                                List<Shape> shapes = item.target as List<Shape>;
                                List<int> newValue = item.newValue as List<int>;
                                // newValue holds the z-order positions after the change.
                                ShapeSortIndexManager.ExchangeShapesIndex(PrepareVM.Instance.Presentation.slides[item.slideIndex], shapes, newValue, false);
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                break;
                            }
                        // Writes the new RTF string back onto the stored TextRange.
                        case ActionType.ShapeTextChange:
                            (item.target as TextRange).Rtf = item.newValue as String;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            break;
                        // Same partial restore as in BackAction, using the after-snapshot.
                        case ActionType.ShapeTotalAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<Shape> temp = item.newValue as List<Shape>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    if (temp[i].shapeStyle != null)
                                    {
                                        target[i].shapeStyle = temp[i].shapeStyle;
                                    }
                                    if (temp[i].TextRange != null)
                                    {
                                        target[i].TextRange = temp[i].TextRange;
                                    }
                                    if (temp[i].extensionStyle != null)
                                    {
                                        target[i].extensionStyle = temp[i].extensionStyle;
                                    }
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        case ActionType.ShapeCommonAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<ShapeStyle> temp = item.newValue as List<ShapeStyle>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].shapeStyle = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        case ActionType.ShapeTextAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<TextRange> temp = item.newValue as List<TextRange>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].TextRange = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                break;
                            }
                        case ActionType.ShapeExtensionAttribute:
                            {
                                List<Shape> target = item.target as List<Shape>;
                                List<ExtensionStyle> temp = item.newValue as List<ExtensionStyle>;
                                for (int i = 0; i < target.Count; i++)
                                {
                                    target[i].extensionStyle = temp[i];
                                }
                                SlideListVM.Instance.CurrentIndex = item.slideIndex;
                                AttributeListVM.Instance.UpdateShow(true);
                                //动画画面要刷新
                                if (target.Count > 0 && target[0].shapeType == ShapeType.msoGraphic)
                                    MessengerHelper.Send((int)Mediator.PrepareEditor_RefreshMedia, null, null, null);
                                break;
                            }
                        // Redoing an add restores the item through Sort and selects its position,
                        // the same steps that undo a delete.
                        case ActionType.SlideAdd:
                            (item.target as SlideItemVM).Sort = item.slideIndex;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            break;
                        // Redoing a delete repeats the remove-and-shift logic used to undo an add.
                        case ActionType.SlideDelete:
                            {
                                SlideItemVM slideItemVM = item.target as SlideItemVM;
                                int removedIndex = SlideListVM.Instance.SlideItemVMs.IndexOf(slideItemVM);
                                int currentIndex = SlideListVM.Instance.CurrentIndex;
                                slideItemVM.Remove();
                                if (currentIndex >= removedIndex && removedIndex != -1)
                                    SlideListVM.Instance.CurrentIndex = currentIndex - 1;
                                break;
                            }
                        // Redo drags from old to new, the reverse of the undo call.
                        case ActionType.SlideIndexChange:
                            SlideListVM.Instance.DragChange((int)item.oldValue, (int)item.newValue, false);
                            break;
                        // Background redo assigns the after values in the same color-then-image
                        // order that undo uses for the before values.
                        case ActionType.SlideBackground:
                            Slide backgroundSlide = item.target as Slide;
                            string[] background = item.newValue as string[];
                            backgroundSlide.BackgroundColor = background[0];
                            backgroundSlide.BackgroundImage = background[1];
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                        // Timeline redo installs the stored after-collection directly.
                        case ActionType.SlideAnimation:
                            Slide timelineSlide = item.target as Slide;
                            timelineSlide.timeLine = item.newValue as ObservableCollection<ZAnimation>;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                        // Page-animation redo swaps in the stored after-value.
                        case ActionType.SlidePageAnimation:
                            Slide pageAnimationSlide = item.target as Slide;
                            pageAnimationSlide.slideAnimation = item.newValue as ZAnimation;
                            SlideListVM.Instance.CurrentIndex = item.slideIndex;
                            AttributeListVM.Instance.UpdateShow(true);
                            break;
                    }
                }
                // Refreshes the buttons for the new cursor even when nothing was redone.
                TopToolBarVM.Instance.ResetBackAndForwardButton();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, as in BackAction.
                LogHelper.Log("行为前进失败" + ex.ToString());
            }
        }

        /// <summary>
        /// Drops all history and resets the cursor to empty; the cached merge tag is left as it is
        /// and only ClearTag empties it.
        /// </summary>
        public static void ClearAction()
        {
            ActionList.Clear();
            ActionIndex = -1;
            TopToolBarVM.Instance.ResetBackAndForwardButton();
        }
    }
}
