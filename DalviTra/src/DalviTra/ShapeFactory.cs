/*
 * Builds the Shape objects the editor places on a page. Each new shape starts from BlankShape,
 * which gives it a fresh id from TimeHelper, its type, one empty paragraph and text range for
 * text-bearing types, and a new ShapeStyle. Most builders then size the shape with SetRect as a
 * rectangle centred on the origin (left = -width/2, top = -height/2). The URL and lesson-content
 * builders deep-copy their input and download media into the presentation through
 * HttpDownloadHelper using nested callbacks. They record the saved file names on the copied model,
 * then either report through progress and finish callbacks or pass the shape straight to
 * PrepareEditorVM. The image builders read pixel sizes from ImageCacheHelper and shrink them to
 * fit a maximum box while keeping the aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;


namespace DalviTra
{
    /**
     * Shape工厂
     */
    public class ShapeFactory
    {
        /**
         * 空的shape
         */
        public static Shape BlankShape(ShapeType type)
        {
            // Builders here that create a shape, rather than copying or parsing one, call this
            // first, so each gets its own id and its own ShapeStyle from this method.
            Shape shape = new Shape();

            shape.id = TimeHelper.GetOneId();
            shape.shapeType = type;
            // Only text box, four-line and graphic shapes get a paragraph list, holding one
            // paragraph with one empty TextRange; the builders below that write shape.TextRange
            // use msoTextBox or msoFourLine. Every other type leaves textParagraphs unset here.
            switch (type)
            {
                case ShapeType.msoTextBox:
                case ShapeType.msoFourLine:
                case ShapeType.msoGraphic:
                    shape.textParagraphs = new List<TextParagraph>();
                    shape.textParagraphs.Add(new TextParagraph());
                    shape.textParagraphs[0].textRangeList = new List<TextRange>();
                    shape.textParagraphs[0].textRangeList.Add(new TextRange());
                    break;
                default:
                    break;
            }
            // Each call creates a separate style object, which the builders then size with
            // SetRect.
            shape.shapeStyle = new ShapeStyle();

            return shape;
        }

        public static Shape CopyShape(Shape sp)
        {
            // DeepCopy clones the whole shape; after that, only the id and the position are
            // changed on the clone.
            Shape newShape = fastJSON.JSON.DeepCopy(sp);
            // The copy is also offset by 20 units on both axes, so a source at (100, 50) gives a
            // copy at (120, 70) rather than one lying exactly on top of it.
            newShape.id = TimeHelper.GetOneId();//新产生1个key
            //新产生1个位置
            newShape.shapeStyle.X += 20;
            newShape.shapeStyle.Y += 20;
            return newShape;
        }

        /**
         * 通过URL，自动下载，并且自动转为Shape
         */
        public static void ImageShapeWithUrl(string url, bool ifAlert = true)
        {
            // ifAlert controls only the loading overlay; the download and the insertion of the
            // shape happen either way.
            if (ifAlert)
            {
                LoadingManager.Show("正在下载图片(0%)",false,15);
            }
            // The file is saved into the presentation with the png extension argument. On success,
            // the callback builds an image shape from the saved name and adds it through
            // AddNewShape with -1 and true, the same call the audio and video variants make.
            HttpDownloadHelper.DownloadFileToPresentation(url, (string name, bool ifSuccess) =>
            {
                if (ifSuccess)
                {
                    PrepareEditorVM.Instance.AddNewShape(ImageShapeFromPresentation(name), -1, true);
                    if (ifAlert)
                    {
                        LoadingManager.HideDelay("图片下载成功");
                    }
                }
                else
                {
                    if (ifAlert)
                    {
                        LoadingManager.HideDelay("图片下载失败");
                    }
                }
            }, (float progress) =>
            {
                if (ifAlert)
                {
                    // Progress is treated as a fraction and truncated to whole percents, so 0.437
                    // is shown as 43%.
                    LoadingManager.Change("正在下载图片(" + (int)(progress * 100) + "%)");
                }
            },"png");
        }
        /**
         * 通过URL，自动下载，并且自动转为Shape
         */
        public static void AudioShapeWithUrl(string url)
        {
            // Follows the same flow as ImageShapeWithUrl, but it always shows the overlay, saves
            // with the mp3 extension and builds an audio shape from the saved file.
            LoadingManager.Show("正在下载音频(0%)",false,15);
            HttpDownloadHelper.DownloadFileToPresentation(url, (string name, bool ifSuccess) =>
            {
                if (ifSuccess)
                {
                    PrepareEditorVM.Instance.AddNewShape(AudioShapeFromPresentation(name), -1, true);
                    LoadingManager.HideDelay("音频下载成功");
                }
                else
                {
                    LoadingManager.HideDelay("音频下载失败");
                }
            }, (float progress) =>
            {
                LoadingManager.Change("正在下载音频(" + (int)(progress * 100) + "%)");
            },"mp3");
        }
        /**
         * 通过URL，自动下载，并且自动转为Shape
         */
        public static void VideoShapeWithUrl(string url)
        {
            // Follows the same flow as the audio variant, but saves with the mp4 extension and
            // adds a video shape.
            LoadingManager.Show("正在下载视频(0%)",false,15);
            HttpDownloadHelper.DownloadFileToPresentation(url, (string name, bool ifSuccess) =>
            {
                if (ifSuccess)
                {
                    PrepareEditorVM.Instance.AddNewShape(VideoShapeFromPresentation(name), -1, true);
                    LoadingManager.HideDelay("视频下载成功");
                }
                else
                {
                    LoadingManager.HideDelay("视频下载失败");
                }
            }, (float progress) =>
            {
                LoadingManager.Change("正在下载视频(" + (int)(progress * 100) + "%)");
            },"mp4");
        }

        /**
         * 点读
         */
        public static void ReadingShape(PageModel model, Action<Shape> finish = null, Action<int, int> progress = null)
        {
            // The parameter is replaced by a deep copy, so the local paths written in the
            // callbacks below go to the copy that the shape's extension style holds.
            model = fastJSON.JSON.DeepCopy(model);
            Shape shape = BlankShape(ShapeType.msoReading);

            ReadingExtStyle ext = new ReadingExtStyle();
            ext.pageInfo = model;
            shape.extensionStyle = ext;
            // A null click list is replaced with an empty one so that Count can be read below; ext
            // already refers to this same model object, so it sees the new list.
            if (model.click_data == null)
            {
                model.click_data = new ObservableCollection<PageClickModel>();
            }
            //设置shape虚框的宽高
            float height = PrepareVM.Instance.Presentation.GetHeight() - 60;
            // The height is the presentation height minus 60, and the width keeps the page's
            // aspect ratio: for a 1080-high presentation and an 800×600 page, height = 1020 and
            // width = 800 × 1020 / 600 = 1360.
            float width = model.width * height / model.height;
            shape.shapeStyle.SetRect(-width / 2, -height / 2, width, height);

            // Counts one download for the page image plus one per click entry; every callback
            // below captures currentDown and compares it with this total.
            int totalDown = 1 + model.click_data.Count;
            int currentDown = 0;
            progress?.Invoke(currentDown, totalDown);
            //先下载主图
            HttpDownloadHelper.DownloadFileToPresentation(model.image_url, (string fileName, bool ifSuccess) =>
            {
                // The page image counts as finished whether or not it succeeded; on failure
                // image_local_path keeps whatever value it had.
                progress?.Invoke(++currentDown, totalDown);
                if (ifSuccess)
                {
                    model.image_local_path = fileName;
                }
                // The audio downloads start only after the page image has returned, and all of
                // them are started together in this loop; whichever callback brings currentDown up
                // to totalDown calls finish. With no click entries, finish runs right after the
                // image.
                if (model.click_data.Count > 0)
                {
                    //遍历所有音频
                    foreach (PageClickModel click in model.click_data)
                    {
                        HttpDownloadHelper.DownloadFileToPresentation(click.audio_url, (string audioFileName, bool ifAudioDonwSuccess) =>
                        {
                            progress?.Invoke(++currentDown, totalDown);
                            if (ifAudioDonwSuccess)
                            {
                                click.audio_local_path = audioFileName;
                            }
                            // Failed audio downloads still raise the count, so finish fires once
                            // every download has reported: with 3 clicks, totalDown is 4, and the
                            // last of the three audio callbacks raises currentDown to 4.
                            if (currentDown == totalDown)
                            {
                                finish?.Invoke(shape);
                            }
                        }, null, "mp3");
                    }
                }
                else
                {
                    finish?.Invoke(shape);
                }
            }, null, "jpg");

        }

        
        /**
         * 作业习题原版
         */
        public static void ExerciseShape(ExerciseQuestionModel model, Action<Shape> finish = null, Action<int, int> progress = null)
        {
            // Works on a deep copy, as ReadingShape does, so the names and paths set below are
            // written to the copy that ExerciseExtStyle holds.
            model = fastJSON.JSON.DeepCopy(model);
            Shape shape = BlankShape(ShapeType.msoExercise);

            ExerciseExtStyle ext = new ExerciseExtStyle();
            ext.questionInfo = model;
            shape.extensionStyle = ext;
            if (model.area == null)
            {
                model.area = new List<ExerciseClickAreaModel>();
            }

            //给为空的序号赋值
            foreach (ExerciseClickAreaModel area in model.area)
            {
                // Only blank names are filled in, using the area's 1-based position from IndexOf:
                // an unnamed third area becomes "3", while named areas keep their names.
                if (string.IsNullOrEmpty(area.name))
                {
                    area.name = (model.area.IndexOf(area) + 1).ToString();
                }
            }

            // Counts two image downloads (title and content) plus one audio per area. Title,
            // content and the area audio run as three sequential stages, and the area downloads in
            // the last stage are started together.
            int totalDown = 2 + model.area.Count;
            int currentDown = 0;
            progress?.Invoke(currentDown, totalDown);
            //先下载主图
            HttpDownloadHelper.DownloadFileToPresentation(model.title_image_url, (string titleImageName, bool ifTitleDownSuccess) =>
            {
                // GetImageCache is called with a second argument of 0; when it returns an entry,
                // the title image's pixel height and width are stored on the model.
                progress?.Invoke(++currentDown, totalDown);
                if (ifTitleDownSuccess)
                {
                    model.title_image_local_path = titleImageName;
                    ImageCache cache = ImageCacheHelper.GetImageCache(titleImageName, 0);
                    if (cache != null)
                    {
                        model.titleImageRectHeight = cache.bitmapImage.PixelHeight;
                        model.titleImageRectWidth = cache.bitmapImage.PixelWidth;
                    }
                }
                //再下载题目主图
                HttpDownloadHelper.DownloadFileToPresentation(model.content_image_url, (string contentImageName, bool ifContentDownSuccess) =>
                {
                    progress?.Invoke(++currentDown, totalDown);
                    if (ifContentDownSuccess)
                    {
                        model.content_image_local_path = contentImageName;
                        //计算彩图的宽高
                        ImageCache cache = ImageCacheHelper.GetImageCache(contentImageName, 0);
                        // On a successful download the content width is fixed at 1900 and the
                        // height follows the image's aspect ratio: a 950×1425 image gives 1900 ×
                        // 1425 / 950 = 2850.
                        model.contentImageRectWidth = 1900;
                        if (cache != null)
                            model.contentImageRectHeight = 1900f * cache.bitmapImage.PixelHeight / cache.bitmapImage.PixelWidth;
                    }
                    //设置shape虚框的宽高
                    float height =model.Height * 520 / model.contentImageRectWidth;
                    // The frame is 520 wide, and its height is model.Height scaled by 520 /
                    // contentImageRectWidth: Height 2850 with width 1900 gives 780, so the rect is
                    // (-260, -390, 520, 780). This runs even when the content download failed,
                    // using whatever contentImageRectWidth the model already held.
                    shape.shapeStyle.SetRect(-260, -height / 2, 520, height);
                    // Uses the same completion pattern as ReadingShape: the area audio downloads
                    // start together, and the callback that reaches totalDown calls finish. With
                    // no areas, finish runs directly.
                    if (model.area.Count > 0)
                    {
                        //遍历所有音频
                        foreach (ExerciseClickAreaModel area in model.area)
                        {
                            HttpDownloadHelper.DownloadFileToPresentation(area.audio_url, (string areaAudioFileName, bool ifAreaAudioDonwSuccess) =>
                            {
                                progress?.Invoke(++currentDown, totalDown);
                                if (ifAreaAudioDonwSuccess)
                                {
                                    // Here the saved file name replaces the area's audio_url
                                    // itself; no separate local-path field is used. On failure the
                                    // remote URL stays.
                                    area.audio_url = areaAudioFileName;
                                }
                                if (currentDown == totalDown)
                                {
                                    finish?.Invoke(shape);
                                }
                            }, null, "mp3");
                        }
                    }
                    else
                    {
                        finish?.Invoke(shape);
                    }

                }, null);
            }, null);

        }


        /**
         * 习题Q化
         */

        public static void ExerciseQShape(ExerciseQModel model, Action<Shape> finish = null, Action<int, int> progress = null)
        {
            // The deep copy means the coordinate rewrites and removals below apply to the copy
            // that the shape keeps, not to the object the caller passed.
            model = fastJSON.JSON.DeepCopy(model);

            //每一页在原图中的位置
            List<QLocationModel> absoluteLocation = fastJSON.JSON.ToObject<List<QLocationModel>>(model.absolute_location);
            // absolute_location lists each page's rectangle, and the pages are treated as stacked
            // vertically. Width comes from the first page and height is the sum of all page
            // heights, with Math.Abs allowing corners in either order: pages 100–900 wide and 400
            // and 600 high give 800×1000. With no pages, finish receives null and nothing is
            // downloaded.
            if (absoluteLocation.Count > 0)
            {
                model.width = Math.Abs(absoluteLocation[0].x2 - absoluteLocation[0].x1);
                model.height = 0;

                foreach (QLocationModel page in absoluteLocation)
                {
                    model.height += Math.Abs(page.y2 - page.y1);
                }
            }
            else
            {
                finish?.Invoke(null);
                return;
            }

            if (model.sub_questions != null)
            {
                foreach (ExerciseSubQModel sub in model.sub_questions)
                {
                    if (sub.question_areas != null)
                    {
                        // Areas with if_ai equal to 1 are collected here and removed after the
                        // loop, because removing from a List while a foreach runs over it throws.
                        List<ExerciseQClickModel> removeList = new List<ExerciseQClickModel>();
                        //宽高转换
                        foreach (ExerciseQClickModel area in sub.question_areas)
                        {
                            if (area.if_ai == 1)
                            {
                                removeList.Add(area);
                            }
                            else
                            {
                                QLocationModel filling = fastJSON.JSON.ToObject<QLocationModel>(area.absolute_location);
                                // Accumulates the heights of the pages before the area's page, so
                                // an area on the second page is moved down by the first page's
                                // height.
                                int pageOffsetY = 0;
                                foreach (QLocationModel page in absoluteLocation)
                                {
                                    if (page.page_id == filling.page_id)
                                    {
                                        // The page origin is its smaller x and smaller y, so page
                                        // corners stored in either order give the same result.
                                        int pageX = page.x1 < page.x2 ? page.x1 : page.x2;
                                        int pageY = page.y1 < page.y2 ? page.y1 : page.y2;
                                        // Left/right and top/bottom are normalised so that left <=
                                        // right and top <= bottom. For example, on page 2 with y
                                        // from 1000 to 1600 after a first page 400 high, an area
                                        // with y1 1200 and y2 1100 gets top = 1100 - 1000 + 400 =
                                        // 500 and bottom = 600.
                                        if (filling.x1 < filling.x2)
                                        {
                                            area.left = filling.x1 - pageX;
                                            area.right = filling.x2 - pageX;
                                        }
                                        else
                                        {
                                            area.left = filling.x2 - pageX;
                                            area.right = filling.x1 - pageX;
                                        }
                                        if (filling.y1 < filling.y2)
                                        {
                                            area.top = filling.y1 - pageY + pageOffsetY;
                                            area.bottom = filling.y2 - pageY + pageOffsetY;
                                        }
                                        else
                                        {
                                            area.top = filling.y2 - pageY + pageOffsetY;
                                            area.bottom = filling.y1 - pageY + pageOffsetY;
                                        }
                                        // The break comes before this page's height is added, so
                                        // pageOffsetY covers only earlier pages. If no page_id
                                        // matches, the area's left, top, right and bottom keep
                                        // their previous values.
                                        break;
                                    }
                                    pageOffsetY += Math.Abs(page.y2 - page.y1);
                                }
                                // When a connection point location is present, only its x1 and y1
                                // are used, copied onto the area as they are.
                                if (!string.IsNullOrEmpty(area.connection_point_location))
                                {
                                    QLocationModel point = fastJSON.JSON.ToObject<QLocationModel>(area.connection_point_location);
                                    area.point_x = point.x1;
                                    area.point_y = point.y1;
                                }
                            }
                        }
                        //删除ai题
                        foreach (var item in removeList)
                        {
                            sub.question_areas.Remove(item);
                        }
                    }
                }
            }

            Shape shape = BlankShape(ShapeType.msoExerciseQ);

            ExerciseQExtStyle ext = new ExerciseQExtStyle();
            ext.questionInfo = model;
            shape.extensionStyle = ext;

            //给序号赋值
            if (model.sub_questions == null)
            {
                model.sub_questions = new List<ExerciseSubQModel>();
            }
            // Every sub-question is renamed to its 1-based position, replacing any existing name;
            // ExerciseShape, by contrast, fills only blank names.
            foreach (ExerciseSubQModel sub in model.sub_questions)
            {
                sub.name = (model.sub_questions.IndexOf(sub) + 1).ToString();
            }

            // Progress is fixed at two steps, image then audio. Without an audio URL, the last
            // report is (1, 2) before finish.
            progress?.Invoke(0, 2);
            //先下载主图
            HttpDownloadHelper.DownloadFileToPresentation(model.image_url, (string contentImageName, bool ifContentDownSuccess) =>
            {
                progress?.Invoke(1, 2);
                // A failed main image ends the method with finish(null); ReadingShape and
                // ExerciseShape carry on without the image instead.
                if (ifContentDownSuccess)
                {
                    model.image_local_path = contentImageName;
                }
                else
                {
                    finish?.Invoke(null);
                    return;
                }
                //设置shape虚框的宽高
                float height = 520 * model.height / model.width;
                // The height keeps the stacked image's aspect ratio at a fixed width of 520: 800
                // wide by 1000 high gives 650, so the rect is (-260, -325, 520, 650).
                shape.shapeStyle.SetRect(-260, -height / 2, 520, height);
                // The explanation audio is optional; finish gets the shape after it has reported,
                // or immediately if no audio URL is set.
                if (!string.IsNullOrEmpty(model.audio_url))
                {
                    //下载音频讲解
                    HttpDownloadHelper.DownloadFileToPresentation(model.audio_url, (string audioFileName, bool ifAudioDonwSuccess) =>
                    {
                        progress?.Invoke(2, 2);
                        if (ifAudioDonwSuccess)
                        {
                            model.audio_local_path = audioFileName;
                        }

                        finish?.Invoke(shape);
                    }, null, "mp3");
                }
                else
                {
                    finish?.Invoke(shape);
                }

            }, null);
        }

        /**
         * 单词跟读
         */
        public static void WordShape(WordModel model, Action<Shape> finish = null, Action<int, int> progress = null)
        {
            // The model is deep-copied before it is attached, so the URLs replaced by local names
            // below change only the shape's copy.
            model = fastJSON.JSON.DeepCopy(model);
            Shape shape = BlankShape(ShapeType.msoWord);

            WordExtStyle ext = new WordExtStyle();
            ext.wordData = model;
            shape.extensionStyle = ext;
            //设置shape虚框的宽高
            double width = model.english_text.Length * PrepareVM.Instance.Presentation.width / 40;
            if (width< PrepareVM.Instance.Presentation.width / 3)
            {
                width = PrepareVM.Instance.Presentation.width / 3;
            }
            // The height does not depend on the text: it is four ninths of the presentation width,
            // about 533 for width 1200.
            double height = PrepareVM.Instance.Presentation.width * 4 / 9;
            shape.shapeStyle.SetRect(width / -2, height / -2, width, height);

            // A null list is replaced with an empty one so that Count and index 0 can be read
            // below.
            if (model.sentence_audio_url == null)
            {
                model.sentence_audio_url = new List<string>();
            }


            //只下载、保存、播放第一个例句音频
            int totalDown = 2 + Math.Min(1, model.sentence_audio_url.Count);
            // The image and the word audio always count; sentence audio adds at most one, so
            // totalDown is 2 or 3.
            int currentDown = 0;
            progress?.Invoke(currentDown, totalDown);

            // The downloads run strictly in sequence: image, then word audio, then the first
            // sentence audio. finish is called from the last stage reached, whatever the success
            // flags are.
            HttpDownloadHelper.DownloadFileToPresentation(model.image_url, (string imageName, bool ifDownSuccess) =>
            {
                progress?.Invoke(++currentDown, totalDown);
                if (ifDownSuccess)
                {
                    model.image_local_path = imageName;
                }

                //下载整体音频
                HttpDownloadHelper.DownloadFileToPresentation(model.audio_url, (string audioName, bool ifAudioSuccess) =>
                {

                    progress?.Invoke(++currentDown, totalDown);
                    if (ifAudioSuccess)
                    {
                        // The saved file name replaces audio_url itself; a failed download leaves
                        // the remote URL in place.
                        model.audio_url = audioName;
                    }

                    if (model.sentence_audio_url.Count > 0)
                    {
                       

                        HttpDownloadHelper.DownloadFileToPresentation(model.sentence_audio_url[0], (string sentenceName, bool ifSentenceSuccess) =>
                        {
                            progress?.Invoke(++currentDown, totalDown);
                            if (ifSentenceSuccess)
                            {
                                // Only the first entry is replaced by its saved file name; any
                                // later sentence URLs are left untouched.
                                model.sentence_audio_url[0] = sentenceName;
                            }

                            finish?.Invoke(shape);

                        }, null, "mp3");
                    }
                    else
                    {
                        finish?.Invoke(shape);
                    }
                }, null, "mp3");

            }, null, "png");



        }


        /**
         * 通过字符串创Shape
         */
        public static Shape TextShapeFromClipboard(string text)
        {
            // The incoming string is assigned to Rtf as given, not to Text, and the shape gets a
            // fixed 200×100 frame centred on the origin.
            Shape shape = BlankShape(ShapeType.msoTextBox);
            shape.TextRange.Rtf = text;
            //宽高
            shape.shapeStyle.SetRect(-100, -50, 200, 100);
            return shape;
        }

        /**
         * 通过图片Rect创Shape
         */
        public static Shape ImageShapeFromClipboard(Bitmap bitmap)
        {
            // The bitmap is compressed into the presentation under a time-based name with the
            // argument 1500, and the shape is then built from that stored file. The result is null
            // if the image cache returns nothing for it.
            string fileName = TimeHelper.GetTimeFormatString() + "clipborad_image";
            ImageCompressHelper.CompressImageToPresentation(bitmap,fileName,1500);
            return ImageShapeFromPresentation(fileName);
        }

        /**
         * 通过Shape的字符串创Shape
         */
        public static Shape ShapeFromClipboard(string shapeStr)
        {
            // When the string does not parse, the method returns null.
            Shape shape= fastJSON.JSON.ToObject<Shape>(shapeStr);
            if (shape == null)
            {
                return null;
            }
            // The pasted shape gets a fresh id and is recentred on the origin while keeping its
            // size, so a 200×100 shape becomes (-100, -50, 200, 100).
            shape.id = TimeHelper.GetOneId();
            //宽高
            shape.shapeStyle.SetRect(-shape.shapeStyle.Width / 2, -shape.shapeStyle.Height / 2, shape.shapeStyle.Width, shape.shapeStyle.Height);
            return shape;
        }
        /**
         * 通过本地图片路径生成shape
         */
        public static Shape ImageShapeFromPresentation(string fileName)
        {
            // The default box is 88% of the presentation's width and height, so 1920×1080 gives
            // 1689.6×950.4.
            float maxWidth = PrepareVM.Instance.Presentation.width * 0.88f;
            float maxHeight = PrepareVM.Instance.Presentation.GetHeight() * 0.88f;
            return ImageShapeFromPresentation(fileName, maxWidth, maxHeight);
        }
        /**
         * 通过本地图片路径和最大宽高生成shape
         */
        public static Shape ImageShapeFromPresentation(string fileName, float maxWidth, float maxHeight)
        {
            // GetImageCache is called here without the second argument used in ExerciseShape. A
            // null cache returns null before any shape is created.
            ImageCache cache = ImageCacheHelper.GetImageCache(fileName);
            if (cache == null)
            {
                return null;
            }
            BitmapImage bitmapImage = cache.bitmapImage;
            //创建图片对象
            Shape shape = BlankShape(ShapeType.msoPicture);
            shape.media = fileName;
            //宽高
            float useWidth = bitmapImage.PixelWidth;
            float useHeight = bitmapImage.PixelHeight;
            // Width is capped first and then height, each step keeping the aspect ratio; a maximum
            // of zero or less turns that cap off. A 3000×2000 image with a 1500×900 box becomes
            // 1500×1000 after the width step and 1350×900 after the height step.
            if (maxWidth > 0)
            {
                if (useWidth > maxWidth)
                {
                    useHeight = useHeight / useWidth * maxWidth;
                    useWidth = maxWidth;
                }
            }
            if (maxHeight > 0)
            {
                if (useHeight > maxHeight)
                {
                    useWidth = useWidth / useHeight * maxHeight;
                    useHeight = maxHeight;
                }
            }
            shape.shapeStyle.SetRect(-useWidth / 2, -useHeight / 2, useWidth, useHeight);
            return shape;
        }

        /**
         * 通过本地图片路径和最大宽高生成shape
         */
        public static Shape GifShapeFromPresentation(string fileName, float maxWidth, float maxHeight)
        {
            // Sizes the image exactly as ImageShapeFromPresentation does and differs only in the
            // msoGif type, so the two scaling blocks have to change together to stay consistent.
            ImageCache cache = ImageCacheHelper.GetImageCache(fileName);
            if (cache == null)
            {
                return null;
            }
            BitmapImage bitmapImage = cache.bitmapImage;
            //创建图片对象
            Shape shape = BlankShape(ShapeType.msoGif);
            shape.media = fileName;
            //宽高
            float useWidth = bitmapImage.PixelWidth;
            float useHeight = bitmapImage.PixelHeight;
            // With maxWidth and maxHeight both 0 or less, the GIF keeps its full pixel size: a
            // 640×480 file gives the rect (-320, -240, 640, 480).
            if (maxWidth > 0)
            {
                if (useWidth > maxWidth)
                {
                    useHeight = useHeight / useWidth * maxWidth;
                    useWidth = maxWidth;
                }
            }
            if (maxHeight > 0)
            {
                if (useHeight > maxHeight)
                {
                    useWidth = useWidth / useHeight * maxHeight;
                    useHeight = maxHeight;
                }
            }
            shape.shapeStyle.SetRect(-useWidth / 2, -useHeight / 2, useWidth, useHeight);
            return shape;
        }

        /**
         * 表格
         */
        public static Shape GridTableShape(int columeCount, int rowCount)
        {
            // The extension style comes from DefaultGridTableExtStyle with the same counts. The
            // frame allows 90 units per column and 40 per row, so 4 columns by 3 rows gives
            // 360×120 at (-180, -60).
            Shape shape = BlankShape(ShapeType.msoGridTable);
            shape.extensionStyle = GridTableExtStyle.DefaultGridTableExtStyle(columeCount, rowCount);
            //宽高
            double useWidth = 90 * columeCount;
            double useHeight = 40 * rowCount;
            shape.shapeStyle.SetRect(-useWidth / 2, -useHeight / 2, useWidth, useHeight);
            return shape;
        }

        /**
         * 视频
         */
        public static Shape VideoShapeFromPresentation(string fileName)
        {
            // The video gets a new VideoExtStyle and a zero-sized rect at the origin; no size is
            // derived from the file here.
            Shape shape = BlankShape(ShapeType.msoVideo);
            shape.media = fileName;
            shape.extensionStyle = new VideoExtStyle();
            shape.shapeStyle.SetRect(0,0,0,0);
            return shape;
        }
        /**
         * 音频
         */
        public static Shape AudioShapeFromPresentation(string fileName)
        {
            // The audio shape always gets a fixed 140×80 frame centred on the origin, whatever the
            // file.
            Shape shape = BlankShape(ShapeType.msoAudio);
            shape.media = fileName;
            shape.extensionStyle= new AudioExtStyle();
            //宽高
            shape.shapeStyle.SetRect(-70, -40, 140, 80);
            return shape;
        }

        /**
         * 普通文本框
         */
        public static Shape BlankTextShape(string text="")
        {
            Shape shape = BlankShape(ShapeType.msoTextBox);
            // A null or empty text gets the fixed RTF template. Otherwise the plain text is set
            // first and RtfHelper.GetRtf derives the Rtf from that TextRange.
            if (string.IsNullOrEmpty(text))
            {
                shape.TextRange.Rtf= "{\\rtf1\\ansi\\ansicpg1252\\uc1\\htmautsp\\deff2{\\fonttbl{\\f0\\fcharset0 Times New Roman;}{\\f2\\fcharset0 Arial;}}{\\colortbl\\red0\\green0\\blue0;\\red255\\green255\\blue255;}\\loch\\hich\\dbch\\pard\\plain\\ltrpar\\itap0{\\lang1033\\fs52\\f2\\cf0 \\cf0\\qc\\sl525\\slmult0{\\f2 {\\lang2052\\ltrch }\\li0\\ri0\\sa0\\sb0\\fi0\\qc\\sl525\\slmult0\\par}\r\n}\r\n}";
            }
            else
            {
                shape.TextRange.Text = text;
                shape.TextRange.Rtf = RtfHelper.GetRtf(shape.TextRange);
            }           
            //宽高
            shape.shapeStyle.SetRect(-100, -50, 200, 100);
            return shape;
        }

        /**
         * 四线三格
         */
        public static Shape BlankFourLineShape()
        {
            // The four-line type gets a text range from BlankShape, which GetRtf turns into the
            // initial Rtf, and the frame is a fixed 300×150.
            Shape shape = BlankShape(ShapeType.msoFourLine);
            //和文本框一样，从文字的字体、字号、颜色开始
            shape.TextRange.Rtf = RtfHelper.GetRtf(shape.TextRange);
            //宽高
            shape.shapeStyle.SetRect(-150, -75, 300, 150);
            return shape;
        }

        /**
         * 书本点读
         */
        public static Shape GetBookReadingShape(BookReadingExtStyle ext)
        {
            // The frame spans the editor's ContentWidth with a 16:9 height (1280 wide gives 720),
            // and the shape is locked from the start.
            Shape shape = BlankShape(ShapeType.msoBookReading);
            double w = PrepareEditorVM.Instance.ContentWidth;
            double h = w * 9.0 / 16.0;
            shape.shapeStyle.SetRect(w / -2, h / -2, w, h);
            shape.extensionStyle = ext;
            shape.shapeStyle.IsLock = true;
            return shape;
        }

        /**
         * 网页
         */
        public static Shape GetNetPadShape(NetPadExtStyle data)
        {
            Shape shape = BlankShape(ShapeType.msoNetPad);
            shape.shapeStyle.SetRect(-250, -140, 500, 280);
            // The shape gets a LightClone of the argument rather than the argument itself, so the
            // caller's NetPadExtStyle object is not the one attached.
            NetPadExtStyle ext = data.LightClone();
            shape.extensionStyle = ext;
            return shape;
        }
        /**
         * 拼音汉字
         */
        public static Shape GetChineseCharacterShape()
        {
            Shape shape = BlankShape(ShapeType.msoChineseCharacter);
            // The frame uses fixed offsets and a fixed 109×167.5 size rather than values derived
            // from any content.
            shape.shapeStyle.SetRect(-65, -95.333, 109, 167.5);

            // The character list starts with one empty model, and the shape's new id is copied
            // into the extension style's id.
            ChineseCharacterExtStyle ext = new ChineseCharacterExtStyle();
            ext.Characters = new ObservableCollection<ChineseCharacterModel>();
            ChineseCharacterModel emptyModel = new ChineseCharacterModel();
            ext.Characters.Add(emptyModel);

            ext.id = shape.id;
            shape.extensionStyle = ext;
            return shape;
        }
    }
}
