/*
 * Converts a PowerPoint file into the app's Presentation model using Aspose.Slides. ParsePPT loads
 * the file, then calls ParseMediaSource, which writes every embedded image, video and audio into
 * the output folder and records which library media object maps to which file name. After that,
 * TransPPTSlide and TransPPTShape convert each slide and shape, looking media up in those maps and
 * rendering anything unsupported to PNG. All of this shares static state (the weakly held ppt,
 * unzipPath, the media maps, layout/master caches, counters and progress), so only one parse can
 * run at a time, and ParseMediaSource must run before any slide is converted. AsynParsePPT wraps
 * the parse, writes the result as JSON, and reports progress from 0 to 100.
 */
using DalviTra.PPTParse;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using AsposeLoadFormat = Aspose.Slides.LoadFormat;
using AsposeLoadOptions = Aspose.Slides.LoadOptions;
using AsposePresentation = Aspose.Slides.Presentation;

namespace DalviTra
{
    /// <summary>
    /// Static converter: each member works on the presentation currently held in ppt and the folder
    /// in unzipPath, so the methods are meant to be called only while ParsePPT is running.
    /// </summary>
    public class PPTParseManager
    {
        /// <summary>
        /// Gate and cancel flag shared by all methods: NotBegin lets a new parse start, Started
        /// marks one in progress, and Cancling, set from outside this class, makes the slide, shape
        /// and media loops stop early; the completion callback in AsynParsePPT puts it back to
        /// NotBegin.
        /// </summary>
        public static PPTParseStatus Status = PPTParseStatus.NotBegin;

        /// <summary>
        /// 字体支持白名单
        /// </summary>
        private static List<string> fontStyle = new List<string>()
        {
            "Arial",
            "Times New Roman",
            "Helvetica",
            "Calibri",

            "幼圆",
            "微软雅黑",
            "黑体",
            "新宋体",
            "宋体",
            "仿宋",
            "华文行楷",
            "楷体",
            "隶书",
            "HandWriting",
        };

        /// <summary>
        /// Counter added to the names of rendered shape bitmaps so that two renders in the same
        /// timestamp tick get different files; nothing shown resets it between parses.
        /// </summary>
        private static int shapeIndex = 1;
        /// <summary>
        /// Slide-conversion progress as a fraction from 0 to 1: ParsePPT sets it to 0.35 after
        /// media export, and TransPPTSlide adds each shape's share of the remaining 0.65.
        /// </summary>
        private static double process = 0;
        /// <summary>
        /// Output folder for the current parse, set at the start of ParsePPT and cleared at the
        /// end; every exported file is written here, and shapes store only the file name relative
        /// to it.
        /// </summary>
        private static string unzipPath = null;
        /// <summary>
        /// Maps each embedded video object to its exported file name; filled by ParseMediaSource
        /// and read in TransPPTShape by reference to the same library object.
        /// </summary>
        private static Dictionary<Aspose.Slides.IVideo, string> pptVideoSourceDic = null;
        /// <summary>
        /// Maps each embedded audio object to its exported file name, filled and read the same way
        /// as the video map.
        /// </summary>
        private static Dictionary<Aspose.Slides.IAudio, string> pptAudioSourceDic = null;
        /// <summary>
        /// Maps each embedded image object to its exported PNG name; used for picture frames and
        /// picture slide backgrounds.
        /// </summary>
        private static Dictionary<Aspose.Slides.IPPImage, string> pptImageSourceDic = null;
        /// <summary>
        /// Numeric prefix for exported file names; it restarts at 0 for each media kind and then
        /// keeps counting through CaptureSlideTemplate calls.
        /// </summary>
        private static int resourceIndex = 0;
        /// <summary>
        /// Cache of layout slide to background-thumbnail file name ("" when the layout needs no
        /// image), so each layout is examined and rendered once per parse.
        /// </summary>
        private static Dictionary<Aspose.Slides.ILayoutSlide, string> layoutDic = null;
        /// <summary>
        /// Cache of master slide to thumbnail file name, used only for layouts that show master
        /// shapes and have no content of their own.
        /// </summary>
        private static Dictionary<Aspose.Slides.IMasterSlide, string> masterDic = null;

        /// <summary>
        /// 异步外部调用
        /// </summary>
        /// <param name="pptPath"></param>
        /// <param name="unzipPath"></param>
        /// <param name="finish"></param>
        public static void AsynParsePPT(string pptPath, string unzipPath, Action<Presentation> finish)
        {
            // Only one parse may run, because all working state is static; a call made during a
            // parse gets null at once rather than waiting.
            if (Status != PPTParseStatus.NotBegin)
            {
                finish(null);
                return;
            }

            // Marks the parse as running before the work is scheduled, so a second call made
            // straight after this one is rejected.
            Status = PPTParseStatus.Started;
            MainWindowVM.Instance.ShowProgress(0);

            // Local captured by both lambdas to pass the result from the work step to the
            // completion step; it hides the static ppt property inside this method.
            Presentation ppt = null;
            // The first action does the whole conversion; the second gets the result through the
            // captured local and always ends by calling finish.
            AsynHelper.AsynDo(() =>
            {
                ppt = ParsePPT(pptPath, unzipPath);

            }, () =>
            {
                try
                {
                    // A cancel requested while parsing throws away whatever was converted, so
                    // finish receives null.
                    if (Status == PPTParseStatus.Cancling)
                    {
                        ppt = null;
                    }
                    // Reset before finish runs, so the callback can start another parse straight
                    // away.
                    Status = PPTParseStatus.NotBegin;
                    if (ppt != null)
                    {
                        // The model is saved as fastJSON text into a file named "data" in the
                        // output folder, next to the exported media files it refers to by name.
                        string jsonString = fastJSON.JSON.ToJSON(ppt);
                        FileManager.CreatFile(DataHelper.StringToBytes(jsonString), Path.Combine(unzipPath, "data"));
                    }
                    finish(ppt);
                }
                catch { finish(null); }
            });
        }

        /// <summary>
        /// The presentation being converted, held through a WeakReference; while ParsePPT runs, its
        /// using variable keeps the object alive, and once collected the getter returns null and
        /// drops the reference.
        /// </summary>
        public static Aspose.Slides.Presentation ppt
        {
            get
            {
                if (pptWeak != null && pptWeak.Target != null)
                {
                    return pptWeak.Target as AsposePresentation;
                }
                else
                {
                    pptWeak = null;
                    return null;
                }
            }
            set
            {
                pptWeak = new WeakReference(value);
            }
        }
        /// <summary>
        /// Backing weak reference for ppt; null until the first assignment and again after the
        /// getter finds the target gone.
        /// </summary>
        private static WeakReference pptWeak;

        /// <summary>
        /// 解析ppt
        /// </summary>
        /// <param name="pptPath"></param>
        /// <param name="unzip"></param>
        /// <returns></returns>
        public static Presentation ParsePPT(string pptPath, string unzip)
        {
            // Stored in the shared field, because the export helpers build every output path from
            // it instead of taking a parameter.
            unzipPath = unzip;
            FileManager.CreateDirectory(unzipPath);

            // Result model that is filled in place; version 1 and an empty slide list are the
            // state returned when the file has no content.
            Presentation pres = new Presentation();
            pres.version = 1;
            pres.slides = new ObservableCollection<Slide>();
            try
            {
                long length;
                // Opens the file only to read its length, with ReadWrite sharing so a file that
                // another process has open can still be checked; a zero-length file skips loading
                // and returns the empty model.
                using (FileStream fileStream = new FileStream(pptPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) length = fileStream.Length;
                if (length > 0)
                {
                    // ParsePPT can run away from the UI thread, so progress updates are posted to
                    // the WPF dispatcher without waiting for them.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindowVM.Instance.ShowProgress(2);
                    }));

                    AsposeLoadOptions opt = new AsposeLoadOptions(AsposeLoadFormat.Auto);
                    ///不加载文档内容，只加载文档属性
                    opt.OnlyLoadDocumentProperties = true;
                    ///加载后释放源文件
                    opt.BlobManagementOptions.PresentationLockingBehavior = Aspose.Slides.PresentationLockingBehavior.LoadAndRelease;
                    ///加载ppt
                    using (AsposePresentation aspose = new AsposePresentation(pptPath))
                    {
                        // Makes the loaded presentation visible to the helper methods through the
                        // static ppt property.
                        ppt = aspose;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindowVM.Instance.ShowProgress(5);
                        }));

                        ///确定画板大小
                        if (ppt.SlideSize.Size.Width / ppt.SlideSize.Size.Height > 4.0f / 3)
                        {
                            // Wider than 4:3 is treated as 16:9, otherwise as 4:3, and the width
                            // is derived from the height; for a 960x540 slide 960/540 ≈ 1.78 >
                            // 1.33, so width = 540*16/9 = 960, while a 720x540 slide gives 4:3 and
                            // 540*4/3 = 720.
                            pres.ratio = 16.0f / 9;
                            pres.width = (int)ppt.SlideSize.Size.Height * 16 / 9;
                        }
                        else
                        {
                            pres.ratio = 4.0f / 3;
                            pres.width = (int)ppt.SlideSize.Size.Height * 4 / 3;
                        }

                        //收集PPT中图片音频视频资源的名称跟资源的映射
                        ParseMediaSource();

                        // Media export has reported up to 35%, so slide conversion fills the
                        // remaining 35% to 100% through process.
                        process = 0.35;
                        // The count is taken before the loop; CaptureSlideTemplate adds extra
                        // slides to ppt during conversion, and those added slides are never
                        // converted.
                        int slideCount = ppt.Slides.Count;
                        for (int i = 0; i < slideCount; i++)
                        {
                            // Cancelling stops at a slide boundary; slides already converted stay
                            // in pres, but AsynParsePPT throws the result away.
                            if(Status == PPTParseStatus.Cancling)
                            {
                                break;
                            }

                            Aspose.Slides.ISlide pptSlideIt = ppt.Slides[i];
                            Slide slide = TransPPTSlide(pptSlideIt);
                            // Slide ids must rise strictly: an id not above the previous slide's
                            // is moved to previous + 1, so ids 5 then 3 become 5 then 6.
                            if (pres.slides.Count > 0)
                            {
                                //ID不连续会多一次触发，所以要设置连续
                                if (slide.id <= pres.slides[pres.slides.Count - 1].id) slide.id = pres.slides[pres.slides.Count - 1].id + 1;
                            }
                            pres.slides.Add(slide);
                        }

                        // Shared state is cleared so that helper calls after the parse cannot
                        // reach this parse's maps or folder.
                        layoutDic = null;
                        masterDic = null;
                        pptImageSourceDic = null;
                        pptAudioSourceDic = null;
                        pptVideoSourceDic = null;
                        unzipPath = null;
                        // A forced collection, with finalizers run in between, is done before the
                        // library presentation is disposed.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        aspose.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while loading or converting disposes the presentation, logs the
                // error and returns null, which AsynParsePPT passes on to finish.
                if (ppt != null) ppt.Dispose();
                LogHelper.Log("解析出现问题" + e.ToString());
                return null;
            }
            // Also reached for zero-length files, where the shared fields were never set; clearing
            // them again is harmless.
            layoutDic = null;
            masterDic = null;
            pptImageSourceDic = null;
            pptAudioSourceDic = null;
            pptVideoSourceDic = null;
            unzipPath = null;
            // The getter returns null once the object has been collected, so this dispose only
            // runs if it is still reachable.
            if (ppt != null) ppt.Dispose();
            return pres;
        }


        /// <summary>
        /// 收集PPT中图片音频视频资源的名称跟资源的映射
        /// </summary>
        public static void ParseMediaSource()
        {
            // Maps are created again on each call, so results from an earlier parse never carry
            // over.
            pptVideoSourceDic = new Dictionary<Aspose.Slides.IVideo, string>();
            pptAudioSourceDic = new Dictionary<Aspose.Slides.IAudio, string>();
            pptImageSourceDic = new Dictionary<Aspose.Slides.IPPImage, string>();

            //图片
            if (ppt.Images != null)
            {
                // Cancel is checked once before each media kind, not for each item, so a kind
                // already started is finished.
                if (Status == PPTParseStatus.Cancling) return;

                // Exported images are named "<n><timestamp>.png", with n counting from 1 within
                // this loop.
                resourceIndex = 0;
                for (int i = 0; i < ppt.Images.Count; i++)
                {
                    Aspose.Slides.IPPImage image = ppt.Images[i];
                    try
                    {
                        resourceIndex++;
                        string resourceName = resourceIndex.ToString() + TimeHelper.GetTimeStamp(false) + ".png";
                        string exportPath = Path.Combine(unzipPath, resourceName);
                        ///如果大于1200需要压缩
                        using (System.Drawing.Image src = image.SystemImage)
                        {
                            // Images larger than 1200 on either side are scaled down with their
                            // aspect ratio kept, using integer math: 2400x1800 becomes 1200x900;
                            // 1000x3000 first passes the width test, then becomes 400x1200.
                            if (image.Width > 1200 || image.Height > 1200)
                            {
                                int toWidth = image.Width;
                                int toHeight = image.Height;
                                if (toWidth > 1200)
                                {
                                    toHeight = 1200 * toHeight / toWidth;
                                    toWidth = 1200;
                                }
                                if (toHeight > 1200)
                                {
                                    toWidth = 1200 * toWidth / toHeight;
                                    toHeight = 1200;
                                }
                                // The scaled bitmap is saved with Save(path) and no format
                                // argument.
                                using (System.Drawing.Bitmap bitmap = ImageCompressHelper.CompressBitmapSize(src, toWidth, toHeight))
                                {
                                    ///png带透明通道，比jpg大4倍,jpg128压缩效果已经很清晰了，可惜微软不支持                               
                                    bitmap.Save(exportPath);
                                    bitmap.Dispose();
                                }
                            }
                            else
                            {
                                // Images within 1200x1200 are saved at their own size.
                                src.Save(exportPath);
                            }
                            image.SystemImage.Dispose();
                            src.Dispose();
                        }


                        // Only images that exported without error are added; a shape that uses a
                        // failed image finds no entry and produces no shape.
                        pptImageSourceDic.Add(image, resourceName);

                        // Image progress covers 5 to 15% with integer division: image 3 of 6 gives
                        // 5 + 10*3/6 = 10.
                        int progress = 5 + 10 * resourceIndex / ppt.Images.Count;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindowVM.Instance.ShowProgress(progress);
                        }));
                    }
                    catch (Exception e)
                    {
                        // A failure on one image is logged and the loop goes on with the next
                        // image.
                        LogHelper.Log("ppt收集图片出错" + e.ToString());
                    }
                }
            }
            // Fixed checkpoint so the bar reaches 15% even when there are no images.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindowVM.Instance.ShowProgress(15);
            }));

            //视频
            if (ppt.Videos != null)
            {
                // Same single cancel check as for images, made before video export starts.
                if (Status == PPTParseStatus.Cancling) return;

                // Video files are numbered from 1 again; the timestamp in the name keeps them
                // apart from image files with the same number.
                resourceIndex = 0;
                foreach (Aspose.Slides.IVideo video in ppt.Videos)
                {
                    try
                    {
                        resourceIndex++;
                        // Every video is written to a ".mp4" name whatever its embedded content.
                        string resourceName = resourceIndex.ToString() + TimeHelper.GetTimeStamp(false) + ".mp4";
                        string exportPath = Path.Combine(unzipPath, resourceName);
                        using (FileStream fs = new FileStream(exportPath, FileMode.Create, FileAccess.Write))
                        {
                            // The embedded bytes are written to disk as they are, with no
                            // conversion.
                            byte[] binary = video.BinaryData;
                            fs.Write(binary, 0, binary.Length);
                            fs.Close();
                            fs.Dispose();
                            binary = null;
                        }
                        // Keyed by the library video object, which TransPPTShape later gets from
                        // VideoFrame.EmbeddedVideo.
                        pptVideoSourceDic.Add(video, resourceName);

                        // Video progress covers 15 to 25%, worked out the same way as the image
                        // range.
                        int progress = 15 + 10 * resourceIndex / ppt.Videos.Count;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindowVM.Instance.ShowProgress(progress);
                        }));
                    }
                    catch (Exception e)
                    {
                        // A failed video is logged and left out of the map, so frames that use it
                        // produce no shape.
                        LogHelper.Log("ppt收集视频出错" + e.ToString());
                    }
                }
            }

            // Checkpoint so progress reaches 25% even with no videos.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindowVM.Instance.ShowProgress(25);
            }));

            //音频
            if (ppt.Audios != null)
            {
                // Last cancel check in media export; once audio export is under way it runs to the
                // end.
                if (Status == PPTParseStatus.Cancling) return;

                resourceIndex = 0;

                foreach (Aspose.Slides.IAudio audio in ppt.Audios)
                {
                    try
                    {
                        resourceIndex++;
                        // Every audio is written to a ".mp3" name, and its bytes are copied
                        // unchanged as for video.
                        string resourceName = resourceIndex.ToString() + TimeHelper.GetTimeStamp(false) + ".mp3";
                        string exportPath = Path.Combine(unzipPath, resourceName);
                        using (FileStream fs = new FileStream(exportPath, FileMode.Create, FileAccess.Write))
                        {
                            byte[] binary = audio.BinaryData;
                            fs.Write(binary, 0, binary.Length);
                            fs.Close();
                            fs.Dispose();
                            binary = null;
                        }
                        // Keyed by the library audio object, which TransPPTShape gets from
                        // AudioFrame.EmbeddedAudio.
                        pptAudioSourceDic.Add(audio, resourceName);

                        // Audio progress covers 25 to 35%; for example, 1 of 2 audios gives 25 +
                        // 10*1/2 = 30.
                        int progress = 25 + 10 * resourceIndex / ppt.Audios.Count;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindowVM.Instance.ShowProgress(progress);
                        }));
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log("ppt收集音频出错" + e.ToString());
                    }
                }
            }
            // Media export always ends at 35%, which matches the value process starts from in
            // ParsePPT.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindowVM.Instance.ShowProgress(35);
            }));
        }

        /// <summary>
        /// 获得Slide板式的缩略图
        /// 通过板式的Background跟Shapes判断是否是空板式
        /// </summary>
        /// <param name="layoutSlide"></param>
        /// <returns></returns>
        public static string GetSlideTemplateThumbnail(Aspose.Slides.ILayoutSlide layoutSlide)
        {
            // Caches are created lazily, because ParsePPT clears them to null at the end of every
            // parse.
            if (layoutDic == null) layoutDic = new Dictionary<Aspose.Slides.ILayoutSlide, string>();
            if (masterDic == null) masterDic = new Dictionary<Aspose.Slides.IMasterSlide, string>();

            // With no layout there is no template image, and null is returned without touching the
            // caches.
            if (layoutSlide == null) return null;
            string result = "";
            // A layout seen before returns its cached result, which may be "" to mean no template
            // image.
            if (layoutDic.ContainsKey(layoutSlide))
            {
                layoutDic.TryGetValue(layoutSlide, out result);
            }
            else
            {
                // A layout needs its own capture if its background has a defined fill that is not
                // solid pure white (R, G, B all 255; alpha is not checked).
                bool needCapture = false;
                if (layoutSlide.Background.Type != Aspose.Slides.BackgroundType.NotDefined
                    && layoutSlide.Background.FillFormat != null
                    && layoutSlide.Background.FillFormat.FillType != Aspose.Slides.FillType.NotDefined)
                {
                    needCapture = true;
                    if (layoutSlide.Background.FillFormat.FillType == Aspose.Slides.FillType.Solid
                        && layoutSlide.Background.FillFormat.SolidFillColor.Color.R == 255
                        && layoutSlide.Background.FillFormat.SolidFillColor.Color.G == 255
                        && layoutSlide.Background.FillFormat.SolidFillColor.Color.B == 255)
                    {
                        needCapture = false;
                    }
                }

                // If the background alone does not need a capture, any visible non-placeholder
                // shape with positive width and height does; placeholders are left out because
                // their prompts are not slide content.
                if (layoutSlide.Shapes != null && !needCapture)
                {
                    foreach (Aspose.Slides.IShape sp in layoutSlide.Shapes)
                    {
                        if (sp.Width > 0 && sp.Height > 0 && sp.Placeholder == null)
                        {
                            needCapture = true;
                            break;
                        }
                    }
                }
                if (needCapture)
                {
                    // Renders the layout, together with whatever master content it shows, into a
                    // PNG and uses that file name.
                    result = CaptureSlideTemplate(layoutSlide);
                }
                else if (layoutSlide.ShowMasterShapes)
                {
                    // Only when the layout has nothing of its own and shows master shapes is the
                    // master tested; the result is cached per master, so layouts that share a
                    // master reuse one file.
                    if (masterDic.ContainsKey(layoutSlide.MasterSlide))
                    {
                        masterDic.TryGetValue(layoutSlide.MasterSlide, out result);
                    }
                    else
                    {
                        // The master is tested with the same rules as the layout: a non-white
                        // defined background or any visible non-placeholder shape.
                        if (layoutSlide.MasterSlide.Background.Type != Aspose.Slides.BackgroundType.NotDefined
                            && layoutSlide.MasterSlide.Background.FillFormat != null
                            && layoutSlide.MasterSlide.Background.FillFormat.FillType != Aspose.Slides.FillType.NotDefined)
                        {
                            needCapture = true;
                            if (layoutSlide.MasterSlide.Background.FillFormat.FillType == Aspose.Slides.FillType.Solid
                                && layoutSlide.MasterSlide.Background.FillFormat.SolidFillColor.Color.R == 255
                                && layoutSlide.MasterSlide.Background.FillFormat.SolidFillColor.Color.G == 255
                                && layoutSlide.MasterSlide.Background.FillFormat.SolidFillColor.Color.B == 255)
                            {
                                needCapture = false;
                            }
                        }

                        if (layoutSlide.MasterSlide.Shapes != null && !needCapture)
                        {
                            foreach (Aspose.Slides.IShape sp in layoutSlide.MasterSlide.Shapes)
                            {
                                if (sp.Width > 0 && sp.Height > 0 && sp.Placeholder == null)
                                {
                                    needCapture = true;
                                    break;
                                }
                            }
                        }
                        if (needCapture)
                        {
                            // The capture still renders through this layout, so the file cached
                            // for the master is the one made from the first layout that reached
                            // here.
                            result = CaptureSlideTemplate(layoutSlide);
                        }
                        // The master is cached even when result is "", so later layouts skip
                        // testing that master again.
                        masterDic.Add(layoutSlide.MasterSlide, result);
                    }
                }
                // Every layout is cached, including ones that produced "", so a layout is never
                // rendered twice in one parse.
                layoutDic.Add(layoutSlide, result);
            }
            return result;
        }

        /// <summary>
        /// PPT每一页的母板会缩率后生成slide，添加到ppt后导出缩略图作为母版
        /// </summary>
        /// <param name="layoutSlide"></param>
        /// <returns></returns>
        public static string CaptureSlideTemplate(Aspose.Slides.ILayoutSlide layoutSlide)
        {
            // Shares the media counter, so template images carry on numbering after the last
            // exported audio.
            resourceIndex++;
            string resourceName = resourceIndex.ToString() + TimeHelper.GetTimeStamp(false) + ".png";
            string thumbnail = Path.Combine(unzipPath, resourceName);
            // Makes a temporary slide from the layout and hides every shape on it, so only the
            // layout and master background and decoration show; TransPPTShape skips hidden shapes.
            Aspose.Slides.ISlide addSlide = ppt.Slides.AddEmptySlide(layoutSlide);
            if (addSlide.Shapes != null)
            {
                foreach (Aspose.Slides.IShape sp in addSlide.Shapes) sp.Hidden = true;
            }

            // Output width is capped at 1600 with the aspect ratio kept: a 1920x1080 slide renders
            // at 1600x900.
            int width = (int)ppt.SlideSize.Size.Width;
            int height = (int)ppt.SlideSize.Size.Height;
            if (width > 1600)
            {
                height = 1600 * height / width;
                width = 1600;
            }
            using (System.Drawing.Bitmap bmp = addSlide.GetThumbnail(new System.Drawing.Size(width, height)))
            {
                bmp.Save(thumbnail);
                bmp.Dispose();
            }

            // Only the file name is returned; like media files, it is resolved against the output
            // folder.
            return resourceName;
        }

        /// <summary>
        /// ppt转成快谱slide
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static Slide TransPPTSlide(Aspose.Slides.ISlide slide)
        {
            // A blank slide is always returned, even when conversion fails part way, so a bad
            // slide still takes its place in the presentation.
            Slide res = SlideFactory.BlankSlide();
            try
            {
                ///Slide背景
                Aspose.Slides.ILayoutSlide layoutSlide = slide.LayoutSlide;
                // Background precedence: a layout/master template image first, then the slide's
                // own picture, solid or gradient background.
                string background = GetSlideTemplateThumbnail(layoutSlide);

                if (!string.IsNullOrEmpty(background))
                {
                    res.BackgroundImage = background;
                }
                else if (slide.Background.Type != Aspose.Slides.BackgroundType.NotDefined && slide.Background.FillFormat != null)
                {
                    //如果是背景是图片
                    if (slide.Background.FillFormat.FillType == Aspose.Slides.FillType.Picture)
                    {
                        // A picture background is used only when that image object was exported by
                        // ParseMediaSource; otherwise the slide keeps its blank background.
                        try
                        {
                            if (pptImageSourceDic.ContainsKey(slide.Background.FillFormat.PictureFillFormat.Picture.Image))
                            {
                                string bckPath = null;
                                pptImageSourceDic.TryGetValue(slide.Background.FillFormat.PictureFillFormat.Picture.Image, out bckPath);
                                if (!string.IsNullOrEmpty(bckPath))
                                {
                                    res.BackgroundImage = bckPath;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.Log("ppt-slide背景图片转换出错" + e.ToString());
                        }
                    }
                    ///如果背景是纯色
                    else if (slide.Background.FillFormat.FillType == Aspose.Slides.FillType.Solid)
                    {
                        // A solid background becomes a colour string through ColorHelper.
                        string bckColor = ColorHelper.StringFromColor(slide.Background.FillFormat.SolidFillColor.Color);
                        res.BackgroundColor = bckColor;
                    }
                    else if (slide.Background.FillFormat.FillType == Aspose.Slides.FillType.Gradient)
                    {
                        // A gradient is reduced to one colour, the middle stop: 3 stops take index
                        // 1, 4 stops take index 2; a single stop is ignored.
                        Aspose.Slides.IGradientStopCollection gradientStops = slide.Background.FillFormat.GradientFormat.GradientStops;
                        if (gradientStops != null && gradientStops.Count > 1)
                        {
                            string bckColor = ColorHelper.StringFromColor(gradientStops[gradientStops.Count / 2].Color.Color);
                            res.BackgroundColor = bckColor;
                        }
                    }
                }

                ///Slide缩略图
                using (System.Drawing.Bitmap bmp = slide.GetThumbnail())
                {
                    // The whole slide is rendered at the library's default thumbnail size and
                    // stored inline as Base64.
                    res.thumbnailBase64 = ImageConvertHelper.BitmapToBase64(bmp);
                    bmp.Dispose();
                }

                ///最多只转换最后30个shape
                int startIndex = 0;
                // Only the last 30 shapes in the slide's shape order are converted: with 45
                // shapes, indices 15 to 44 are used.
                if (slide.Shapes.Count > 30) startIndex = slide.Shapes.Count - 30;
                for (int i = startIndex; i < slide.Shapes.Count; i++)
                {
                    // Cancel is checked before each shape, so a slide can be left with only part
                    // of its shapes.
                    if(Status == PPTParseStatus.Cancling)
                    {
                        break;
                    }

                    Aspose.Slides.IShape sp = slide.Shapes[i];
                    // One PowerPoint shape can give zero shapes (hidden, empty or unresolved
                    // media), one, or many (a group).
                    List<Shape> resShape = TransPPTShape(sp, layoutSlide);
                    foreach (Shape s in resShape)
                    {
                        // Shape ids are made strictly rising in the same way as slide ids, moving
                        // any id not above the previous one to previous + 1.
                        if (res.shapes.Count > 0)
                        {
                            //ID不连续会多一次触发，所以要设置连续
                            if (s.id <= res.shapes[res.shapes.Count - 1].id) s.id = res.shapes[res.shapes.Count - 1].id + 1;
                        }
                        res.shapes.Add(s);
                    }
                    // Each shape adds 1/slides/shapes of 0.65: with 10 slides of 4 shapes, each
                    // shape adds 0.01625; with more than 30 shapes only 30 are processed, so a
                    // slide with 40 adds 30/40 of its share.
                    process += 1.0 / ppt.Slides.Count / slide.Shapes.Count * 0.65;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindowVM.Instance.ShowProgress((int)(process * 100));
                    }));
                }
            }
            catch (Exception e)
            {
                // Any error ends this slide's conversion; the shapes converted so far, and the
                // background, are kept.
                LogHelper.Log("ppt-slide转换出错" + e.ToString());
            }
            return res;
        }

        /// <summary>
        /// shape转快谱shape
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="layoutSlide"></param>
        /// <returns></returns>
        public static List<Shape> TransPPTShape(Aspose.Slides.IShape sp, Aspose.Slides.ILayoutSlide layoutSlide = null, bool ifForceOtherType = false)
        {
            // The returned list is never null; an empty list means nothing was produced for this
            // shape.
            List<Shape> list = new List<Shape>();
            try
            {

                // Cancellation returns an empty list, which also stops recursion into groups.
                if (Status == PPTParseStatus.Cancling) return list;

                Shape res = null;

                /// 如果是隐藏的模板，方便取缩略图添加的
                if (sp.Hidden)
                {
                    // Hidden shapes, including those hidden on slides made for template capture,
                    // produce nothing.
                    res = null;
                }
                else if (sp.Width == 0 || sp.Height == 0)
                {
                    // Shapes with zero width or height produce nothing, since they cannot be
                    // rendered to a bitmap.
                    res = null;
                }
                else if (ifForceOtherType)
                {
                    // The caller can force any shape to be rendered as a bitmap; the flag is
                    // passed down to group children.
                    res = GetOtherTypeShape(sp);
                }
                else if (sp is Aspose.Slides.IAutoShape)
                {
                    // Only rectangles or undefined shape types that hold non-empty text or are
                    // placeholders, and are not filled with a picture, become editable text; every
                    // other autoshape is rendered as a bitmap.
                    Aspose.Slides.IAutoShape asp = sp as Aspose.Slides.IAutoShape;
                    if (asp.ShapeType != Aspose.Slides.ShapeType.Rectangle && asp.ShapeType != Aspose.Slides.ShapeType.NotDefined)
                    {
                        res = GetOtherTypeShape(sp);
                    }
                    else if (asp.TextFrame == null)
                    {
                        ///如果是Shape且没有文本，当作其他形状处理
                        res = GetOtherTypeShape(sp);
                    }
                    else if (string.IsNullOrEmpty(asp.TextFrame.Text) && asp.Placeholder == null)
                    {
                        ///文本为空且不是占位符，当作背景底图处理
                        res = GetOtherTypeShape(sp);
                    }
                    else if (asp.FillFormat != null && asp.FillFormat.FillType == Aspose.Slides.FillType.Picture)
                    {
                        res = GetOtherTypeShape(sp);
                    }
                    else
                    {
                        try
                        {
                            // Start from an empty text shape; the styling calls below each
                            // overwrite the properties they find, so later calls win.
                            res = ShapeFactory.BlankTextShape("");
                            // Placeholders take their style from the master, then the layout, then
                            // the shape itself, most specific last: master text style level 0,
                            // master placeholder, layout placeholder, then the shape at the end.
                            if (layoutSlide != null && layoutSlide.Shapes != null && sp.Placeholder != null)
                            {
                                ///版式中同类型占位符的文本框
                                Aspose.Slides.IAutoShape spCur = null;
                                // The first layout shape whose placeholder type matches is used.
                                foreach (Aspose.Slides.IShape tempSp in layoutSlide.Shapes)
                                {
                                    if (tempSp is Aspose.Slides.IAutoShape)
                                    {
                                        Aspose.Slides.IAutoShape tempAsp = tempSp as Aspose.Slides.IAutoShape;
                                        if (tempAsp.Placeholder != null && tempAsp.Placeholder.Type == asp.Placeholder.Type)
                                        {
                                            spCur = tempAsp;
                                            break;
                                        }
                                    }
                                }

                                ///母版中同类型占位符的文本框
                                Aspose.Slides.IMasterSlide masterSlide = layoutSlide.MasterSlide;
                                // The first master shape with a matching placeholder type is used,
                                // found the same way as in the layout.
                                Aspose.Slides.IAutoShape spMaster = null;
                                if (masterSlide != null && masterSlide.Shapes != null)
                                {
                                    foreach (Aspose.Slides.IShape tempSp in masterSlide.Shapes)
                                    {
                                        if (tempSp is Aspose.Slides.IAutoShape)
                                        {
                                            Aspose.Slides.IAutoShape tempAsp = tempSp as Aspose.Slides.IAutoShape;
                                            if (tempAsp.Placeholder != null && tempAsp.Placeholder.Type == asp.Placeholder.Type)
                                            {
                                                spMaster = tempAsp;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (masterSlide != null)
                                {
                                    Aspose.Slides.IParagraphFormat para = masterSlide.BodyStyle.GetLevel(0);
                                    Aspose.Slides.IParagraphFormat paraTitle = masterSlide.TitleStyle.GetLevel(0);
                                    Aspose.Slides.IParagraphFormat paraOther = masterSlide.OtherStyle.GetLevel(0);
                                    // Title, subtitle and centred title use the master title
                                    // style, body placeholders use the body style, and all other
                                    // placeholder types use the other style.
                                    if (asp.Placeholder.Type == Aspose.Slides.PlaceholderType.Title || asp.Placeholder.Type == Aspose.Slides.PlaceholderType.Subtitle || asp.Placeholder.Type == Aspose.Slides.PlaceholderType.CenteredTitle)
                                    {
                                        if (paraTitle != null) SetPptTextRange(paraTitle, paraTitle.DefaultPortionFormat, res);
                                    }
                                    else if (asp.Placeholder.Type == Aspose.Slides.PlaceholderType.Body && para != null)
                                    {
                                        if (para != null) SetPptTextRange(para, para.DefaultPortionFormat, res);
                                    }
                                    else
                                    {
                                        if (paraOther != null) SetPptTextRange(paraOther, paraOther.DefaultPortionFormat, res);
                                    }
                                }
                                // Master before layout, so layout settings override master
                                // settings.
                                if (spMaster != null) SetPptTextShapeStyle(spMaster, res);
                                if (spCur != null) SetPptTextShapeStyle(spCur, res);
                                //版式和母版占位符的文字只是提示，不是内容
                                res.TextRange.Text = "";
                            }
                            else
                            {
                                // Text that is not a placeholder starts from the presentation's
                                // default text style level 0.
                                Aspose.Slides.IParagraphFormat paraDefault = ppt.DefaultTextStyle.GetLevel(0);
                                if (paraDefault != null) SetPptTextRange(paraDefault, paraDefault.DefaultPortionFormat, res);
                            }
                            // The shape's own settings go last and win; after that a shape whose
                            // text is still empty is dropped, otherwise its RTF is built from the
                            // finished TextRange.
                            SetPptTextShapeStyle(asp, res);

                            //没有文字的转空图形
                            if (string.IsNullOrEmpty(res.TextRange.Text))
                                res = null;
                            else
                                res.TextRange.Rtf = RtfHelper.GetRtf(res.TextRange);
                        }
                        catch (Exception e)
                        {
                            // A failing text shape is logged and dropped instead of falling back
                            // to a bitmap.
                            LogHelper.Log("ppt文字shape转换出错" + e.ToString());
                            res = null;
                        }
                    }
                }
                else if (sp is Aspose.Slides.VideoFrame)
                {
                    Aspose.Slides.VideoFrame pptvid = sp as Aspose.Slides.VideoFrame;
                    try
                    {
                        // Only embedded videos that were exported are converted; linked or failed
                        // videos produce no shape.
                        if (pptvid.EmbeddedVideo != null && pptVideoSourceDic.ContainsKey(pptvid.EmbeddedVideo))
                        {
                            string path = null;
                            pptVideoSourceDic.TryGetValue(pptvid.EmbeddedVideo, out path);
                            if (!string.IsNullOrEmpty(path))
                            {
                                res = ShapeFactory.VideoShapeFromPresentation(path);
                                VideoExtStyle extStyle = res.extensionStyle as VideoExtStyle;
                                // Volume is the enum's integer value divided by 3, and is left at
                                // the factory default when not defined.
                                if (pptvid.Volume != Aspose.Slides.AudioVolumeMode.NotDefined) extStyle.Volume = (int)pptvid.Volume / 3f;
                                // Only the Auto play mode turns on autoplay; other modes keep the
                                // factory default.
                                if (pptvid.PlayMode == Aspose.Slides.VideoPlayModePreset.Auto) extStyle.AutoPlay = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log("ppt视频转换出错" + e.ToString());
                        res = null;
                    }

                }
                else if (sp is Aspose.Slides.AudioFrame)
                {
                    Aspose.Slides.AudioFrame pptaud = sp as Aspose.Slides.AudioFrame;
                    try
                    {
                        // Audio is resolved the same way as video, only through the exported audio
                        // map.
                        if (pptaud.EmbeddedAudio != null && pptAudioSourceDic.ContainsKey(pptaud.EmbeddedAudio))
                        {
                            string path = null;
                            pptAudioSourceDic.TryGetValue(pptaud.EmbeddedAudio, out path);
                            if (!string.IsNullOrEmpty(path))
                            {
                                res = ShapeFactory.AudioShapeFromPresentation(path);

                                AudioExtStyle extStyle = res.extensionStyle as AudioExtStyle;
                                if (pptaud.Volume != Aspose.Slides.AudioVolumeMode.NotDefined) extStyle.Volume = (int)pptaud.Volume / 3f;
                                // Looping audio is stored as a repeat count of 999.
                                if (pptaud.PlayLoopMode) extStyle.RepeatCount = 999;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log("ppt音频转换出错" + e.ToString());
                        res = null;
                    }
                }
                else if (sp is Aspose.Slides.PictureFrame)
                {
                    Aspose.Slides.PictureFrame pptpic = sp as Aspose.Slides.PictureFrame;
                    try
                    {
                        // A picture frame needs its image object in the exported-image map;
                        // otherwise no shape is produced.
                        if (pptpic.PictureFormat != null && pptpic.PictureFormat.Picture != null && pptpic.PictureFormat.Picture.Image != null && pptImageSourceDic.ContainsKey(pptpic.PictureFormat.Picture.Image))
                        {
                            string path = null;
                            pptImageSourceDic.TryGetValue(pptpic.PictureFormat.Picture.Image, out path);
                            if (!string.IsNullOrEmpty(path))
                            {
                                // The picture shape refers to the exported file by name only.
                                res = ShapeFactory.BlankShape(ShapeType.msoPicture);
                                res.media = path;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log("ppt图片转换出错" + e.ToString());
                        res = null;
                    }
                }
                else if (sp is Aspose.Slides.IGroupShape)
                {
                    // Groups are flattened: each child is converted recursively and added
                    // directly, and the group itself adds no shape of its own.
                    Aspose.Slides.IGroupShape group = sp as Aspose.Slides.IGroupShape;
                    if (group != null && group.Shapes != null)
                    {
                        foreach (Aspose.Slides.IShape itemsp in group.Shapes)
                        {
                            List<Shape> resshp = TransPPTShape(itemsp, layoutSlide, ifForceOtherType);
                            list.AddRange(resshp);
                        }
                    }
                    else
                    {
                        // A group whose shape collection is missing is rendered as one bitmap
                        // instead.
                        res = GetOtherTypeShape(sp);
                    }
                }
                else
                {
                    // Any other shape kind, such as charts or tables, is rendered to a bitmap.
                    res = GetOtherTypeShape(sp);
                }

                ///优化Shape属性
                if (res != null)
                {
                    // Positions are measured from the slide centre: on a 960-wide slide, X = 100
                    // becomes 100 - 480 = -380; audio shapes keep the factory rectangle.
                    if(!(sp is Aspose.Slides.AudioFrame))
                        res.shapeStyle.SetRect(sp.X - ppt.SlideSize.Size.Width / 2, sp.Y - ppt.SlideSize.Size.Height / 2, sp.Width, sp.Height);
                    // Rotation is copied for every shape type, audio included.
                    res.shapeStyle.Rotation = sp.Rotation;
                    list.Add(res);
                }
            }
            catch (Exception e)
            {
                // Errors outside the type-specific handlers are logged, and whatever was already
                // in the list is returned.
                LogHelper.Log("ppt-shape转换出错" + e.ToString());
            }
            return list;
        }

        /// <summary>
        /// 转换为位图
        /// shape中很多效果都会丢失，比如阴影
        /// 性能不佳,转svg会更好，最还是全部转导出转换为图片吧
        /// </summary>
        public static Shape GetOtherTypeShape(Aspose.Slides.IShape sp)
        {
            // File name is made from a timestamp, the running shapeIndex and the shape's interop
            // id, so repeated renders of the same shape do not overwrite each other.
            string thumb_media = TimeHelper.GetTimeStamp(false) + "_" + shapeIndex++ + "_" + sp.OfficeInteropShapeId + "_otherShape_thumb.png";
            string thumb_path = Path.Combine(unzipPath, thumb_media);
            using (System.Drawing.Bitmap bmp = sp.GetThumbnail())
            {
                // The rendered bitmap is saved in its own RawFormat under a ".png" name.
                bmp.Save(thumb_path, bmp.RawFormat);
                bmp.Dispose();
            }

            Shape res = ShapeFactory.BlankShape(ShapeType.msoPicture);
            // The shape stores only the file name, resolved later against the output folder like
            // other media.
            res.media = thumb_media;
            return res;
        }

        /// <summary>
        /// ppt-shape转快谱-text
        /// </summary>
        /// <param name="asp"></param>
        /// <param name="defaultShape"></param>
        public static void SetPptTextShapeStyle(Aspose.Slides.IAutoShape asp, Shape defaultShape)
        {
            // A null style source is ignored, which lets callers pass a placeholder that was not
            // found.
            if (asp == null) return;
            if (asp.ShapeStyle != null)
            {
                // Theme shape-style colours are applied first, so an explicit fill or run colour
                // later in this method overrides them.
                defaultShape.TextRange.TextFillColor = ColorHelper.StringFromColor(asp.ShapeStyle.FillColor.Color);
                defaultShape.TextRange.FontColor = ColorHelper.StringFromColor(asp.ShapeStyle.FontColor.Color);
            }
            // The text frame's own list style level 0 is applied before the paragraph itself.
            if (asp.TextFrame.TextFrameFormat.TextStyle != null)
            {
                Aspose.Slides.IParagraphFormat paraFormat = asp.TextFrame.TextFrameFormat.TextStyle.GetLevel(0);
                if (paraFormat != null)
                {
                    SetPptTextRange(paraFormat, paraFormat.DefaultPortionFormat, defaultShape);
                }
            }

            // Text is copied only when non-empty, so text that a caller cleared, such as
            // placeholder prompts, stays empty.
            if (!string.IsNullOrEmpty(asp.TextFrame.Text))
            {
                defaultShape.TextRange.Text = asp.TextFrame.Text;
            }

            if (asp.FillFormat.FillType == Aspose.Slides.FillType.Solid)
            {
                defaultShape.TextRange.TextFillColor = ColorHelper.StringFromColor(asp.FillFormat.SolidFillColor.Color);
            }
            else if (asp.FillFormat.FillType == Aspose.Slides.FillType.NoFill)
            {
                // No fill is written as the fixed string "#00000000".
                defaultShape.TextRange.TextFillColor = "#00000000";
            }
            else if (asp.FillFormat.FillType == Aspose.Slides.FillType.Gradient)
            {
                // A gradient fill uses the middle stop, chosen the same way as for slide
                // backgrounds.
                Aspose.Slides.IGradientStopCollection gradientStops = asp.FillFormat.GradientFormat.GradientStops;
                if (gradientStops != null && gradientStops.Count > 1)
                {
                    string bckColor = ColorHelper.StringFromColor(gradientStops[gradientStops.Count / 2].Color.Color);
                    defaultShape.TextRange.TextFillColor = bckColor;
                }
            }

            ///如果纵向向上不设置，左右默认上下居中，内容方框会变得很大
            if (asp.TextFrame.TextFrameFormat.AnchoringType != Aspose.Slides.TextAnchorType.NotDefined)
            {
                // Top maps to "u", bottom to "b", and every other defined anchor to "m"; an
                // undefined anchor leaves the earlier value.
                if (asp.TextFrame.TextFrameFormat.AnchoringType == Aspose.Slides.TextAnchorType.Top) defaultShape.TextRange.Anchor = "u";
                else if (asp.TextFrame.TextFrameFormat.AnchoringType == Aspose.Slides.TextAnchorType.Bottom) defaultShape.TextRange.Anchor = "b";
                else defaultShape.TextRange.Anchor = "m";
            }

            // The first run of the first paragraph is applied last, so its formatting overrides
            // all frame-level defaults.
            if (asp.TextFrame.Paragraphs != null && asp.TextFrame.Paragraphs.Count > 0)
            {
                Aspose.Slides.IParagraph paragraph = asp.TextFrame.Paragraphs[0];
                if (paragraph.Portions != null && paragraph.Portions.Count > 0) SetPptTextRange(paragraph.ParagraphFormat, paragraph.Portions[0].PortionFormat, defaultShape);
            }
        }

        /// <summary>
        /// ppt-paragraph转快谱text
        /// </summary>
        /// <param name="paragraphFormat"></param>
        /// <param name="portionFormat"></param>
        /// <param name="defaultShape"></param>
        public static void SetPptTextRange(Aspose.Slides.IParagraphFormat paragraphFormat, Aspose.Slides.IPortionFormat portionFormat, Shape defaultShape)
        {
            // Each part is applied only when set, so styles built up by earlier calls survive
            // undefined values.
            if (paragraphFormat != null)
            {
                if (paragraphFormat.Alignment != Aspose.Slides.TextAlignment.NotDefined)
                {
                    // Left maps to "l", right to "r", and any other defined alignment, justify
                    // included, to "c".
                    if (paragraphFormat.Alignment == Aspose.Slides.TextAlignment.Left) defaultShape.TextRange.Align = "l";
                    else if (paragraphFormat.Alignment == Aspose.Slides.TextAlignment.Right) defaultShape.TextRange.Align = "r";
                    else defaultShape.TextRange.Align = "c";
                }
                ///有问题，行间距不准确，收集信息
                if (!float.IsNaN(paragraphFormat.SpaceWithin) && paragraphFormat.SpaceWithin > 0)
                {
                    // SpaceWithin is divided by 100: a value of 150 gives a line spacing of 1.5.
                    defaultShape.TextRange.LineSpacing = paragraphFormat.SpaceWithin / 100;
                }
            }
            if (portionFormat != null)
            {
                ///字体
                string fontName = null;
                // Font precedence: the Latin font overrides East Asian, which overrides complex
                // script, because each later assignment replaces the earlier one.
                if (portionFormat.ComplexScriptFont != null && !string.IsNullOrEmpty(portionFormat.ComplexScriptFont.FontName)) fontName = portionFormat.ComplexScriptFont.FontName;
                if (portionFormat.EastAsianFont != null && !string.IsNullOrEmpty(portionFormat.EastAsianFont.FontName)) fontName = portionFormat.EastAsianFont.FontName;
                if (portionFormat.LatinFont != null && !string.IsNullOrEmpty(portionFormat.LatinFont.FontName)) fontName = portionFormat.LatinFont.FontName;
                if (!string.IsNullOrEmpty(fontName))
                {
                    try
                    {
                        // Theme font references containing "+mn-" or "+mj-" are swapped for the
                        // theme's minor or major font, preferring the Latin font over the East
                        // Asian one.
                        if (fontName.Contains("+mn-") && ppt.MasterTheme.AsITheme.FontScheme != null && ppt.MasterTheme.AsITheme.FontScheme.Minor != null)
                        {
                            if (ppt.MasterTheme.AsITheme.FontScheme.Minor.LatinFont != null) fontName = ppt.MasterTheme.AsITheme.FontScheme.Minor.LatinFont.FontName;
                            else if (ppt.MasterTheme.AsITheme.FontScheme.Minor.EastAsianFont != null) fontName = ppt.MasterTheme.AsITheme.FontScheme.Minor.EastAsianFont.FontName;
                        }
                        else if (fontName.Contains("+mj-") && ppt.MasterTheme.AsITheme.FontScheme != null && ppt.MasterTheme.AsITheme.FontScheme.Major != null)
                        {
                            if (ppt.MasterTheme.AsITheme.FontScheme.Major.LatinFont != null) fontName = ppt.MasterTheme.AsITheme.FontScheme.Major.LatinFont.FontName;
                            else if (ppt.MasterTheme.AsITheme.FontScheme.Major.EastAsianFont != null) fontName = ppt.MasterTheme.AsITheme.FontScheme.Major.EastAsianFont.FontName;
                        }
                        bool find = false;
                        // The first whitelist entry that the name contains wins, so list order
                        // matters: "Arial Black" becomes "Arial", and "新宋体" matches before "宋体".
                        foreach (var item in fontStyle)
                        {
                            if (fontName.Contains(item))
                            {
                                fontName = item;
                                find = true;
                                break;
                            }
                        }
                        // A font name that matches nothing in the whitelist falls back to Arial.
                        if (!find) defaultShape.TextRange.FontName = "Arial";
                        else defaultShape.TextRange.FontName = fontName;
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log("字体解析出错" + e.ToString());
                        // If theme lookup fails, the font is set to Arial and the colour and size
                        // steps below still run.
                        defaultShape.TextRange.FontName = "Arial";
                    }
                }

                ///字体色
                if (portionFormat.FillFormat.FillType == Aspose.Slides.FillType.Solid) defaultShape.TextRange.FontColor = ColorHelper.StringFromColor(portionFormat.FillFormat.SolidFillColor.Color);
                else if (portionFormat.FillFormat.FillType == Aspose.Slides.FillType.Gradient)
                {
                    // Gradient text colour uses the middle stop, as for fills; a solid fill is
                    // converted directly.
                    Aspose.Slides.IGradientStopCollection gradientStops = portionFormat.FillFormat.GradientFormat.GradientStops;
                    if (gradientStops != null && gradientStops.Count > 1)
                    {
                        string bckColor = ColorHelper.StringFromColor(gradientStops[gradientStops.Count / 2].Color.Color);
                        defaultShape.TextRange.FontColor = bckColor;
                    }
                }
                ///字体大小
                if (!double.IsNaN(portionFormat.FontHeight)) defaultShape.TextRange.FontSize = (int)portionFormat.FontHeight;
                ///是否加粗
                if (portionFormat.FontBold == Aspose.Slides.NullableBool.True) defaultShape.TextRange.Bold = true;
                ///是否斜体
                if (portionFormat.FontItalic == Aspose.Slides.NullableBool.True) defaultShape.TextRange.Italic = true;
                ///是否下滑线
                if (portionFormat.FontUnderline != Aspose.Slides.TextUnderlineType.None && portionFormat.FontUnderline != Aspose.Slides.TextUnderlineType.NotDefined) defaultShape.TextRange.Underline = "Underline";
            }
        }
    }
}
