/*
 * Scales an image so that neither side exceeds a limit and saves it with a given quality. The
 * file-path overload loads the image and passes its path along, which lets the image overload copy
 * the original unchanged when no scaling is needed. Otherwise the image is redrawn into a new
 * bitmap and encoded.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;


public class ImageFileCompressHelper
{


    public static bool CompressImage(string sFile, string dFile, int maxWidthOrHeight, int quality)
    {
        Image iSource = Image.FromFile(sFile);
        bool isPNG = iSource.RawFormat.Equals(ImageFormat.Png); //在转换成bitmap的时候会丢失该信息
        return CompressImage(iSource, dFile, maxWidthOrHeight, quality, isPNG, sFile);
    }


    public static bool CompressImage(Image iSource, String dFile, int maxWidthOrHeight, int quality, bool ifPNG = false, string sFile = null)
    {
        ImageFormat tFormat = iSource.RawFormat;
        Size size = new Size(iSource.Width, iSource.Height);
        int ow = size.Width;
        int oh = size.Height;
        bool needShink = false;
        // With a limit of 1500, a 2000×4000 image first becomes 1500×3000 through the width step,
        // then 750×1500 through the height step.
        if (ow > maxWidthOrHeight)
        {
            oh = (int)((float)oh / ow * maxWidthOrHeight);
            ow = maxWidthOrHeight;
            needShink = true;
        }
        if (oh > maxWidthOrHeight)
        {
            ow = (int)((float)ow / oh * maxWidthOrHeight);
            oh = maxWidthOrHeight;
            needShink = true;
        }
        // Without a source path, as with images passed in directly, the image is always re-encoded
        // even when its size already fits.
        if (!needShink && !string.IsNullOrEmpty(sFile))
        {
            iSource.Dispose();
            FileManager.CopyFileTo(sFile, dFile, false);
            return true;
        }
        Bitmap oBitmap = new Bitmap(ow, oh);
        Graphics g = Graphics.FromImage(oBitmap);
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
        g.DrawImage(iSource, new Rectangle(0, 0, ow, oh),
            0, 0, iSource.Width, iSource.Height, GraphicsUnit.Pixel);
        g.Dispose();
        EncoderParameters iEncoderParameters = new EncoderParameters();
        // Quality value handed to the encoder (ImageCompressHelper passes 90).
        EncoderParameter iEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, new long[] { quality });
        iEncoderParameters.Param[0] = iEncoderParameter;
        try
        {
            //以下代码为保存图片时，设置压缩质量 
            ImageCodecInfo iCodecInfo = GetEncoderInfo(ifPNG ? "image/png" : "image/jpeg");
            // When no encoder matched, the bitmap is saved in the source's RawFormat without the
            // quality setting.
            if (iCodecInfo != null)
            {
                oBitmap.Save(dFile, iCodecInfo, iEncoderParameters);
            }
            else
            {
                oBitmap.Save(dFile, tFormat);
            }
            return true;
        }
        catch
        {
            // Any save error becomes false; the finally block still disposes both the source image
            // and the new bitmap.
            return false;
        }
        finally
        {
            iSource.Dispose();
            oBitmap.Dispose();
        }
    }


    /// <summary>
    /// Compares each installed encoder's MimeType with the argument by exact, case-sensitive string
    /// equality, and returns null when none matches.
    /// </summary>
    public static ImageCodecInfo GetEncoderInfo(String mimeType)
    {
        int j;
        ImageCodecInfo[] encoders;
        encoders = ImageCodecInfo.GetImageEncoders();
        for (j = 0; j < encoders.Length; ++j)
        {
            if (encoders[j].MimeType == mimeType) return encoders[j];
        }
        return null;
    }
}
