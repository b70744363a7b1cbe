/*
 * Exposes a shape's image to binding: ImageMedia looks the bitmap up in the image cache on each
 * read, and OnDataLoaded raises a change so views fetch it again.
 */
using System.Windows.Media.Imaging;

namespace DalviTra
{
    public class ImageShapeVM : ShapeBaseVM
    {
        public ImageShapeVM()
        {
            ThumbVisibilities[2] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[4] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[6] = System.Windows.Visibility.Hidden;
            ThumbVisibilities[8] = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Returns null when the cache has no entry for Shape.media.
        /// </summary>
        public BitmapImage ImageMedia
        {
            get
            {
                var cache = ImageCacheHelper.GetImageCache(Shape.media, 0);
                if (cache != null)
                {
                    return cache.bitmapImage;
                }
                else
                {
                    return null;
                }
            }
        }
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            this.RaisePropertyChanged("ImageMedia");
        }


    


    }
}
