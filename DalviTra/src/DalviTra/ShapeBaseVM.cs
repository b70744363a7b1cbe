using GalaSoft.MvvmLight.Command;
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
        /// 旋转点和选中框8个拖动点是否显示：旋转，再从左上起顺时针：左上、上、右上、右、右下、下、左下、左
        /// </summary>
        public Visibility[] ThumbVisibilities { get; } =
        {
            Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible,
            Visibility.Visible, Visibility.Visible, Visibility.Visible, Visibility.Visible
        };

        string animationIndex;
        /// <summary>
        /// 编辑时显示在形状左上角的动画序号
        /// </summary>
        public string AnimationIndex
        {
            get { return animationIndex; }
            set { animationIndex = value; RaisePropertyChanged("AnimationIndex"); }
        }

        bool ifAnimationSelect;
        /// <summary>
        /// 动画列表中选中的动画是否属于这个形状
        /// </summary>
        public bool IfAnimationSelect
        {
            get { return ifAnimationSelect; }
            set { ifAnimationSelect = value; RaisePropertyChanged("IfAnimationSelect"); }
        }

        RelayCommand rightMenu;
        /// <summary>
        /// 形状的右键菜单
        /// </summary>
        public RelayCommand RightMenu
        {
            get { return rightMenu ?? (rightMenu = new RelayCommand(() => PrepareEditorVM.Instance.ShapeRightMenuEvent())); }
        }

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
            AnimationIndex = null;
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public virtual void OnUnSelected()
        {
        }
    }
}
