/*
 * Implements copy, paste and delete for the slide editor. Copy keeps references to the selected
 * shapes, or to the current slide when nothing is selected or a slide copy is forced, in static
 * fields together with the presentation folder they came from, and writes a single space to the
 * system clipboard. Paste prefers external clipboard text, images and files, and uses those static
 * fields only when the clipboard holds none of them or just that space. Pastes and deletes
 * register ActionManager actions, and shape deletes also clear timeline entries and return view
 * models to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using static DalviTra.ActionManager;

namespace DalviTra
{
    public class ShapeOrSlideCopyManager
    {
        public static List<Shape> CurrentCopyShapeList;
        /// <summary>
        /// Holds either the copied shapes or the copied slide; Copy sets one and nulls the other,
        /// and Paste checks the shape list first.
        /// </summary>
        public static Slide CurrentCopySlide;

        /// <summary>
        /// Presentation unzip folder at copy time; Paste compares it with the current folder to
        /// decide whether resource files must be copied across.
        /// </summary>
        public static string CopyResourcePath = "";
        /// <summary>
        /// 复制当前选中形状
        /// </summary>
        public static void Copy(bool ifForceSlide = false)
        {
            // Only shape references are stored, not clones; cloning happens at paste time, so
            // changes made to the source shapes before pasting show up in the pasted copies.
            CopyResourcePath = PrepareVM.Instance.PresentationDbModel.unzip_path;
            // A forced slide copy ignores the selection, and an empty selection also copies the
            // whole current slide.
            if (!ifForceSlide && PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                CurrentCopyShapeList = new List<Shape>();
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    CurrentCopyShapeList.Add(shapeVM.Shape);
                }
                CurrentCopySlide = null;
            }
            else
            {
                CurrentCopySlide = PrepareEditorVM.Instance.Slide;
                CurrentCopyShapeList = null;
            }
            // Paste treats this single-space text as no text, so after a copy it falls through to
            // the internal shape or slide branch instead of pasting the space.
            CommonUtils.SetClipboard(" ");//防止系统复制由于剪切板相同而不写入
        }

        /// <summary>
        /// 粘贴形状
        /// </summary>
        public static void Paste()
        {
            // Order of checks: non-empty text other than the single-space marker, then an image,
            // then a file list, and only then the internally copied shapes or slide.
            if (System.Windows.Clipboard.ContainsText() && !string.IsNullOrEmpty(System.Windows.Clipboard.GetText())
                && !System.Windows.Clipboard.GetText().Equals(" "))
            {
                try
                {
                    var shape = ShapeFactory.TextShapeFromClipboard(System.Windows.Clipboard.GetText());
                    // The pasted shape is moved to the last pointer-down point only when nothing
                    // is selected; a point of exactly (0, 0) counts as no point, so the factory
                    // position is kept.
                    if (PrepareEditorVM.Instance.SelectShapeVMs.Count == 0)
                    {
                        if (PrepareEditorVM.Instance.DownPoint.X != 0 || PrepareEditorVM.Instance.DownPoint.Y != 0)
                        {
                            shape.shapeStyle.X = PrepareEditorVM.Instance.DownPoint.X;
                            shape.shapeStyle.Y = PrepareEditorVM.Instance.DownPoint.Y;
                        }
                    }
                    PrepareEditorVM.Instance.AddNewShape(shape);
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log("剪切板粘贴文本失败" + ex.ToString());
                }
            }
            else if (System.Windows.Clipboard.ContainsImage())
            {
                try
                {
                    // The bitmap converted from the clipboard image is disposed when the using
                    // block ends, after the shape has been built and added.
                    using (var img = ImageConvertHelper.ImageSourceToBitmap(System.Windows.Clipboard.GetImage()))
                    {
                        var shape = ShapeFactory.ImageShapeFromClipboard(img);
                        if (PrepareEditorVM.Instance.SelectShapeVMs.Count == 0)
                        {
                            if (PrepareEditorVM.Instance.DownPoint.X != 0 || PrepareEditorVM.Instance.DownPoint.Y != 0)
                            {
                                shape.shapeStyle.X = PrepareEditorVM.Instance.DownPoint.X;
                                shape.shapeStyle.Y = PrepareEditorVM.Instance.DownPoint.Y;
                            }
                        }
                        PrepareEditorVM.Instance.AddNewShape(shape);
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log("剪切板粘贴图片失败" + ex.ToString());
                }
            }
            else if (System.Windows.Clipboard.ContainsFileDropList())//复制的文件
            {
                try
                {
                    foreach (var one in System.Windows.Clipboard.GetFileDropList())
                    {
                        // PPT and Dalvitra files are skipped; every other dropped path is sent as
                        // its own EditorDrop message.
                        if (FileManager.GetFileType(one).Equals(FileManager.LocalFileType.PPT)
                            || FileManager.GetFileType(one).Equals(FileManager.LocalFileType.Dalvitra))
                        {
                            continue;
                        }
                        MessengerHelper.Send((ushort)PrepareEvents.EditorDrop, one, null, null);
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log("剪切板粘贴文件失败" + ex.ToString());
                }
            }
            else
            {
                // Reached when the clipboard holds none of the above, which includes the single
                // space written by Copy.
                if (CurrentCopyShapeList != null)//粘贴形状
                {
                    // Resources are copied only when pasting into a different unzip folder; each
                    // resource path is relative and is combined with both roots, and an existing
                    // file or folder at the destination is never overwritten.
                    if (!PrepareVM.Instance.PresentationDbModel.unzip_path.Equals(CopyResourcePath))//不在同一地址下复制的话把资源复制过去
                    {
                        var resourceList = new List<string>();
                        foreach (var one in CurrentCopyShapeList)
                        {
                            resourceList.AddRange(PresentationSaveManager.GetShapeResourceList(one));
                        }
                        foreach (var one in resourceList)
                        {
                            var oldPath = System.IO.Path.Combine(CopyResourcePath, one);
                            var newPath = System.IO.Path.Combine(PrepareVM.Instance.PresentationDbModel.unzip_path, one);
                            if (FileManager.IsFileExist(oldPath) && !FileManager.IsFileExist(newPath))
                            {
                                FileManager.CopyFileTo(oldPath, newPath, false);
                            }
                            else if (FileManager.IsDirectoryExist(oldPath) && !FileManager.IsDirectoryExist(newPath))
                            {
                                FileManager.CopyDirectoryTo(oldPath, newPath);
                            }
                        }
                    }

                    var newShapes = new List<Shape>();
                    foreach (var one in CurrentCopyShapeList)
                    {
                        var newShape = ShapeFactory.CopyShape(one);
                        newShapes.Add(newShape);
                        // The action for the whole batch is registered once below, after every
                        // clone is on the slide.
                        PrepareEditorVM.Instance.AddNewShape(newShape, -1, false);
                    }
                    // The pasted clones replace the copy buffer, so the next paste clones these
                    // new shapes rather than the originals.
                    CurrentCopyShapeList = newShapes;
                    for (int i = 0; i < newShapes.Count; i++)//批量选中
                    {
                        if (i == 0)//第一个清空
                        {
                            MessengerHelper.Send((ushort)PrepareEvents.SelectShape, newShapes[0].id, null, null);
                        }
                        else
                        {
                            MessengerHelper.Send((ushort)PrepareEvents.MultiSelectShape, newShapes[i].id, null, null);
                        }
                    }
                    // Indexes are read after all adds, so they are the final positions of the
                    // clones and pair one-to-one with newShapes in the ShapeAdd action.
                    var indexs = new List<int>();
                    for (int i = 0; i < newShapes.Count; i++)
                    {
                        indexs.Add(PrepareEditorVM.Instance.Slide.shapes.IndexOf(newShapes[i]));
                    }
                    ActionManager.AddAction(ActionType.ShapeAdd, newShapes, indexs);
                }
                else if (CurrentCopySlide != null)//粘贴部件
                {
                    if (!PrepareVM.Instance.PresentationDbModel.unzip_path.Equals(CopyResourcePath))//不在同一地址下复制的话把资源复制过去
                    {
                        var resourceList = PresentationSaveManager.GetSlideResourceList(CurrentCopySlide);
                        foreach (var one in resourceList)
                        {
                            var oldPath = System.IO.Path.Combine(CopyResourcePath, one);
                            var newPath = System.IO.Path.Combine(PrepareVM.Instance.PresentationDbModel.unzip_path, one);
                            if (FileManager.IsFileExist(oldPath) && !FileManager.IsFileExist(newPath))
                            {
                                FileManager.CopyFileTo(oldPath, newPath, false);
                            }
                            else if (FileManager.IsDirectoryExist(oldPath) && !FileManager.IsDirectoryExist(newPath))
                            {
                                FileManager.CopyDirectoryTo(oldPath, newPath);
                            }
                        }
                    }
                    // The deep copy becomes the new buffer, so repeated pastes each clone the last
                    // pasted slide and each gets a fresh id.
                    CurrentCopySlide = SlideFactory.CopySlide(CurrentCopySlide);
                    // The new slide item is built for the position just after the current one; the
                    // current index is then moved to it and recorded in the SlideAdd action.
                    // Example: current index 2 gives position 3, and 3 is recorded.
                    var newSlideVM = new SlideItemVM(CurrentCopySlide, SlideListVM.Instance.CurrentIndex+1);
                    SlideListVM.Instance.CurrentIndex++;
                    ActionManager.AddAction(ActionType.SlideAdd, SlideListVM.Instance.CurrentIndex,  newSlideVM);
                }
            }
        }

        /// <summary>
        /// 删除选中形状
        /// </summary>
        public static void DeleteShape()
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
            {
                var shapeList = new List<Shape>();
                var indexList = new List<int>();
                foreach (var one in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    shapeList.Add(one.Shape);
                    indexList.Add(PrepareEditorVM.Instance.Slide.shapes.IndexOf(one.Shape));
                }
                // The delete action is recorded before any removal, while the collected indexes
                // still give each shape's original position.
                ActionManager.AddAction(ActionType.ShapeDelete, shapeList, indexList);

                // Loops over a snapshot of the selection, so the loop does not depend on whether
                // recycling changes the selection collection.
                foreach (var one in PrepareEditorVM.Instance.SelectShapeVMs.ToList())
                {
                    //如果有动画要删除动画
                    if (PrepareEditorVM.Instance.Slide.timeLine != null && PrepareEditorVM.Instance.Slide.timeLine.Count > 0)
                    {
                        // Matching timeline entries are gathered first and removed afterwards,
                        // because removing from a collection while enumerating it with foreach
                        // throws.
                        var timeLines = new List<ZAnimation>();
                        foreach (var z in PrepareEditorVM.Instance.Slide.timeLine)
                        {
                            if (z.shapeId == one.Shape.id)
                            {
                                timeLines.Add(z);
                            }
                        }
                        foreach (var z in timeLines)
                            PrepareEditorVM.Instance.Slide.timeLine.Remove(z);
                    }
                    PrepareEditorVM.Instance.Slide.shapes.Remove(one.Shape);
                    // This overload runs with its default sort update, so the pooled view models
                    // are re-sorted after each single recycle.
                    ShapeVMPoolManager.RecycleOneShapeVM(one);
                }
                MessengerHelper.Send((ushort)PrepareEvents.UnSelectShape, null, null, null);
            }
        }

        /// <summary>
        /// 删除部件页
        /// </summary>
        public static void DeleteSlide()
        {
            // The action captures the current index and its slide item before anything is removed.
            ActionManager.AddAction(ActionType.SlideDelete, SlideListVM.Instance.CurrentIndex, SlideListVM.Instance.SlideItemVMs[SlideListVM.Instance.CurrentIndex]);

            // When this is the only slide, AddSlide(null) runs before the slide at index 0 is
            // removed, and the current index is then reset to 0.
            if (SlideListVM.Instance.SlideItemVMs.Count == 1)
            {
                SlideListVM.Instance.AddSlide(null);
                SlideListVM.Instance.SlideItemVMs[0].Remove();
                SlideListVM.Instance.CurrentIndex = 0;
            }
            else
            {
                var tempIndex = SlideListVM.Instance.CurrentIndex;
                SlideListVM.Instance.SlideItemVMs[tempIndex].Remove();
                // After removal the same index points at the slide that followed; deleting the
                // last slide moves back by one. Example: with five slides, deleting index 4 leaves
                // four, 4 is not below 4, so the index becomes 3.
                if (tempIndex < SlideListVM.Instance.SlideItemVMs.Count)
                {
                    SlideListVM.Instance.CurrentIndex = tempIndex;
                }
                else
                {
                    SlideListVM.Instance.CurrentIndex = SlideListVM.Instance.SlideItemVMs.Count - 1;
                }
            }
        }

    }



}
