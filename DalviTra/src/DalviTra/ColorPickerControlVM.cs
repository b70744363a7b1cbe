using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 选颜色的弹出框
    /// </summary>
    public class ColorPickerControlVM : BaseVM
    {
        public static ColorPickerControlVM Instance = new ColorPickerControlVM();

        //选中颜色后的回调
        Action<string> selectAction;

        bool ifShow;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IfShow
        {
            get { return ifShow; }
            set { ifShow = value; RaisePropertyChanged("IfShow"); }
        }

        bool ifWithAlpha;
        /// <summary>
        /// 是否 #aarrggbb 格式（可选透明），否则 #rrggbb
        /// </summary>
        public bool IfWithAlpha
        {
            get { return ifWithAlpha; }
            set { ifWithAlpha = value; RaisePropertyChanged("IfWithAlpha"); }
        }

        /// <summary>
        /// 可选的颜色
        /// </summary>
        public List<string> Colors { get; } = new List<string>
        {
            "#000000", "#7f7f7f", "#ffffff", "#c00000", "#ff0000", "#ffc000", "#ffff00", "#92d050",
            "#00b050", "#00b0f0", "#0070c0", "#002060", "#7030a0", "#ff66cc", "#996633", "#d9d9d9"
        };

        RelayCommand<string> selectColor;
        /// <summary>
        /// 选中一个颜色，"transparent" 为透明
        /// </summary>
        public RelayCommand<string> SelectColor
        {
            get
            {
                return selectColor ?? (selectColor = new RelayCommand<string>(color =>
                {
                    IfShow = false;
                    if (color == "transparent")
                    {
                        color = "#00ffffff";
                    }
                    else if (ifWithAlpha)
                    {
                        color = "#ff" + color.Substring(1);
                    }
                    selectAction?.Invoke(color);
                }));
            }
        }

        /// <summary>
        /// 弹出选颜色，select 收到 "#aarrggbb"（ifWithAlpha 为真）或 "#rrggbb"
        /// </summary>
        public void Show(Action<string> select, bool ifWithAlpha)
        {
            selectAction = select;
            IfWithAlpha = ifWithAlpha;
            IfShow = true;
        }
    }
}
