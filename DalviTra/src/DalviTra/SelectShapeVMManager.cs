using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 编辑界面选中形状的管理：单击选中、ctrl单击多选、框选、全选、取消选中
    /// </summary>
    public class SelectShapeVMManager
    {
        //只有编辑界面可以选中形状
        private static bool IfCanSelect()
        {
            return PrepareEditorVM.Instance != null && MainWindowVM.Instance.CurrentPage == PageType.PreparePage;
        }

        /// <summary>
        /// 单击形状：已选中的保持多选（以便一起拖动），否则只选中它
        /// </summary>
        public static void Select(int shapeId)
        {
            var vm = IfCanSelect() ? PrepareEditorVM.Instance.GetShapeVMById(shapeId) : null;
            if (vm == null || vm.IfSelect)
            {
                return;
            }
            SetSelect(new List<ShapeBaseVM> { vm });
        }

        /// <summary>
        /// ctrl单击形状：加入或移出选中
        /// </summary>
        public static void CtrlSelect(int shapeId)
        {
            var vm = IfCanSelect() ? PrepareEditorVM.Instance.GetShapeVMById(shapeId) : null;
            if (vm == null)
            {
                return;
            }
            var list = PrepareEditorVM.Instance.SelectShapeVMs.ToList();
            if (vm.IfSelect)
            {
                list.Remove(vm);
            }
            else
            {
                list.Add(vm);
            }
            SetSelect(list);
        }

        /// <summary>
        /// 框选：选中完全在框内的形状，rect 是框的两个对角点 x1,y1,x2,y2（以页面中心为原点）
        /// </summary>
        public static void SelectRect(double[] rect)
        {
            if (!IfCanSelect())
            {
                return;
            }
            double left = Math.Min(rect[0], rect[2]), right = Math.Max(rect[0], rect[2]);
            double top = Math.Min(rect[1], rect[3]), bottom = Math.Max(rect[1], rect[3]);
            var list = PrepareEditorVM.Instance.GetCurrentShapeList().Where(vm =>
            {
                var style = vm.Shape.shapeStyle;
                return style.X >= left && style.X + style.Width <= right && style.Y >= top && style.Y + style.Height <= bottom;
            }).OrderBy(vm => vm.Sort).ToList();
            if (!list.SequenceEqual(PrepareEditorVM.Instance.SelectShapeVMs))
            {
                SetSelect(list);
            }
        }

        /// <summary>
        /// 全选当前页的形状
        /// </summary>
        public static void SelectAll()
        {
            if (IfCanSelect())
            {
                SetSelect(PrepareEditorVM.Instance.GetCurrentShapeList());
            }
        }

        /// <summary>
        /// 取消全部选中
        /// </summary>
        public static void ClearSelect()
        {
            if (PrepareEditorVM.Instance != null)
            {
                SetSelect(new List<ShapeBaseVM>());
            }
        }

        /// <summary>
        /// 撤销、恢复后去掉已不显示的形状
        /// </summary>
        public static void RefreshSelect()
        {
            SetSelect(PrepareEditorVM.Instance.SelectShapeVMs.Where(vm => vm.IfCanUse && vm.IfSelect).ToList());
        }

        //设置选中的形状（按层级排列，删除、粘贴的记录按这个顺序对应位置），刷新属性栏
        private static void SetSelect(List<ShapeBaseVM> list)
        {
            var selectList = PrepareEditorVM.Instance.SelectShapeVMs;
            foreach (var vm in selectList.ToList())
            {
                if (!list.Contains(vm))
                {
                    vm.IfSelect = false;
                    vm.OnUnSelected();
                }
            }
            selectList.Clear();
            foreach (var vm in list.OrderBy(one => one.Sort))
            {
                vm.IfSelect = true;
                selectList.Add(vm);
            }
            ActionManager.ClearTag();
            AttributeListVM.Instance.UpdateShow();
        }
    }
}
