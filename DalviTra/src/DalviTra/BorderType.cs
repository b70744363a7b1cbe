/*
 * Describes one border style choice: a name, a dash-pattern string, and two images from the
 * application's pack resources, one for the normal state and one for the selected state.
 */
using System;
using System.Windows.Media.Imaging;

namespace DalviTra
{
    /// <summary>
    /// 边框类型
    /// </summary>
    public class BorderType
    {
        public BorderType(string name, string dashArray)
        {
            Name = name;
            BorderDashArray = dashArray;
            // Both image paths are built from the name, so every name needs a matching {name}.png
            // and s_{name}.png under Prepare/Attribute/BorderType.
            Img = new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/DalviTra;component/Resource/Image/Prepare/Attribute/BorderType/{0}.png", name)));
            SelectedImg = new BitmapImage(new Uri(string.Format("pack://application:,,,/DalviTra;component/Resource/Image/Prepare/Attribute/BorderType/s_{0}.png", name)));
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public BitmapImage Img { get; set; }
        /// <summary>
        /// 选中图片
        /// </summary>
        public BitmapImage SelectedImg { get; set; }
        /// <summary>
        /// 边框样式
        /// </summary>
        public string BorderDashArray { get; set; }
    }
}
