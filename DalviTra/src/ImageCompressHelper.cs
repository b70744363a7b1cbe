/*
 * Shrinks images so that neither side exceeds a limit, and writes them to the presentation folder
 * through ImageFileCompressHelper. The in-memory methods scale proportionally with System.Drawing
 * and convert between WPF and GDI+ bitmaps. The file methods return the stored name, or an empty
 * string on failure, and skip the work when the target already exists.
 */
using System.IO;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

public class ImageCompressHelper
{
    public static BitmapImage CompressBitmapImageSize(BitmapImage sourceImage, int maxWidthOrHeight)
    {
        Bitmap sou = ImageConvertHelper.BitmapImageToBitmap(sourceImage);
        Bitmap im = CompressBitmapSize(sou, maxWidthOrHeight);
        if (im != sou)
            sou.Dispose();
        return ImageConvertHelper.BitmapToBitmapImage(im);
    }

    /// <summary>
    /// Returns the same instance when both sides fit; otherwise the three-argument overload
    /// disposes the input. Example with a limit of 1500: 3000×2000 becomes 1500×1000, and 1000×3000
    /// becomes 500×1500.
    /// </summary>
    public static Bitmap CompressBitmapSize(Bitmap bitmap, int maxWidthOrHeight)
    {
        if (bitmap.Width <= maxWidthOrHeight && bitmap.Height <= maxWidthOrHeight)
            return bitmap;
        var width = bitmap.Width;
        var height = bitmap.Height;
        if (width > maxWidthOrHeight)
        {
            height = (int)((float)height / width * maxWidthOrHeight);
            width = maxWidthOrHeight;
        }
        if (height > maxWidthOrHeight)
        {
            width = (int)((float)width / height * maxWidthOrHeight);
            height = maxWidthOrHeight;
        }
        return CompressBitmapSize(bitmap, width, height);
    }




    /// <summary>
    /// Disposes sourceImage after drawing, so the caller must not use it afterwards.
    /// </summary>
    public static Bitmap CompressBitmapSize(Image sourceImage, int width, int height)
    {
        var bitmap = new Bitmap(width, height);
        var graphics = Graphics.FromImage(bitmap);
        graphics.DrawImage(sourceImage, new Rectangle(0, 0, width, height), 0, 0, sourceImage.Width, sourceImage.Height, GraphicsUnit.Pixel);
        sourceImage.Dispose();
        graphics.Dispose();
        return bitmap;
    }



    public static string CompressImageToPresentation(System.Drawing.Image image, string toName, int maxWidthOrHeight = 1500)
    {
        string toPath = FileManager.GetPresentationPath(toName);
        if (CompressImageTo(image, toPath, maxWidthOrHeight))
        {
            return toName;
        }
        else
        {

            return "";
        }

    }

    public static bool CompressBytesTo(byte[] bytes, string toPath, int maxWidthOrHeight = 1500)
    {
        return CompressImageTo(ImageConvertHelper.BytesToBitmap(bytes), toPath, maxWidthOrHeight);
    }

    /// <summary>
    /// An existing file counts as success without re-encoding. PNG sources stay PNG, others are
    /// written at quality 90, and the image is disposed in either case.
    /// </summary>
    public static bool CompressImageTo(System.Drawing.Image image, string toPath, int maxWidthOrHeight = 1500)
    {
        if (FileManager.IsFileExist(toPath))
        {
            image.Dispose();
            return true;
        }
        bool ret = ImageFileCompressHelper.CompressImage(image, toPath, maxWidthOrHeight, 90, image.RawFormat.Equals(ImageFormat.Png));
        image.Dispose();
        return ret;
    }


    public static string CompressImageFileToPresentation(string fromPath)
    {

        FileInfo img = new FileInfo(fromPath);
        //固定大小不能改 计算文件唯一性
        String toName = DataHelper.Md5(fromPath + img.Length);
        string toPath = FileManager.GetPresentationPath(toName);
        if (FileManager.IsFileExist(toPath))
        {
            return toName;
        }
        if (CompressImageFileTo(fromPath, toPath, 1500))
        {
            return toName;
        }
        else
        {
            return "";
        }
    }

    public static bool CompressImageFileTo(string fromPath, string toPath, int maxWidthOrHeight, int quality = 90)
    {
        return ImageFileCompressHelper.CompressImage(fromPath, toPath, maxWidthOrHeight, quality);
    }
}
