/*
 * Changes the stacking order of shapes on the current slide, where a shape's position in the
 * slide's shapes collection is its order. Moving up or down computes one contiguous target block
 * for the selection, ExchangeShapesIndex removes and reinserts the shapes there and records a
 * ShapeIndexChange action, and ResetShapeVMSort copies each shape's position into its view model's
 * Sort value.
 */
using System.Collections.Generic;
using static DalviTra.ActionManager;

namespace DalviTra
{
    public class ShapeSortIndexManager
    {
        /// <summary>
        /// 选中形状上移
        /// </summary>
        public static void ShapesMoveUp()
        {
            //选中形状的最上面一个下面需要空出足够的位置
            var maxIndex = 0;
            foreach (var one in PrepareEditorVM.Instance.SelectShapeVMs)
            {
                if (maxIndex< PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape))
                {
                    maxIndex = PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape);
                }
            }
            // The block's top edge goes one above the highest selected shape, unless that shape is
            // already last.
            if (maxIndex< PrepareEditorVM.Instance.Slide.shapes.Count-1)
            {
                maxIndex++;
            }

            // The start is chosen so the block ends at maxIndex. Example: six shapes, selection at
            // 1 and 3; maxIndex 3 becomes 4, start is 4 + 1 - 2 = 3, so the shapes land at 3 and
            // 4.
            var newStartIndex = maxIndex + 1- PrepareEditorVM.Instance.SelectShapeVMs.Count;
            ExchangeShapesIndex(PrepareEditorVM.Instance.SelectShapeVMs, newStartIndex);
        }

        /// <summary>
        /// 选中形状下移
        /// </summary>
        public static void ShapesMoveDown()
        {
            //选中形状的最下面一个上面需要空出足够的位置
            var minIndex = PrepareEditorVM.Instance.Slide.shapes.Count-1;
            foreach (var one in PrepareEditorVM.Instance.SelectShapeVMs)
            {
                if (minIndex > PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape))
                {
                    minIndex = PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape);
                }
            }
            // The block starts one below the lowest selected shape, unless that shape is already
            // at 0. Example: a selection at 2 and 4 moves to 1 and 2.
            if (minIndex>0)
            {
                minIndex--;
            }

            ExchangeShapesIndex(PrepareEditorVM.Instance.SelectShapeVMs, minIndex);
        }
        /// <summary>
        /// 交换形状的排序
        /// </summary>
        /// <param name="vms"></param>
        /// <param name="startIndex"></param>
        public static void ExchangeShapesIndex(List<ShapeBaseVM> vms, int startIndex)
        {
            var shapes = new List<Shape>();
            var indexs = new List<int>();
            for (int i = 0; i < vms.Count; i++)
            {
                shapes.Add(vms[i].Shape);
                indexs.Add(startIndex + i);
            }
            ExchangeShapesIndex(PrepareEditorVM.Instance.Slide, shapes, indexs);
        }
        /// <summary>
        /// 交换形状的排序
        /// </summary>
        /// <param name="slide"></param>
        /// <param name="shapes"></param>
        /// <param name="indexs"></param>
        public static void ExchangeShapesIndex(Slide slide, List<Shape> shapes, List<int> indexs, bool ifRecordAction = true)
        {
            //按照旧index进行排序
            shapes.Sort((s1, s2) => { return slide.shapes.IndexOf(s1) - slide.shapes.IndexOf(s2); });
            // Both lists are sorted in place, shapes by current position and targets ascending, so
            // the lowest shape goes to the lowest target and the selection keeps its relative
            // order; the caller's lists are changed too.
            indexs.Sort((i1, i2) => { return i1 - i2; });
            var oldIndexs = new List<int>();
            foreach (var one in shapes)
                oldIndexs.Add(slide.shapes.IndexOf(one));
            //交换
            foreach (var one in shapes)
                slide.shapes.Remove(one);
            // All shapes are removed first, then inserted at ascending targets, so each earlier
            // insert is already in place when a later index is applied.
            for (int i = 0; i < shapes.Count; i++)
                slide.shapes.Insert(indexs[i], shapes[i]);
            // Sort values are refreshed from the editor's current slide, not from the slide
            // argument.
            ResetShapeVMSort();
            if (ifRecordAction)
            {
                ActionManager.AddAction(ActionType.ShapeIndexChange, shapes, indexs, oldIndexs);
            }
        }

        /// <summary>
        /// 一键更新排序
        /// </summary>
        /// <param name="oneVM"></param>
        public static void ResetShapeVMSort(ShapeBaseVM oneVM = null)
        {
            // Does nothing without a current slide; a shape that is not on that slide gets Sort -1
            // from IndexOf.
            if (PrepareEditorVM.Instance.Slide == null || PrepareEditorVM.Instance.Slide.shapes == null)
                return;
            if (oneVM != null)
            {
                oneVM.Sort = PrepareEditorVM.Instance.Slide.shapes.IndexOf(oneVM.Shape);
                return;
            }
            // Only pooled view models whose IfCanUse is true are updated; the pool treats the
            // others as free.
            foreach (var one in ShapeVMPoolManager.ShapeVMList)
            {
                if (!one.IfCanUse)
                    continue;
                one.Sort = PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape);
            }
        }

    }
}
