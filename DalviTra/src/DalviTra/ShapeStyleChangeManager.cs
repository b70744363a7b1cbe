using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 选中形状的位置、大小和锁定的修改：拖动、拉伸、缩放、方向键微移，每次修改记为一步可撤销的操作
    /// </summary>
    public class ShapeStyleChangeManager
    {
        //正在拖动或拉伸的形状和它们开始前的样式，鼠标抬起时记为一步操作
        private static List<Shape> changingShapes;
        private static List<ShapeStyle> oldStyles;

        //编辑界面中选中的、没有锁定的形状
        private static List<ShapeBaseVM> GetMovableShapeVMs()
        {
            if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
            {
                return new List<ShapeBaseVM>();
            }
            return PrepareEditorVM.Instance.SelectShapeVMs.Where(vm => vm.IfCanUse && !vm.Shape.shapeStyle.IsLock).ToList();
        }

        //id对应的形状在可修改的选中形状中
        private static ShapeBaseVM GetMovableShapeVM(int shapeId)
        {
            return GetMovableShapeVMs().FirstOrDefault(vm => vm.Shape.id == shapeId);
        }

        /// <summary>
        /// 锁定或解锁选中的形状
        /// </summary>
        public static void SetLock(bool ifLock)
        {
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count == 0)
            {
                return;
            }
            ActionManager.AddShapeCommonAttributeAction(() =>
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    vm.Shape.shapeStyle.IsLock = ifLock;
                }
            });
            TipManager.Tips(ifLock ? "已锁定" : "已解锁");
        }

        /// <summary>
        /// 方向键移动选中的形状，连续的移动合并为一步
        /// </summary>
        public static void SetLocation(double x, double y)
        {
            var vms = GetMovableShapeVMs();
            if (vms.Count == 0)
            {
                return;
            }
            ActionManager.AddShapeCommonAttributeAction(() =>
            {
                foreach (var vm in vms)
                {
                    vm.Shape.shapeStyle.X += x;
                    vm.Shape.shapeStyle.Y += y;
                }
            }, "ShapeLocation");
        }

        /// <summary>
        /// 拖动形状：data 为 横向移动、纵向移动、形状id，选中的形状一起移动并吸附到辅助线
        /// </summary>
        public static void MoveShape(double[] data)
        {
            var vm = GetMovableShapeVM((int)data[2]);
            if (vm == null)
            {
                return;
            }
            var vms = GetMovableShapeVMs();
            StartChange(vms);
            var fix = ShapeAttachManager.Attach(vm.Shape.shapeStyle, data[0], data[1], vms);
            foreach (var one in vms)
            {
                one.Shape.shapeStyle.X += data[0] + fix.X;
                one.Shape.shapeStyle.Y += data[1] + fix.Y;
            }
        }

        /// <summary>
        /// 拉伸形状：data 为 形状id、横向移动、纵向移动、宽度变化、高度变化
        /// </summary>
        public static void ChangeSize(double[] data)
        {
            var vm = GetMovableShapeVM((int)data[0]);
            if (vm == null)
            {
                return;
            }
            StartChange(new List<ShapeBaseVM> { vm });
            var style = vm.Shape.shapeStyle;
            style.SetRect(style.X + data[1], style.Y + data[2], style.Width + data[3], style.Height + data[4]);
        }

        /// <summary>
        /// 以中心缩放选中的形状，连续的缩放合并为一步
        /// </summary>
        public static void ScaleShape(int shapeId, double scale)
        {
            var vm = GetMovableShapeVM(shapeId);
            if (vm == null)
            {
                return;
            }
            ActionManager.AddShapeCommonAttributeActionWithShape(vm.Shape, () =>
            {
                var style = vm.Shape.shapeStyle;
                double width = style.Width * scale, height = style.Height * scale;
                style.SetRect(style.X - (width - style.Width) / 2, style.Y - (height - style.Height) / 2, width, height);
            }, "ShapeScale");
        }

        /// <summary>
        /// 鼠标抬起：把这次拖动或拉伸记为一步操作
        /// </summary>
        public static void SaveChange()
        {
            if (changingShapes == null)
            {
                return;
            }
            var newStyles = changingShapes.Select(shape => fastJSON.JSON.DeepCopy(shape.shapeStyle)).ToList();
            bool ifChanged = false;
            for (int i = 0; i < newStyles.Count; i++)
            {
                ifChanged |= newStyles[i].X != oldStyles[i].X || newStyles[i].Y != oldStyles[i].Y
                    || newStyles[i].Width != oldStyles[i].Width || newStyles[i].Height != oldStyles[i].Height;
            }
            if (ifChanged)
            {
                ActionManager.AddAction(ActionType.ShapeCommonAttribute, changingShapes, newStyles, oldStyles);
            }
            changingShapes = null;
            oldStyles = null;
        }

        //记下这次拖动或拉伸开始前的样式
        private static void StartChange(List<ShapeBaseVM> vms)
        {
            if (changingShapes == null)
            {
                changingShapes = vms.Select(vm => vm.Shape).ToList();
                oldStyles = changingShapes.Select(shape => fastJSON.JSON.DeepCopy(shape.shapeStyle)).ToList();
            }
        }
    }
}
