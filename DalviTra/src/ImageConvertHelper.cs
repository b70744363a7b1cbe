/*
 * Converts between WPF image types, GDI+ bitmaps, byte arrays and Base64 strings. Most conversions
 * encode to PNG or BMP in a MemoryStream and decode on the other side. The WPF images built here
 * are loaded with OnLoad and frozen, so they outlive the stream and can cross threads. Several
 * methods dispose the GDI+ image they receive, so callers hand over ownership. ToBitmapSource
 * renders the stroke area of an InkCanvas into a bitmap.
 */
using System;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public class ImageConvertHelper
{
    /// <summary>
    /// PNG is used so that transparency survives the round trip. The input is disposed, so it must
    /// not be used after this call.
    /// </summary>
    public static BitmapImage BitmapToBitmapImage(System.Drawing.Image bitmap)
    {
        if (bitmap == null)
        {
            return null;
        }

        using (MemoryStream memory = new MemoryStream())
        {
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
            memory.Position = 0;
            var bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            // OnLoad decodes during EndInit. Without it, decoding would be put off until after the
            // using block has disposed the stream.
            bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapimage.StreamSource = memory;
            bitmapimage.EndInit();
            bitmapimage.Freeze();
            bitmap.Dispose();
            return bitmapimage;
        }
    }

    /// <summary>
    /// Encodes as BMP and builds a GDI+ bitmap from that stream; null in gives null out.
    /// </summary>
    public static Bitmap BitmapImageToBitmap(BitmapImage bitmapImage)
    {

        if (bitmapImage == null)
        {
            return null;
        }

        using (MemoryStream outStream = new MemoryStream())
        {
            BitmapEncoder enc = new BmpBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bitmapImage));
            enc.Save(outStream);
            //GDI+位图要求流一直打开，复制一份后才能关闭流
            using (Bitmap bitmap = new System.Drawing.Bitmap(outStream))
            {
                return new Bitmap(bitmap);
            }
        }
    }

    /// <summary>
    /// Default size is 10×10 pixels, filled entirely with the given colour.
    /// </summary>
    public static Bitmap ColorToBitmap(System.Drawing.Color cl, int width = 10, int height = 10)
    {
        var backgroundHandle = new Bitmap(width, height);
        Graphics backgroundGraphics;
        backgroundGraphics = Graphics.FromImage(backgroundHandle);
        using (SolidBrush brush = new SolidBrush(cl))
            backgroundGraphics.FillRectangle(brush, new Rectangle(0, 0, width, height));
        backgroundGraphics.Dispose();
        return backgroundHandle;
    }
    /// <summary>
    /// The intermediate bitmap is disposed inside BitmapToBitmapImage.
    /// </summary>
    public static BitmapImage ColorToBitmapImage(System.Drawing.Color cl, int width = 10, int height = 10)
    {
        var bitmap = ColorToBitmap(cl, width, height);
        return BitmapToBitmapImage(bitmap);
    }

    public static BitmapImage Base64ToBitmapImage(string base64string)
    {
        if (base64string == null)
        {
            return null;
        }
        // Malformed Base64 makes Convert.FromBase64String throw FormatException.
        return BytesToBitmapImage(Convert.FromBase64String(base64string));
    }

    public static string BitmapImageToBase64(BitmapImage img)
    {
        if (img == null)
        {
            return null;
        }
        return Convert.ToBase64String(BitmapImageToBytes(img));
    }

    /// <summary>
    /// Trace: a GDI+ image becomes a frozen BitmapImage via PNG, is re-encoded to PNG bytes, then
    /// to Base64. A null image yields null through both null checks, and a non-null input image is
    /// disposed.
    /// </summary>
    public static string BitmapToBase64(System.Drawing.Image img)
    {
        return BitmapImageToBase64(BitmapToBitmapImage(img));
    }

    /// <summary>
    /// Returns null when encoding fails; the exception is only written to the console.
    /// </summary>
    public static byte[] BitmapImageToBytes(BitmapImage bmp)
    {
        byte[] buffer = null;
        try
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bmp));
                enc.Save(ms);
                buffer = ms.ToArray();
            }
        }
        catch (Exception e)
        {
            System.Console.WriteLine(e);
        }
        return buffer;
    }

    /// <summary>
    /// A null array makes the MemoryStream constructor throw ArgumentNullException.
    /// </summary>
    public static BitmapImage BytesToBitmapImage(byte[] array)
    {
        using (MemoryStream ms = new MemoryStream(array))
        {
            var bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapimage.StreamSource = ms;
            bitmapimage.EndInit();
            bitmapimage.Freeze();
            return bitmapimage;
        }
    }

    public static Bitmap BytesToBitmap(byte[] bytes)
    {
        MemoryStream ss = new MemoryStream(bytes);
        //GDI+位图要求流一直打开，不关闭内存流（它随位图一起回收），位图保留原格式RawFormat
        return new Bitmap(ss);
    }

    /// <summary>
    /// The input bitmap is disposed once its PNG bytes are captured.
    /// </summary>
    public static byte[] BitmapToBytes(Bitmap bitmap)
    {
        MemoryStream ms = new MemoryStream();
        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        byte[] bitmapData = ms.ToArray();
        ms.Close();
        ms.Dispose();
        bitmap.Dispose();
        return bitmapData;
    }

    public static BitmapImage RenderTargetBitmapToBitmapImage(RenderTargetBitmap wbm)
    {
        var img = new BitmapImage();
        using (var stream = new MemoryStream())
        {
            BitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(wbm));
            encoder.Save(stream);
            img.BeginInit();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // Copying the bytes into a new stream keeps the image independent of the encoder
            // stream, which is disposed at the end of the block. PreservePixelFormat keeps the
            // pixel format as encoded.
            img.StreamSource = new MemoryStream(stream.ToArray());
            img.EndInit();
            img.Freeze();
        }
        return img;
    }

    /// <summary>
    /// ImageSource转换Bitmap
    /// </summary>
    public static Bitmap ImageSourceToBitmap(ImageSource imageSource)
    {
        // Throws InvalidCastException when the source is not a BitmapSource.
        var source = (BitmapSource)imageSource;
        var bitmap = new Bitmap
            (source.PixelWidth, source.PixelHeight,
                System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        var data = bitmap.LockBits(
            new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size),
            System.Drawing.Imaging.ImageLockMode.WriteOnly,
            System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        // Int32Rect.Empty copies the whole source straight into the locked GDI+ buffer, sized
        // Height × Stride. The bytes keep the source's own pixel format, so colours come out right
        // only when that format has the 32-bit premultiplied BGRA layout of Format32bppPArgb.
        source.CopyPixels(
            Int32Rect.Empty,
            data.Scan0, data.Height * data.Stride,
            data.Stride);
        bitmap.UnlockBits(data);
        return bitmap;
    }

    public static BitmapImage ImageSourceToBitmapImage(ImageSource imageSource)
    {
        var bitmap=ImageSourceToBitmap(imageSource);
        return BitmapToBitmapImage(bitmap);
    }

    /// <summary>
    ///  截图函数
    /// </summary>
    /// <param name="canvas"> InkCanvas对象 </param>
    /// <returns> 返回BitmapSource对象，没有笔迹时返回null </returns>
    public static BitmapSource ToBitmapSource(InkCanvas canvas)
    {
        // 求出Bitmap的边界.
        var strokeBounds = canvas.Strokes.GetBounds();
        // 没有笔迹时边界为空(Rect.Empty)，无法裁剪
        if (strokeBounds.IsEmpty)
        {
            return null;
        }

        // 获得InkCanvas DrawingAttributes的画笔宽高像素.
        var width = canvas.DefaultDrawingAttributes.Width;
        var height = canvas.DefaultDrawingAttributes.Height;

        // 设置InkCanvas裁剪区域边界.
        RectangleGeometry clipArea = new RectangleGeometry(
                                             new Rect(
                                                 strokeBounds.X - width / 2,
                                                 strokeBounds.Y - height / 2,
                                                 strokeBounds.Width + width,
                                                 strokeBounds.Height + height
                                             )
                                         );
        // Pads the stroke bounds by half the pen size on each side so that stroke edges are kept.
        // Example: bounds at (100, 50) sized 200×80 with a 4×4 pen give a clip at (98, 48) sized
        // 204×84, and a 204×84 bitmap.
        canvas.Clip = clipArea;
        // Forces a layout pass so the new clip takes effect before the canvas is painted.
        canvas.UpdateLayout();

        // 创建RenderTargetBitmap并渲染位图.
        RenderTargetBitmap target = new RenderTargetBitmap(
                                        (int)clipArea.Rect.Width,
                                        (int)clipArea.Rect.Height,
                                        96d, 96d,
                                        PixelFormats.Default
                                    );

        DrawingVisual dv = new DrawingVisual();
        using (DrawingContext dc = dv.RenderOpen())
        {
            // Paints the canvas through a VisualBrush into a rectangle of the clip's size at the
            // origin; at 96 DPI one unit maps to one pixel.
            dc.DrawRectangle(new VisualBrush(canvas), null,
                new Rect(new System.Windows.Point(0, 0), clipArea.Rect.Size));
        }
        target.Render(dv);

        // 释放InkCanvas的原始裁剪区域.
        canvas.Clip = null;
        return target;  // 返回Bitmap
    }
}
