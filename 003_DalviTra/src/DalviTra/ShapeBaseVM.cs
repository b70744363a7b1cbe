using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 形状viewmodel的基类：由 ShapeVMPoolManager 复用，显示当前荧幕上的一个形状
    /// </summary>
    public class ShapeBaseVM : BaseVM
    {
        Shape shape;
        /// <summary>
        /// 显示的形状数据
        /// </summary>
        public Shape Shape
        {
            get { return shape; }
            set
            {
                shape = value;
                RaisePropertyChanged("Shape");
                RaisePropertyChanged("ShapeType");
            }
        }

        /// <summary>
        /// 形状类型
        /// </summary>
        public ShapeType ShapeType
        {
            get { return shape != null ? shape.shapeType : ShapeType.msoNone; }
        }

        bool ifCanUse;
        /// <summary>
        /// 是否正在显示当前荧幕上的形状（为假时可被复用）
        /// </summary>
        public bool IfCanUse
        {
            get { return ifCanUse; }
            set { ifCanUse = value; RaisePropertyChanged("IfCanUse"); }
        }

        bool ifSelect;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IfSelect
        {
            get { return ifSelect; }
            set { ifSelect = value; RaisePropertyChanged("IfSelect"); }
        }

        bool ifShow = true;
        /// <summary>
        /// 是否显示（上课时等待进入动画的形状先隐藏）
        /// </summary>
        public bool IfShow
        {
            get { return ifShow; }
            set { ifShow = value; RaisePropertyChanged("IfShow"); }
        }

        int sort;
        /// <summary>
        /// 在荧幕中的层级
        /// </summary>
        public int Sort
        {
            get { return sort; }
            set { sort = value; RaisePropertyChanged("Sort"); }
        }

        /// <summary>
        /// 选中框8个拖动点和旋转点是否显示：左上、上、右上、左、右、左下、下、右下、旋转
        /// </summary>
        public Visibility[] ThumbVisibilities { get; } =
        {
            Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible,
            Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible
        };

        /// <summary>
        /// 装载了形状数据
        /// </summary>
        public virtual void OnDataLoaded()
        {
            IfCanUse = true;
            IfShow = true;
        }

        /// <summary>
        /// 不再显示，等待复用
        /// </summary>
        public virtual void OnUnUsed()
        {
            IfCanUse = false;
            IfSelect = false;
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public virtual void OnUnSelected()
        {
        }
    }
}
