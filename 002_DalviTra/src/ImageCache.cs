using System.Windows.Media.Imaging;

public class ImageCache
{
    public string localName;
    public BitmapImage bitmapImage;

    public ImageCache(string localName,BitmapImage bitmapImage)
    {
        this.localName = localName;
        this.bitmapImage = bitmapImage;
    }
}

public class ImageWeakCache
{
    public string localName;
    public System.WeakReference reference;

    public ImageWeakCache(ImageCache cache) 
    {
        this.localName = cache.localName;
        this.reference = new System.WeakReference(cache.bitmapImage);
    }
}
