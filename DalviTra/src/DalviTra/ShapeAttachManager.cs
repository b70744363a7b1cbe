using System;
using System.Collections.Generic;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 拖动形状时的吸附：形状的左、中、右（上、中、下）靠近页面或其它形状的边和中线时对齐过去，并显示辅助线
    /// </summary>
    public class ShapeAttachManager
    {
        //吸附的距离
        private const double AttachSpace = 5;

        /// <summary>
        /// 最近一次移动因吸附而多移的距离，ShapeFrameView 据此修正下一次移动的起点
        /// </summary>
        public static Point FixPoint = new Point(0, 0);

        /// <summary>
        /// 形状 style 将移动 dx、dy 时计算吸附，返回要多移的距离（moving 是一起移动的形状，不作为吸附目标）
        /// </summary>
        public static Point Attach(ShapeStyle style, double dx, double dy, List<ShapeBaseVM> moving)
        {
            double width = PrepareEditorVM.Instance.ContentWidth, height = PrepareEditorVM.Instance.ContentHeight;
            var xs = new List<double> { -width / 2, 0, width / 2 };
            var ys = new List<double> { -height / 2, 0, height / 2 };
            foreach (var vm in PrepareEditorVM.Instance.GetCurrentShapeList())
            {
                if (moving.Contains(vm))
                {
                    continue;
                }
                var other = vm.Shape.shapeStyle;
                xs.AddRange(new[] { other.X, other.X + other.Width / 2, other.X + other.Width });
                ys.AddRange(new[] { other.Y, other.Y + other.Height / 2, other.Y + other.Height });
            }

            double lineX, lineY;
            FixPoint = new Point(Nearest(style.X + dx, style.Width, xs, out lineX), Nearest(style.Y + dy, style.Height, ys, out lineY));

            var vertical = PrepareEditorVM.Instance.VerticalLine;
            vertical.Visibility = !double.IsNaN(lineX);
            if (vertical.Visibility)
            {
                vertical.X1 = vertical.X2 = lineX;
                vertical.Y1 = -height / 2;
                vertical.Y2 = height / 2;
            }
            var horizontal = PrepareEditorVM.Instance.HorizontalLine;
            horizontal.Visibility = !double.IsNaN(lineY);
            if (horizontal.Visibility)
            {
                horizontal.Y1 = horizontal.Y2 = lineY;
                horizontal.X1 = -width / 2;
                horizontal.X2 = width / 2;
            }
            return FixPoint;
        }

        /// <summary>
        /// 结束拖动：清除吸附和辅助线
        /// </summary>
        public static void Clear()
        {
            FixPoint = new Point(0, 0);
            PrepareEditorVM.Instance.VerticalLine.Visibility = false;
            PrepareEditorVM.Instance.HorizontalLine.Visibility = false;
        }

        //起点、中点、终点中离目标最近且在吸附距离内的偏移，line 为对齐的目标（没有时为NaN）
        private static double Nearest(double start, double length, List<double> targets, out double line)
        {
            double fix = 0;
            line = double.NaN;
            foreach (var own in new[] { start, start + length / 2, start + length })
            {
                foreach (var target in targets)
                {
                    if (Math.Abs(target - own) <= AttachSpace && (double.IsNaN(line) || Math.Abs(target - own) < Math.Abs(fix)))
                    {
                        fix = target - own;
                        line = target;
                    }
                }
            }
            return fix;
        }
    }
}
