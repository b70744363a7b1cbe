/*
 * Keeps recently used decoded images in memory, keyed by local file name or, for names starting
 * with "http", by their DataHelper.Md5 hash. GetImageCache checks the cache first and otherwise
 * decodes from the presentation folder, then the temp folder. Images above 300000 pixels go to a
 * five-entry list and all others to a ten-entry list; both keep the oldest entry first and move an
 * entry to the end on each hit. Entries pushed out of either list, or dropped by ClearCache(),
 * move to a weak-reference list. A hit there that the garbage collector has not yet reclaimed is
 * promoted back into a strong list.
 */
using System;
using System.Windows.Media.Imaging;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using DalviTra;

public class ImageCacheHelper
{
    private static int CacheCount = 10;
    static List<ImageCache> imageCacher = new List<ImageCache>();
    private static int BigCacheCount = 5;
    static List<ImageCache> BigImageCacher = new List<ImageCache>();
    static List<ImageWeakCache> weakImageCacher = new List<ImageWeakCache>();
    /// <summary>
    /// OnLoad reads the whole file during EndInit, so the file is not kept open, and Freeze lets
    /// the image be used from any thread. A positive decodePixelWidth decodes at that width, with
    /// the height scaled to keep proportions.
    /// </summary>
    public static BitmapImage GetDistBitmapImage(string imgPath, int decodePixelWidth = 0)
    {
        var bm = new BitmapImage();
        bm.BeginInit();
        if (decodePixelWidth > 0)
        {
            bm.DecodePixelWidth = decodePixelWidth;
        }
        bm.CreateOptions = BitmapCreateOptions.DelayCreation;
        bm.CacheOption = BitmapCacheOption.OnLoad;
        bm.UriSource = new Uri(imgPath);
        bm.EndInit();
        bm.Freeze();
        return bm;
    }


    /// <summary>
    /// The key is only the name, so a hit returns whatever width was decoded first, regardless of
    /// the decodePixelWidth passed now.
    /// </summary>
    public static ImageCache GetImageCache(string fileName, int decodePixelWidth = 0)
    {
        if (fileName == null)
        {
            return null;
        }
        // Only a string that begins with "http" is hashed; a name containing it elsewhere is used
        // as given.
        if (fileName.IndexOf("http") == 0)
        {
            fileName = DataHelper.Md5(fileName);
        }
        ImageCache bi = ImageCacheHelper.GetCacherCache(fileName);
        if (bi != null)
        {
            return bi;
        }
        BitmapImage img = GetLocalTexture(fileName, decodePixelWidth);
        if (img != null)
        {
            return AddToCacher(fileName, img);
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// The presentation folder is checked first; returns null when the file exists in neither
    /// folder.
    /// </summary>
    public static BitmapImage GetLocalTexture(string fileName, int decodePixelWidth = 0)
    {
        string path = FileManager.GetPresentationPath(fileName);
        if (path != null && FileManager.IsFileExist(path))
        {
            var img = GetDistBitmapImage(path, decodePixelWidth);
            img.Freeze();
            return img;
        }
        string tempPath = FileManager.GetTempPath(fileName);
        if (FileManager.IsFileExist(tempPath))
        {
            var img = GetDistBitmapImage(tempPath, decodePixelWidth);
            img.Freeze();
            return img;
        }
        return null;
    }


    private static ImageCache GetCacherCache(string fileName)
    {
        foreach (ImageCache bi in BigImageCacher)
        {
            // Each branch returns right after changing the list, so the foreach never moves on
            // over a modified collection. Remove followed by Add moves the hit to the end, keeping
            // the least recently used entry first.
            if (bi.localName.Equals(fileName))
            {
                if (bi.bitmapImage == null)
                {
                    BigImageCacher.Remove(bi);
                    return null;
                }
                BigImageCacher.Remove(bi);
                BigImageCacher.Add(bi);
                return bi;
            }
        }

        foreach (ImageCache bi in imageCacher)
        {
            if (bi.localName.Equals(fileName))
            {
                if (bi.bitmapImage == null)
                {
                    imageCacher.Remove(bi);
                    return null;
                }
                imageCacher.Remove(bi);
                imageCacher.Add(bi);
                return bi;
            }
        }

        // Walks backward so RemoveAt does not shift indices not yet visited, and prunes dead
        // references along the way.
        for (int i = weakImageCacher.Count - 1; i >= 0; i--)
        {
            if (weakImageCacher[i].reference.Target == null)
            {
                weakImageCacher.RemoveAt(i);
            }
            else if (weakImageCacher[i].localName.Equals(fileName))
            {

                var bi = weakImageCacher[i].reference.Target as BitmapImage;
                if (bi != null)
                {
                    weakImageCacher.RemoveAt(i);
                    // Promotion may in turn push the oldest strong entry down into the weak list.
                    return AddToCacher(fileName, bi);
                }
            }

        }
        return null;
    }


    private static ImageCache AddToCacher(string localName, BitmapImage bimg)
    {
        var ci = new ImageCache(localName, bimg);
        // Example: 640×480 = 307200 pixels goes to the big list, while 500×500 = 250000 goes to
        // the small one. Adding a sixth big image moves the first, oldest, into the weak list.
        if (bimg.PixelWidth * bimg.PixelHeight > 300000)
        {
            BigImageCacher.Add(ci);
            if (BigImageCacher.Count > BigCacheCount)
            {
                var c = BigImageCacher.First();
                weakImageCacher.Add(new ImageWeakCache(c));
                BigImageCacher.RemoveAt(0);
            }
        }
        else
        {
            imageCacher.Add(ci);
            if (imageCacher.Count > CacheCount)
            {
                var c = imageCacher.First();
                weakImageCacher.Add(new ImageWeakCache(c));
                imageCacher.RemoveAt(0);
            }
        }
        return ci;
    }


    /// <summary>
    /// Images still referenced elsewhere stay reachable through the weak list, so a later lookup
    /// can reuse them without decoding again.
    /// </summary>
    public static void ClearCache()
    {
        foreach (ImageCache bi in BigImageCacher)
        {
            weakImageCacher.Add(new ImageWeakCache(bi));
        }
        foreach (ImageCache bi in imageCacher)
        {
            weakImageCacher.Add(new ImageWeakCache(bi));
        }

        BigImageCacher.Clear();
        imageCacher.Clear();
    }

    /// <summary>
    /// Removes only the first match from each list. The name must be the cache key, which for URLs
    /// is the hashed form.
    /// </summary>
    public static void ClearCache(string name)
    {
        try
        {
            var image = BigImageCacher.FirstOrDefault(p => p.localName.Equals(name));
            if (image != null)
            {
                BigImageCacher.Remove(image);
            }

            var ima = imageCacher.FirstOrDefault(p => p.localName.Equals(name));
            if (ima != null)
            {
                imageCacher.Remove(ima);
            }

            var imaWr = weakImageCacher.FirstOrDefault(p => p.localName.Equals(name));
            if (imaWr != null)
            {
                weakImageCacher.Remove(imaWr);
            }

        }
        catch (Exception e)
        {
            LogHelper.Log(e);
        }

    }

}

public class ImageCache
{
    public string localName;
    public BitmapImage bitmapImage;
    public ImageCache(string localName, BitmapImage bitmapImage)
    {
        this.localName = localName;
        this.bitmapImage = bitmapImage;
    }
}

/// <summary>
/// Holds the bitmap only weakly, so the garbage collector may reclaim it once nothing else refers
/// to it.
/// </summary>
public class ImageWeakCache
{
    public string localName;
    public WeakReference reference;
    public ImageWeakCache(ImageCache cache)
    {
        localName = cache.localName;
        reference = new WeakReference(cache.bitmapImage);
    }
}
