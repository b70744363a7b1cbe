using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 习题上显示的一个作答区域（填空、选择、连线），坐标为题目图的像素
    /// </summary>
    public class ExerciseAreaItem
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// 连线点
        /// </summary>
        public Point LinePoint { get; set; }

        /// <summary>
        /// 区域的序号，连线的答案用它指明相连的区域
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 答案
        /// </summary>
        public string RightAnswer { get; set; }

        /// <summary>
        /// 按区域在题目图中的位置生成，连线点为0时取区域右边的中点
        /// </summary>
        public static ExerciseAreaItem Create(object tag, double left, double top, double right, double bottom, double pointX, double pointY, string answer)
        {
            return new ExerciseAreaItem()
            {
                Tag = tag,
                Left = left,
                Top = top,
                Width = right - left,
                Height = bottom - top,
                LinePoint = pointX == 0 && pointY == 0 ? new Point(right, (top + bottom) / 2) : new Point(pointX, pointY),
                RightAnswer = answer,
            };
        }
    }
}
