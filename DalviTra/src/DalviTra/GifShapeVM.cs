using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// 动图：和图片一样缩放（保持宽高比），按各帧的延时循环播放
    /// </summary>
    public class GifShapeVM : ImageShapeVM
    {
        private BitmapDecoder decoder;
        private int width, height, frameIndex;
        //下一帧画在它上面：前面各帧按处置方式留下的画面
        private BitmapSource background;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public GifShapeVM()
        {
            timer.Tick += (a, b) => ShowFrame(frameIndex + 1);
        }

        private BitmapSource gifFrame;
        /// <summary>
        /// 正在显示的一帧（不是动图时为图片本身）
        /// </summary>
        public BitmapSource GifFrame
        {
            get { return gifFrame; }
            set { gifFrame = value; RaisePropertyChanged("GifFrame"); }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            timer.Stop();
            decoder = null;
            var image = ImageMedia;
            GifFrame = image;
            try
            {
                if (image != null && image.UriSource != null)
                {
                    decoder = BitmapDecoder.Create(image.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    width = Math.Max(Query(decoder.Metadata, "/logscrdesc/Width"), decoder.Frames[0].PixelWidth);
                    height = Math.Max(Query(decoder.Metadata, "/logscrdesc/Height"), decoder.Frames[0].PixelHeight);
                }
            }
            catch (Exception)
            {
                decoder = null;
            }
            if (decoder != null && decoder.Frames.Count > 1)
            {
                ShowFrame(0);
            }
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            timer.Stop();
            decoder = null;
            background = null;
        }

        //把一帧画在它的位置上显示，按处置方式留下下一帧的背景，按延时（百分之一秒，过小时为0.1秒）等下一帧
        private void ShowFrame(int index)
        {
            if (decoder == null)
            {
                return;
            }
            frameIndex = index % decoder.Frames.Count;
            if (frameIndex == 0)
            {
                background = null;
            }
            var frame = decoder.Frames[frameIndex];
            var metadata = frame.Metadata as BitmapMetadata;
            var rect = new Rect(Query(metadata, "/imgdesc/Left"), Query(metadata, "/imgdesc/Top"), frame.PixelWidth, frame.PixelHeight);
            var shown = Draw(frame, rect);
            int disposal = Query(metadata, "/grctlext/Disposal");
            if (disposal == 2)
            {
                background = Draw(null, rect);
            }
            else if (disposal != 3)
            {
                background = shown;
            }
            GifFrame = shown;
            int delay = Query(metadata, "/grctlext/Delay");
            timer.Interval = TimeSpan.FromMilliseconds(delay < 2 ? 100 : delay * 10);
            timer.Start();
        }

        //在背景上画一帧；没有帧时把背景上这一块去掉（恢复成透明）
        private BitmapSource Draw(BitmapSource frame, Rect rect)
        {
            var all = new Rect(0, 0, width, height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                if (frame == null)
                {
                    context.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(all), new RectangleGeometry(rect)));
                }
                if (background != null)
                {
                    context.DrawImage(background, all);
                }
                if (frame != null)
                {
                    context.DrawImage(frame, rect);
                }
                else
                {
                    context.Pop();
                }
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static int Query(ImageMetadata metadata, string query)
        {
            var data = metadata as BitmapMetadata;
            try
            {
                return data != null && data.ContainsQuery(query) ? Convert.ToInt32(data.GetQuery(query)) : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
