using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace DalviTra
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class ConstDefine
    {
        /// <summary>
        /// 课件目录中的资源索引文件
        /// </summary>
        public const string RESOURCE_DIR_NAME = "resource";
    }

    public static class WebConfig
    {
        /// <summary>
        /// 无效的序号（根文件夹的父文件夹）
        /// </summary>
        public const int INVALID_INDEX = -1;
    }

    public static class ImageUtils
    {
        private static BitmapImage whiteBitmapImage;

        /// <summary>
        /// 白色图片（没有缩略图时显示）
        /// </summary>
        public static BitmapImage WhiteBitmapImage
        {
            get { return whiteBitmapImage ?? (whiteBitmapImage = ImageConvertHelper.ColorToBitmapImage(System.Drawing.Color.White)); }
        }
    }

    /// <summary>
    /// WM_COPYDATA 的数据
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OpenDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
