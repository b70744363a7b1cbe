/*
 * View model for video shapes. It resolves the media file under the presentation's unzip folder
 * and renames it on disk to end in mp4 when needed. It sizes the shape from the first reported
 * natural dimensions, scaling it down to fit part of the editor canvas and centring it on the
 * origin. It also collapses the ThumbVisibilities entries at indexes 2, 4, 6 and 8.
 */
using System;
using System.Windows;

namespace DalviTra
{
    public class VideoShapeVM : ShapeBaseVM
    {
        public VideoShapeVM()
        {
            ThumbVisibilities[2] = Visibility.Collapsed;
            ThumbVisibilities[4] = Visibility.Collapsed;
            ThumbVisibilities[6] = Visibility.Collapsed;
            ThumbVisibilities[8] = Visibility.Collapsed;
        }

        public string VideoSource
        {
            get
            {
                // IfCanUse is tested before Shape.media is read, and anything unusable yields an
                // empty string.
                if (IfCanUse && !string.IsNullOrEmpty(Shape.media))
                {
                    string sourcePath = System.IO.Path.Combine(PrepareVM.Instance.PresentationDbModel.unzip_path, Shape.media);

                    // A file without an mp4 ending is moved to the same name plus ".mp4" unless
                    // that file already exists. On success both the path and Shape.media gain the
                    // suffix, so later reads skip this; for example, "clip" becomes "clip.mp4". If
                    // the move fails, the unchanged path is returned. The check has no dot, so
                    // "clipmp4" also passes.
                    if (!Shape.media.EndsWith("mp4"))
                    {
                        bool success = true;
                        if (!FileManager.IsFileExist(sourcePath + ".mp4"))
                        {
                            success = FileManager.MoveFileTo(sourcePath, sourcePath + ".mp4");
                        }
                        if (success)
                        {
                            sourcePath += ".mp4";
                            Shape.media += ".mp4";
                        }

                    }
                    return sourcePath;
                }
                return "";

            }
        }

        public double NaturalWidth
        {
            get
            {
                return Shape.shapeStyle.Width;
            }
            set
            {
                // Applies only while the stored width is 0, so only the first report counts.
                // Whichever of the two setters runs second does the fitting. Here the width is
                // capped at 65% of the canvas width, keeping the aspect ratio. For example, on a
                // 1000-wide canvas, 1280×720 becomes 650×365.6, with X = −325 and Y ≈ −182.8.
                if (Shape.shapeStyle.Width == 0)
                {
                    Shape.shapeStyle.Width = value;
                    if (Shape.shapeStyle.Height != 0)
                    {
                        double maxWidth = PrepareEditorView.Instance.CaptureContent.Width * 0.65;
                        if (Shape.shapeStyle.Width > maxWidth)
                        {
                            Shape.shapeStyle.Height = Shape.shapeStyle.Height * maxWidth / Shape.shapeStyle.Width;
                            Shape.shapeStyle.Width = maxWidth;

                        }
                        Shape.shapeStyle.X = -Shape.shapeStyle.Width / 2;
                        Shape.shapeStyle.Y = -Shape.shapeStyle.Height / 2;
                    }

                }

            }
        }
        public double NaturalHeight
        {
            get
            {
                return Shape.shapeStyle.Height;
            }
            set
            {
                // Mirrors NaturalWidth but caps height at 85% of the canvas height. Only the cap
                // of whichever setter completes the pair is applied; the other dimension is not
                // re-checked against its own limit.
                if (Shape.shapeStyle.Height == 0)
                {
                    Shape.shapeStyle.Height = value;
                    if (Shape.shapeStyle.Width != 0)
                    {
                        double maxHeight = PrepareEditorView.Instance.CaptureContent.Height * 0.85;
                        if (Shape.shapeStyle.Height > maxHeight)
                        {
                            Shape.shapeStyle.Width = Shape.shapeStyle.Width * maxHeight / Shape.shapeStyle.Height;
                            Shape.shapeStyle.Height = maxHeight;

                        }
                        Shape.shapeStyle.Y = -Shape.shapeStyle.Height / 2;
                        Shape.shapeStyle.X = -Shape.shapeStyle.Width / 2;
                    }
                }

            }
        }

        public bool IfCanFull
        {
            get
            {
                return MainWindowVM.Instance.CurrentPage == PageType.PlayPage;
            }
        }

        /// <summary>
        /// Bindings re-read these after load, and reading VideoSource can rename the file as a side
        /// effect.
        /// </summary>
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            RaisePropertyChanged("VideoSource");
            RaisePropertyChanged("NaturalWidth");
            RaisePropertyChanged("NaturalHeight");
            RaisePropertyChanged("IfCanFull");
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            RaisePropertyChanged("VideoSource");
        }
    }
}
