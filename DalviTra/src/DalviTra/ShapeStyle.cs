namespace DalviTra
{
    /// <summary>
    /// 元素的位置、大小和排版
    /// </summary>
    public class ShapeStyle : BaseModel
    {
        private double x;
        /// <summary>
        /// 左上角横坐标，以页面中心为原点
        /// </summary>
        public double X
        {
            get { return x; }
            set
            {
                x = value;
                RaisePropertyChanged("X");
            }
        }

        private double y;
        /// <summary>
        /// 左上角纵坐标，以页面中心为原点
        /// </summary>
        public double Y
        {
            get { return y; }
            set
            {
                y = value;
                RaisePropertyChanged("Y");
            }
        }

        private double width;
        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        private double height;
        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }

        private double rotation;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public double Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                RaisePropertyChanged("Rotation");
            }
        }

        private bool isLock;
        /// <summary>
        /// 锁定后不能移动和缩放
        /// </summary>
        public bool IsLock
        {
            get { return isLock; }
            set
            {
                isLock = value;
                RaisePropertyChanged("IsLock");
            }
        }

        public void SetRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
